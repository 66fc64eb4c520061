// Stand-in for LTDescr: one LeanTween tween or delayed call, configured by its chained setters and
// advanced by LeanTween's frame update.
using System;
using UnityEngine;

public class LTDescr
{
    // Frame times are sums of 1/30 s in float; this keeps "0.1 s" at three frames.
    private const float TimeTolerance = 1e-4f;

    private readonly GameObject target;
    private readonly bool hasTarget;
    private readonly float time;
    private readonly bool isCallback;
    private readonly Func<Action<float>> begin;

    private Action<float> apply;
    private bool begun;
    private float passed;
    private int loopsLeft = 1;
    private LeanTweenType ease = LeanTweenType.linear;
    private Action onComplete;
    private Action<Color> onUpdateColor;

    // begin is called on the tween's first frame (reading the start value then, as LeanTween does)
    // and returns what applies an eased progress 0..1 (or null); a delayed call has none.
    internal LTDescr(GameObject target, float time, Func<Action<float>> begin, Action callback)
    {
        this.target = target;
        hasTarget = !ReferenceEquals(target, null);
        this.time = time;
        this.begin = begin;
        isCallback = begin == null;
        onComplete = callback;
    }

    internal bool Finished { get; private set; }

    internal bool IsOn(GameObject gameObject)
    {
        return hasTarget && ReferenceEquals(target, gameObject);
    }

    internal void Cancel()
    {
        Finished = true;
    }

    public LTDescr setEase(LeanTweenType easeType)
    {
        ease = easeType;
        return this;
    }

    public LTDescr setEaseInOutQuad()
    {
        ease = LeanTweenType.easeInOutQuad;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setOnUpdateColor(Action<Color> onUpdate)
    {
        onUpdateColor = onUpdate;
        return this;
    }

    // The tween runs this many times; a delayed call calls its action each time.
    public LTDescr setRepeat(int repeat)
    {
        loopsLeft = Math.Max(1, repeat);
        return this;
    }

    internal void ReportColor(Color color)
    {
        if (onUpdateColor != null)
        {
            onUpdateColor(color);
        }
    }

    // One frame of LeanTween's update; a tween whose object has been destroyed stops.
    internal void Step(float deltaTime)
    {
        if (Finished)
        {
            return;
        }
        if (hasTarget && target == null)
        {
            Finished = true;
            return;
        }
        if (!begun)
        {
            begun = true;
            apply = begin != null ? begin() : null;
        }
        passed += deltaTime;
        bool loopDone = passed >= time - TimeTolerance;
        if (apply != null)
        {
            apply(Ease(loopDone ? 1f : Mathf.Clamp01(passed / time)));
        }
        if (!loopDone)
        {
            return;
        }
        loopsLeft--;
        if (loopsLeft > 0)
        {
            passed = 0f;
            if (isCallback && onComplete != null)
            {
                onComplete();
            }
            return;
        }
        Finished = true;
        if (onComplete != null)
        {
            onComplete();
        }
    }

    private float Ease(float t)
    {
        switch (ease)
        {
            case LeanTweenType.easeInQuad:
                return t * t;
            case LeanTweenType.easeOutQuad:
                return t * (2f - t);
            case LeanTweenType.easeInOutQuad:
                return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
            default:
                return t;
        }
    }
}
