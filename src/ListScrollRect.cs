using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A vertical list on the scroll view's Content. Rows run top-down at the row height, and Content
/// is as tall as all rows. Only the rows the view (the parent's rect) shows, plus one, are made;
/// UpdateShow binds them to the data at the scroll position (Content's anchoredPosition.y).
/// Rows need their pivot and anchor at the top of Content.
/// </summary>
public class ListScrollRect : MonoBehaviour
{
    /// <summary>
    /// (modelIndex, dataIndex): row object modelIndex now shows data row dataIndex.
    /// </summary>
    public event Action<int, int> ED_UpdateItem;

    List<Transform> Lis_Item = new List<Transform>();
    RectTransform sContent;
    int mCount;
    float mStep;

    /// <summary>
    /// Sets up count data rows. instantiate(modelIndex, dataIndex) makes a row object; the first
    /// row's rect height plus spacing is the step between rows.
    /// </summary>
    public void ListViewTranCount(int count, Func<int, int, Transform> instantiate, int spacing = 0)
    {
        sContent = GetComponent<RectTransform>();
        mCount = count;
        for (int i = 0; i < count; i++)
        {
            Transform t_Item = instantiate(i, i);
            Lis_Item.Add(t_Item);
            if (i == 0)
            {
                mStep = t_Item.GetComponent<RectTransform>().rect.height + spacing;
            }
            // The view shows viewHeight / step rows, and one more covers a partly scrolled row.
            if (Lis_Item.Count >= Mathf.CeilToInt(transform.parent.GetComponent<RectTransform>().rect.height / mStep) + 1)
            {
                break;
            }
        }
        sContent.sizeDelta = new Vector2(sContent.sizeDelta.x, count * mStep);
        UpdateShow();
    }

    /// <summary>
    /// Where data row dataIndex sits in Content: (0, -dataIndex * step).
    /// </summary>
    public Vector2 GetAnchoredPositionByDataIndex(int dataIndex)
    {
        return new Vector2(0, -dataIndex * mStep);
    }

    /// <summary>
    /// Places the row objects at the data rows from the first one in view and rebinds them.
    /// </summary>
    public void UpdateShow()
    {
        if (Lis_Item.Count == 0)
        {
            return;
        }
        int t_First = Mathf.Clamp((int)(sContent.anchoredPosition.y / mStep), 0, mCount - Lis_Item.Count);
        for (int i = 0; i < Lis_Item.Count; i++)
        {
            Lis_Item[i].GetComponent<RectTransform>().anchoredPosition = GetAnchoredPositionByDataIndex(t_First + i);
            ED_UpdateItem?.Invoke(i, t_First + i);
        }
    }
}
