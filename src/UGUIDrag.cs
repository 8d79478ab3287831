using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A draggable UI object that follows the pointer while dragged. Each event passes this
/// RectTransform and the pointer position in the parent's local space, the space of
/// anchoredPosition.
/// </summary>
public class UGUIDrag : MonoBehaviour, IPointerDownHandler, IDragHandler, IEndDragHandler
{
    public event Action<RectTransform, Vector2> Event_PointerDown;
    public event Action<RectTransform, Vector2> Event_Draging;
    public event Action<RectTransform, Vector2> Event_DragEnd;

    public void OnPointerDown(PointerEventData eventData)
    {
        Event_PointerDown?.Invoke(transform as RectTransform, LocalPoint(eventData));
    }

    public void OnDrag(PointerEventData eventData)
    {
        RectTransform t_Rect = transform as RectTransform;
        t_Rect.anchoredPosition = LocalPoint(eventData);
        Event_Draging?.Invoke(t_Rect, t_Rect.anchoredPosition);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        Event_DragEnd?.Invoke(transform as RectTransform, LocalPoint(eventData));
    }

    Vector2 LocalPoint(PointerEventData eventData)
    {
        Vector2 t_Point;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.parent as RectTransform, eventData.position, eventData.pressEventCamera, out t_Point);
        return t_Point;
    }
}
