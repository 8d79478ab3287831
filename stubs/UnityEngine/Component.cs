// Stand-in for Component, Behaviour and MonoBehaviour (Invoke by method name, coroutines) and the
// coroutine yield instructions.
using System;
using System.Collections;

namespace UnityEngine;

public class Component : Object
{
    internal GameObject mGameObject;

    public GameObject gameObject { get { return mGameObject; } }
    public Transform transform { get { return mGameObject.transform; } }
    public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }

    protected override string GetName() { return mGameObject != null ? mGameObject.name : base.GetName(); }
    protected override void SetName(string value) { if (mGameObject != null) { mGameObject.name = value; } else { base.SetName(value); } }

    public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
    public Component GetComponent(Type type) { return mGameObject.GetComponent(type); }
    public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }
    public T GetComponentInChildren<T>(bool includeInactive = false) { return mGameObject.GetComponentInChildren<T>(includeInactive); }
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }
    public void SendMessage(string methodName, object value = null) { mGameObject.SendMessage(methodName, value); }
}

public class Behaviour : Component
{
    internal bool mEnabled = true;

    public bool enabled
    {
        get { return mEnabled; }
        set
        {
            if (mEnabled != value)
            {
                mEnabled = value;
                Engine.Refresh(gameObject, this);
            }
        }
    }

    public bool isActiveAndEnabled { get { return mEnabled && gameObject != null && gameObject.activeInHierarchy; } }
}

public class MonoBehaviour : Behaviour
{
    internal bool mAwoken;
    internal bool mStarted;
    internal bool mOnEnabled;


    public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
    public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
    public void CancelInvoke() { Engine.CancelInvoke(this, null); }
    public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
    public bool IsInvoking() { return Engine.IsInvoking(this, null); }
    public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }

    /// <summary>
    /// Only the IEnumerator overload exists here; Unity's MonoBehaviour also has StopCoroutine,
    /// StopAllCoroutines and a StartCoroutine that takes a method name.
    /// </summary>
    public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

}

public class YieldInstruction { }

public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour mOwner;
    internal System.Collections.Generic.Stack<IEnumerator> mStack = new System.Collections.Generic.Stack<IEnumerator>();
    internal object mWait;
    internal float mResumeAt;
    internal int mResumeFrame;
    internal bool mDone;
}

public class WaitForSeconds : YieldInstruction
{
    internal float mSeconds;
    public WaitForSeconds(float seconds) { mSeconds = seconds; }
}


public class AsyncOperation : YieldInstruction
{
    public bool isDone { get; internal set; }
    /// <summary>
    /// Here progress stays at 0 until the operation is done and then jumps to 1; in Unity it rises
    /// through in-between values while the operation runs.
    /// </summary>
    public float progress { get { return isDone ? 1f : 0f; } }
    internal void Complete()
    {
        isDone = true;
    }
}
