// Stand-in for the UI toolkit's tweens (EZAnimation, EZAnimator, AnimatePosition, AnimateScale,
// FadeText, FadeSprite), written from the game's calls, not from the maker's source. A tween runs as
// a coroutine on EZAnimator.instance over game time: after `delay` it takes its start value, calls
// the start delegate, moves the value with the interpolator each frame, and after `duration` sets
// the end value and calls the completion delegate (`running` is still true while it runs). With
// both a start and an end value given, every mode goes from start to end, save a position's By,
// which goes from start by the end value; with only an end value (the game gives one only with
// To), it goes from the current value to it. Stop() ends a tween where it is, without the
// completion delegate; a tween whose subject is destroyed ends the same way. Positions and scales
// are local.
using System;
using System.Collections;
using UnityEngine;

public abstract class EZAnimation
{
    public enum ANIM_MODE { To, From, FromTo, By }
    public enum EASING_TYPE { Linear, BackEaseOut, CubicEaseOut, EaseInOutBack, Spring, None }

    public delegate float Interpolator(float time, float start, float delta, float duration);
    public delegate void CompletionDelegate(EZAnimation anim);

    protected Interpolator interpolator;
    protected float duration;
    protected float delay;
    CompletionDelegate _startDelegate;
    CompletionDelegate _completion;
    bool _running;

    public bool running { get { return _running; } }

    public void Stop() { _running = false; }

    public static Interpolator GetInterpolator(EASING_TYPE type)
    {
        switch (type)
        {
            case EASING_TYPE.CubicEaseOut:
                return (t, b, c, d) => { t = t / d - 1f; return c * (t * t * t + 1f) + b; };
            case EASING_TYPE.BackEaseOut:
                return (t, b, c, d) => { const float s = 1.70158f; t = t / d - 1f; return c * (t * t * ((s + 1f) * t + s) + 1f) + b; };
            case EASING_TYPE.EaseInOutBack:
                return (t, b, c, d) =>
                {
                    const float s = 1.70158f * 1.525f;
                    t /= d / 2f;
                    if (t < 1f) return c / 2f * (t * t * ((s + 1f) * t - s)) + b;
                    t -= 2f;
                    return c / 2f * (t * t * ((s + 1f) * t + s) + 2f) + b;
                };
            case EASING_TYPE.Spring:
                return (t, b, c, d) =>
                {
                    float p = t / d;
                    float v = (float)(Math.Sin(p * Math.PI * (0.2f + 2.5f * p * p * p)) * Math.Pow(1f - p, 2.2f) + p) * (1f + 1.2f * (1f - p));
                    return b + c * v;
                };
            default:
                return (t, b, c, d) => c * t / d + b;
        }
    }

    protected void Run(Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
    {
        interpolator = interp;
        duration = dur;
        this.delay = delay;
        _startDelegate = startDel;
        _completion = del;
        _running = true;
        EZAnimator.instance.StartCoroutine(Go());
    }

    IEnumerator Go()
    {
        float begun = Time.time;
        while (Time.time - begun < delay)
        {
            yield return null;
            if (!_running) yield break;
        }
        if (!Live) { _running = false; yield break; }
        Begin();
        if (_startDelegate != null) _startDelegate(this);
        float started = Time.time;
        while (true)
        {
            yield return null;
            if (!_running) yield break;
            if (!Live) { _running = false; yield break; }
            float elapsed = Time.time - started;
            if (elapsed >= duration - 1e-4f) break;
            Step(elapsed);
        }
        Finish();
        // Still running while the completion delegate runs (the game reads it there).
        try { if (_completion != null) _completion(this); }
        finally { _running = false; }
    }

    /// <summary>Whether the subject still exists.</summary>
    protected abstract bool Live { get; }
    /// <summary>Takes the start value and applies it.</summary>
    protected abstract void Begin();
    protected abstract void Step(float elapsed);
    protected abstract void Finish();

    protected Vector3 Lerp(Vector3 a, Vector3 b, float t)
    {
        return new Vector3(interpolator(t, a.x, b.x - a.x, duration), interpolator(t, a.y, b.y - a.y, duration), interpolator(t, a.z, b.z - a.z, duration));
    }

    protected Color Lerp(Color a, Color b, float t)
    {
        return new Color(interpolator(t, a.r, b.r - a.r, duration), interpolator(t, a.g, b.g - a.g, duration),
            interpolator(t, a.b, b.b - a.b, duration), interpolator(t, a.a, b.a - a.a, duration));
    }
}

/// <summary>Hosts the tweens' coroutines; made on first use.</summary>
public class EZAnimator : MonoBehaviour
{
    static EZAnimator _instance;

    public static EZAnimator instance
    {
        get
        {
            if (!_instance) _instance = new GameObject("EZAnimator").AddComponent<EZAnimator>();
            return _instance;
        }
    }
}

/// <summary>A tween of one Vector3 of a GameObject's transform.</summary>
public abstract class AnimateVector3 : EZAnimation
{
    protected GameObject subject;
    bool _hasStart;
    Vector3 _from, _to;

    protected abstract Vector3 Value { get; set; }

    protected void Setup(GameObject sub, bool hasStart, Vector3 start, Vector3 dest)
    {
        subject = sub;
        _hasStart = hasStart;
        _from = start;
        _to = dest;
    }

    protected override bool Live { get { return subject; } }

    protected override void Begin()
    {
        if (!_hasStart) _from = Value;
        Value = _from;
    }

    protected override void Step(float elapsed) { Value = Lerp(_from, _to, elapsed); }
    protected override void Finish() { Value = _to; }
}

public class AnimatePosition : AnimateVector3
{
    protected override Vector3 Value
    {
        get { return subject.transform.localPosition; }
        set { subject.transform.localPosition = value; }
    }

    public static AnimatePosition Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
    {
        var a = new AnimatePosition();
        a.Setup(sub, false, Vector3.zero, dest);
        a.Run(interp, dur, delay, startDel, del);
        return a;
    }

    public static AnimatePosition Do(GameObject sub, ANIM_MODE mode, Vector3 start, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
    {
        var a = new AnimatePosition();
        a.Setup(sub, true, start, mode == ANIM_MODE.By ? start + dest : dest);
        a.Run(interp, dur, delay, startDel, del);
        return a;
    }
}

public class AnimateScale : AnimateVector3
{
    protected override Vector3 Value
    {
        get { return subject.transform.localScale; }
        set { subject.transform.localScale = value; }
    }

    public static AnimateScale Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
    {
        var a = new AnimateScale();
        a.Setup(sub, false, Vector3.zero, dest);
        a.Run(interp, dur, delay, startDel, del);
        return a;
    }
}

/// <summary>A colour tween from a start colour to an end colour.</summary>
public abstract class AnimateColor : EZAnimation
{
    Color _from, _to;

    protected abstract void Apply(Color c);

    protected void Setup(Color start, Color dest) { _from = start; _to = dest; }
    protected override void Begin() { Apply(_from); }
    protected override void Step(float elapsed) { Apply(Lerp(_from, _to, elapsed)); }
    protected override void Finish() { Apply(_to); }
}

public class FadeSprite : AnimateColor
{
    SpriteRoot _sprite;

    protected override bool Live { get { return _sprite; } }
    protected override void Apply(Color c) { _sprite.SetColor(c); }

    public static FadeSprite Do(SpriteRoot sprite, ANIM_MODE mode, Color start, Color dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
    {
        var a = new FadeSprite { _sprite = sprite };
        a.Setup(start, dest);
        a.Run(interp, dur, delay, startDel, del);
        return a;
    }
}

public class FadeText : AnimateColor
{
    SpriteText _text;

    protected override bool Live { get { return _text; } }
    protected override void Apply(Color c) { _text.SetColor(c); }

    public static FadeText Do(SpriteText text, ANIM_MODE mode, Color start, Color dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
    {
        var a = new FadeText { _text = text };
        a.Setup(start, dest);
        a.Run(interp, dur, delay, startDel, del);
        return a;
    }
}
