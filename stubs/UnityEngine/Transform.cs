// Stand-in for Transform (parent, children, local and world position/rotation/scale) and
// RectTransform (anchoredPosition = localPosition x,y; sizeDelta; rect from sizeDelta and pivot).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;


public class Transform : Component, IEnumerable
{
    Vector3 mLocalPosition = Vector3.zero;
    Quaternion mLocalRotation = Quaternion.identity;
    Vector3 mLocalScale = Vector3.one;
    [NonSerialized] internal Transform mParent;
    [NonSerialized] internal List<Transform> mChildren = new List<Transform>();

    internal void TakeOver(Transform old)
    {
        mLocalPosition = old.mLocalPosition;
        mLocalRotation = old.mLocalRotation;
        mLocalScale = old.mLocalScale;
        mParent = old.mParent;
        mChildren = old.mChildren;
        if (mParent != null)
        {
            mParent.mChildren[mParent.mChildren.IndexOf(old)] = this;
        }
        foreach (Transform c in mChildren)
        {
            c.mParent = this;
        }
    }

    public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
    public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }

    public Vector3 lossyScale { get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); } }

    public Vector3 position
    {
        get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
        set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
    }

    public Quaternion rotation
    {
        get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
        set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
    }

    public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
    public Vector3 right { get { return rotation * Vector3.right; } }
    public Vector3 up { get { return rotation * Vector3.up; } }

    public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

    public Vector3 InverseTransformPoint(Vector3 p)
    {
        Vector3 s = lossyScale;
        Vector3 local = Quaternion.Inverse(rotation) * (p - position);
        return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
    }


    public void LookAt(Transform target) { LookAt(target.position); }
    public void LookAt(Vector3 worldPosition)
    {
        if (worldPosition != position)
        {
            rotation = Quaternion.LookRotation(worldPosition - position);
        }
    }

    public Transform parent
    {
        get { return mParent; }
        set { SetParent(value, true); }
    }

    public Transform root { get { return mParent == null ? this : mParent.root; } }
    public int childCount { get { return mChildren.Count; } }
    public Transform GetChild(int index) { return mChildren[index]; }


    public void SetParent(Transform p, bool worldPositionStays)
    {
        if (p == mParent)
        {
            return;
        }
        Vector3 pos = position;
        Quaternion rot = rotation;
        Vector3 scale = lossyScale;
        mParent?.mChildren.Remove(this);
        mParent = p;
        if (p != null)
        {
            p.mChildren.Add(this);
            gameObject.SetScene(p.gameObject.mScene);
        }
        if (worldPositionStays)
        {
            position = pos;
            rotation = rot;
            Vector3 ps = p == null ? Vector3.one : p.lossyScale;
            mLocalScale = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
        }
        Engine.Refresh(gameObject);
    }

    /// <summary>A direct child by name, or a "a/b" path of children.</summary>
    public Transform Find(string n)
    {
        Transform t = this;
        foreach (string part in n.Split('/'))
        {
            t = t.mChildren.Find(c => c.name == part);
            if (t == null)
            {
                return null;
            }
        }
        return t;
    }

    public IEnumerator GetEnumerator() { return mChildren.ToArray().GetEnumerator(); }
}

public class RectTransform : Transform
{
    public Vector2 sizeDelta = new Vector2(100, 100);
    public Vector2 pivot = new Vector2(0.5f, 0.5f);

    /// <summary>
    /// anchoredPosition is just localPosition's x and y here, whereas Unity measures it from the
    /// reference point the anchors give within the parent.
    /// </summary>
    public Vector2 anchoredPosition
    {
        get { return new Vector2(localPosition.x, localPosition.y); }
        set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
    }

    /// <summary>
    /// The rect comes from sizeDelta and pivot only, since this stub has no anchors; in Unity the
    /// size also follows the parent when anchorMin and anchorMax differ. With the defaults it is
    /// (-50, -50, 100, 100).
    /// </summary>
    public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
}
