// Stand-in for UnityEngine.EventSystems: the pointer handler interfaces, PointerEventData, and
// PointerInput, the dispatcher the player program (and tests) use to press, drag and release on an
// object. As Unity's input module does, each event goes to the nearest object up the hierarchy with
// a handler; a drag that leaves the pressed object changes pointerEnter, and a click fires on
// release only over the object that was pressed. Positions are screen pixels (origin bottom left).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems;

public interface IEventSystemHandler { }
public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

public class BaseEventData { }

public class PointerEventData : BaseEventData
{
    public Vector2 position;
    public Vector2 pressPosition;
    public Vector2 delta;
    public GameObject pointerEnter;
    public GameObject pointerPress;
    public GameObject rawPointerPress;
    public GameObject pointerDrag;
    public bool dragging;
    public bool eligibleForClick;
    public int clickCount;
    public Camera pressEventCamera;
}

public static class PointerInput
{
    static PointerEventData sData;

    /// <summary>The screen point at the centre of an object's rect.</summary>
    public static Vector2 ScreenPointOf(GameObject go)
    {
        if (!(go.transform is RectTransform rt))
        {
            return new Vector2(Screen.width / 2f, Screen.height / 2f);
        }
        Rect r = RectTransformUtility.CanvasRect(rt);
        return RectTransformUtility.CanvasToScreen(RectTransformUtility.CanvasOf(rt), new Vector2(r.x + r.width / 2, r.y + r.height / 2));
    }

    /// <summary>The topmost active UI graphic under a screen point, or null.</summary>
    public static GameObject HitTest(Vector2 screen)
    {
        return Engine.AllObjects().Where(g => g.transform.parent == null && g.activeInHierarchy)
            .SelectMany(g => g.GetComponentsInChildren<UI.Graphic>())
            .Where(gr => gr.enabled && gr.raycastTarget && gr.rectTransform != null && RectTransformUtility.RectangleContainsScreenPoint(gr.rectTransform, screen))
            .Select(gr => gr.gameObject).LastOrDefault();
    }

    /// <summary>The handlers of go that are not disabled behaviours.</summary>
    static IEnumerable<T> Handlers<T>(GameObject go) where T : IEventSystemHandler
    {
        return go.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled);
    }

    static GameObject Handler<T>(GameObject go) where T : IEventSystemHandler
    {
        for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
        {
            if (Handlers<T>(t.gameObject).Any())
            {
                return t.gameObject;
            }
        }
        return null;
    }

    static void Send<T>(GameObject go, System.Action<T> call) where T : IEventSystemHandler
    {
        if (go == null)
        {
            return;
        }
        foreach (T h in Handlers<T>(go))
        {
            Engine.Run(() => call(h));
        }
    }

    /// <summary>Presses on go (at its centre unless a screen point is given).</summary>
    public static void Press(GameObject go, Vector2? screen = null)
    {
        Vector2 p = screen ?? ScreenPointOf(go);
        sData = new PointerEventData { position = p, pressPosition = p, pointerEnter = go, rawPointerPress = go, eligibleForClick = true, clickCount = 1 };
        GameObject down = Handler<IPointerDownHandler>(go);
        Send<IPointerDownHandler>(down, h => h.OnPointerDown(sData));
        sData.pointerPress = down ?? Handler<IPointerClickHandler>(go);
        sData.pointerDrag = Handler<IDragHandler>(go);
    }

    /// <summary>Moves the pressed pointer to a screen point, dragging what was pressed.</summary>
    public static void Move(Vector2 screen)
    {
        if (sData == null)
        {
            return;
        }
        sData.delta = screen - sData.position;
        sData.position = screen;
        sData.pointerEnter = HitTest(screen);
        if (sData.pointerDrag == null)
        {
            return;
        }
        if (!sData.dragging)
        {
            Send<IBeginDragHandler>(sData.pointerDrag, h => h.OnBeginDrag(sData));
            sData.dragging = true;
        }
        if (sData.pointerPress != sData.pointerDrag && sData.pointerPress != null)
        {
            Send<IPointerUpHandler>(sData.pointerPress, h => h.OnPointerUp(sData));
            sData.eligibleForClick = false;
            sData.pointerPress = null;
        }
        Send<IDragHandler>(sData.pointerDrag, h => h.OnDrag(sData));
    }

    /// <summary>Releases the pointer: up, then a click if still over the pressed object, then end of drag.</summary>
    public static void Release()
    {
        if (sData == null)
        {
            return;
        }
        PointerEventData data = sData;
        sData = null;
        Send<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
        GameObject over = data.dragging ? data.pointerEnter : data.rawPointerPress;
        if (data.eligibleForClick && data.pointerPress != null && Handler<IPointerClickHandler>(over) == data.pointerPress)
        {
            Send<IPointerClickHandler>(data.pointerPress, h => h.OnPointerClick(data));
        }
        if (data.dragging)
        {
            Send<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
        }
    }

    public static void Click(GameObject go)
    {
        Press(go);
        Release();
    }
}
