// Stand-in for UnityEngine.UI and UnityEngine.Events: Canvas, CanvasGroup, Graphic colour, Text,
// Image, RawImage, Button (clicks through the pointer dispatcher), InputField, HorizontalLayoutGroup
// (children left to right at their widths), UnityEvent, and
// RectTransformUtility over canvas space (screen pixels map onto the root Canvas's sizeDelta).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> mListeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { mListeners.Add(call); }
        public void Invoke()
        {
            foreach (UnityAction a in mListeners.ToArray())
            {
                Engine.Run(() => a());
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> mListeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { mListeners.Add(call); }
        public void Invoke(T0 arg)
        {
            foreach (UnityAction<T0> a in mListeners.ToArray())
            {
                Engine.Run(() => a(arg));
            }
        }
    }
}

namespace UnityEngine
{

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
    }

    public static class RectTransformUtility
    {
        /// <summary>The root Canvas's RectTransform above t, or null.</summary>
        internal static RectTransform CanvasOf(Transform t)
        {
            RectTransform found = null;
            for (; t != null; t = t.parent)
            {
                if (t.GetComponent<Canvas>() != null && t is RectTransform rt)
                {
                    found = rt;
                }
            }
            return found;
        }

        internal static Vector2 ScreenToCanvas(RectTransform canvas, Vector2 screen)
        {
            Vector2 size = canvas == null ? new Vector2(Screen.width, Screen.height) : canvas.sizeDelta;
            return new Vector2((screen.x / Screen.width - 0.5f) * size.x, (screen.y / Screen.height - 0.5f) * size.y);
        }

        internal static Vector2 CanvasToScreen(RectTransform canvas, Vector2 p)
        {
            Vector2 size = canvas == null ? new Vector2(Screen.width, Screen.height) : canvas.sizeDelta;
            return new Vector2((p.x / size.x + 0.5f) * Screen.width, (p.y / size.y + 0.5f) * Screen.height);
        }

        /// <summary>The rect's corners in its root Canvas's local space.</summary>
        internal static Rect CanvasRect(RectTransform rt)
        {
            RectTransform canvas = CanvasOf(rt);
            Rect r = rt.rect;
            Vector3 a = rt.TransformPoint(new Vector3(r.xMin, r.yMin, 0));
            Vector3 b = rt.TransformPoint(new Vector3(r.xMax, r.yMax, 0));
            if (canvas != null)
            {
                a = canvas.InverseTransformPoint(a);
                b = canvas.InverseTransformPoint(b);
            }
            return new Rect(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Abs(b.x - a.x), Math.Abs(b.y - a.y));
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            RectTransform canvas = CanvasOf(rect);
            Vector3 p = ScreenToCanvas(canvas, screenPoint);
            Vector3 world = canvas == null ? p : canvas.TransformPoint(p);
            localPoint = rect.InverseTransformPoint(world);
            // The cam argument is ignored and the result is always true, whereas Unity returns
            // false when the screen ray misses the rectangle's plane.
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam = null)
        {
            return CanvasRect(rect).Contains(ScreenToCanvas(CanvasOf(rect), screenPoint));
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public class Selectable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public bool interactable = true;
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            // Only the button's own interactable flag is checked here; Unity also refuses the
            // click when an enclosing CanvasGroup has interactable off.
            if (interactable && isActiveAndEnabled)
            {
                onClick.Invoke();
            }
        }
    }

    /// <summary>
    /// Lays the active children out left to right at their widths, as Unity's layout rebuild does
    /// before the frame is drawn.
    /// </summary>
    public class HorizontalLayoutGroup : MonoBehaviour
    {
        /// <summary>
        /// No padding, spacing, alignment or child sizing is applied, unlike Unity's layout group,
        /// which has settings for each.
        /// </summary>
        void LateUpdate()
        {
            float x = 0f;
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf && child is RectTransform rt)
                {
                    rt.anchoredPosition = new Vector2(x + rt.rect.width * rt.pivot.x, rt.anchoredPosition.y);
                    x += rt.rect.width;
                }
            }
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }

        string mText = "";
        public OnChangeEvent onValueChanged = new OnChangeEvent();

        /// <summary>Setting the text (as typing does) raises onValueChanged when it changes.</summary>
        public string text
        {
            get { return mText; }
            set
            {
                string v = value ?? "";
                if (v != mText)
                {
                    mText = v;
                    onValueChanged.Invoke(v);
                }
            }
        }
    }
}
