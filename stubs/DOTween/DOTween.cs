// Stand-in for the DOTween tweening library (namespace DG.Tweening): To for float, int and Color,
// DOLocalMove, SetEase, SetUpdate (true = unscaled time), SetId, OnComplete and DOTween.Kill(id).
// Tweens take their start value on their first update and are advanced each frame by a hidden
// DontDestroyOnLoad updater object; a finished tween sets its end value and calls OnComplete.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening;

/// <summary>
/// Only part of DOTween's Ease list appears here; the library also has quart, quint, expo, circ,
/// elastic, bounce and flash curves, among others.
/// </summary>
public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InBack, OutBack, InOutBack }

public delegate void TweenCallback();
public delegate T DOGetter<out T>();
public delegate void DOSetter<in T>(T pNewValue);

/// <summary>
/// Tweens here have no loops, delays, pausing or restarting, all of which DOTween tweens support.
/// </summary>
public class Tween
{
    internal object mId;
    internal Ease mEase = Ease.OutQuad;
    internal bool mUnscaled;
    internal float mDuration;
    internal float mElapsed;
    internal bool mStarted;
    internal Component mTarget;
    internal TweenCallback mOnComplete;
    internal Action mStart;
    internal Action<float> mApply;

    public void Kill(bool complete = false) { DOTween.Remove(this, complete); }
}

public class Tweener : Tween { }

public static class DOTween
{
    internal static readonly List<Tween> sTweens = new List<Tween>();
    static GameObject sUpdater;

    static DOTween()
    {
        Engine.OnReset += () =>
        {
            sTweens.Clear();
            sUpdater = null;
        };
    }

    class Updater : MonoBehaviour
    {
        void Update() { Advance(); }
    }

    static Tweener Add<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Component target = null)
    {
        if (sUpdater == null)
        {
            sUpdater = new GameObject("[DOTween]", typeof(Updater));
            UnityEngine.Object.DontDestroyOnLoad(sUpdater);
        }
        T start = default;
        var tween = new Tweener { mDuration = duration, mTarget = target };
        tween.mStart = () => start = getter();
        tween.mApply = t => setter(lerp(start, endValue, t));
        sTweens.Add(tween);
        return tween;
    }

    public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
    {
        return Add(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
    }

    public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
    {
        return Add(getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * t));
    }

    public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
    {
        return Add(getter, setter, endValue, duration, (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t));
    }

    internal static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, Component target)
    {
        return Add(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, target);
    }

    /// <summary>Kills the tweens with this id, without completing them unless asked.</summary>
    public static int Kill(object targetOrId, bool complete = false)
    {
        List<Tween> found = sTweens.Where(t => Equals(t.mId, targetOrId) || t.mTarget == (object)targetOrId).ToList();
        found.ForEach(t => Remove(t, complete));
        return found.Count;
    }

    internal static void Remove(Tween t, bool complete)
    {
        if (sTweens.Remove(t) && complete)
        {
            Finish(t);
        }
    }

    static void Finish(Tween t)
    {
        if (!t.mStarted)
        {
            t.mStart();
        }
        t.mElapsed = t.mDuration;
        Engine.Run(() => t.mApply(1f));
        if (t.mOnComplete != null)
        {
            Engine.Run(() => t.mOnComplete());
        }
    }

    static void Advance()
    {
        foreach (Tween t in sTweens.ToList())
        {
            if (!sTweens.Contains(t))
            {
                continue;
            }
            if (t.mTarget is object && t.mTarget == null)
            {
                sTweens.Remove(t);
                continue;
            }
            if (!t.mStarted)
            {
                t.mStarted = true;
                Engine.Run(t.mStart);
            }
            t.mElapsed += t.mUnscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            if (t.mElapsed >= t.mDuration)
            {
                sTweens.Remove(t);
                Finish(t);
            }
            else
            {
                float p = t.mElapsed / t.mDuration;
                Engine.Run(() => t.mApply(Evaluate(t.mEase, p)));
            }
        }
    }

    internal static float Evaluate(Ease ease, float t)
    {
        const float s = 1.70158f;
        switch (ease)
        {
            case Ease.Linear: return t;
            case Ease.InSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
            case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
            case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1) / 2;
            case Ease.InQuad: return t * t;
            case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - (float)Math.Pow(-2 * t + 2, 2) / 2;
            case Ease.InCubic: return t * t * t;
            case Ease.OutCubic: return 1 - (float)Math.Pow(1 - t, 3);
            case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 3) / 2;
            case Ease.InBack: return (s + 1) * t * t * t - s * t * t;
            case Ease.OutBack: return 1 + (s + 1) * (float)Math.Pow(t - 1, 3) + s * (float)Math.Pow(t - 1, 2);
            case Ease.InOutBack: return t < 0.5f ? Evaluate(Ease.InBack, 2 * t) / 2 : 0.5f + Evaluate(Ease.OutBack, 2 * t - 1) / 2;
            default: return 1 - (1 - t) * (1 - t);
        }
    }
}

public static class TweenSettingsExtensions
{
    public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.mEase = ease; return t; }
    public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.mUnscaled = isIndependentUpdate; return t; }
    public static T SetId<T>(this T t, object id) where T : Tween { t.mId = id; return t; }
    public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.mOnComplete = action; return t; }
}

public static class ShortcutExtensions
{
    /// <summary>
    /// The snapping argument is ignored here; in DOTween, true rounds the moved values to whole
    /// numbers.
    /// </summary>
    public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
    {
        return DOTween.To(() => target.localPosition, v => target.localPosition = v, endValue, duration, target);
    }
}
