// Stand-in for LeanTween: real time-based tweens advanced every frame by the engine stand-in (value, move,
// scale, alpha, colour, rotate, Bezier paths), with delay, ease, ping-pong and clamp loops, onUpdate and
// onComplete (a zero-length tween completes on the next frame), delayedCall, cancel and cancelAll.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
    linear, easeOutQuad, easeInQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInSine, easeOutSine,
    easeInOutSine, easeInExpo, easeOutExpo, easeInCirc, easeOutCirc, easeOutBounce, easeInBack, easeOutBack, easeOutElastic
}

public class LTBezierPath
{
    internal readonly Vector3[] pts;
    public LTBezierPath(Vector3[] pts) { this.pts = pts; }

    /// <summary>Points come in fours: start, end control, start control, end.</summary>
    internal Vector3 Point(float t)
    {
        int segments = Math.Max(1, pts.Length / 4);
        float s = Mathf.Clamp01(t) * segments;
        int i = Math.Min((int)s, segments - 1);
        float u = s - i;
        Vector3 p0 = pts[i * 4], c0 = pts[i * 4 + 2], c1 = pts[i * 4 + 1], p1 = pts[i * 4 + 3];
        float v = 1 - u;
        return p0 * (v * v * v) + c0 * (3 * v * v * u) + c1 * (3 * v * u * u) + p1 * (u * u * u);
    }
}

public class LTDescr
{
    static int nextId;
    public int id { get; } = ++nextId;
    public int uniqueId => id;
    internal GameObject target;
    internal float time, delay, passed, speed = -1;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal int loops;          // 0: none, -1: forever, n: ping-pong round trips
    internal bool pingPong, clamp, started, forward = true;
    public bool useRecursion = true;
    internal Func<Vector3> getter;
    internal Action<Vector3> setter;
    internal Vector3 from, to;
    internal LTBezierPath path;
    internal Action onComplete;
    internal Action<float> onUpdate;

    public LTDescr setEase(LeanTweenType type) { ease = type; return this; }
    public LTDescr setDelay(float d) { delay = d; return this; }
    public LTDescr setOnComplete(Action a) { onComplete = a; return this; }
    public LTDescr setOnUpdate(Action<float> a) { onUpdate = a; return this; }
    public LTDescr setRecursive(bool r) { useRecursion = r; return this; }
    public LTDescr setSpeed(float s) { speed = s; return this; }
    public LTDescr setLoopPingPong() => setLoopPingPong(-1);
    public LTDescr setLoopPingPong(int count) { pingPong = true; loops = count <= 0 ? -1 : count; return this; }
    public LTDescr setLoopClamp() { clamp = true; loops = -1; return this; }

    /// <summary>Advances the tween; says whether it has ended.</summary>
    internal bool Step(float dt)
    {
        if (target is null == false && target.destroyed) return true;
        if (delay > 0) { delay -= dt; if (delay > 0) return false; dt = -delay; delay = 0; }
        if (!started)
        {
            started = true;
            if (getter != null) from = getter();
            if (speed > 0) time = (path != null ? Vector3.Distance(path.pts[0], path.pts[path.pts.Length - 1]) : Vector3.Distance(from, to)) / speed;
        }
        passed += dt;
        float ratio = time <= 0 ? 1 : Mathf.Clamp01(passed / time);
        Apply(forward ? ratio : 1 - ratio);
        if (ratio < 1) return false;
        if (loops != 0 && time > 0)
        {
            passed = 0;
            if (pingPong)
            {
                forward = !forward;
                if (forward && loops > 0 && --loops == 0) return Finish();
            }
            return false;
        }
        return Finish();
    }

    bool Finish()
    {
        onComplete?.Invoke();
        return true;
    }

    void Apply(float ratio)
    {
        float e = LeanTween.Ease(ease, ratio);
        var v = path != null ? path.Point(e) : from + (to - from) * e;
        setter?.Invoke(v);
        onUpdate?.Invoke(v.x);
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LeanTween()
    {
        Engine.Tick += Update;
        Engine.Resetting += () => tweens.Clear();
    }

    public static void init(int maxSimultaneousTweens) { }

    static void Update()
    {
        foreach (var t in tweens.ToList())
        {
            if (!tweens.Contains(t)) continue;
            bool ended;
            try { ended = t.Step(Time.deltaTime); }
            catch (Exception e) { Engine.Error(e); ended = true; }
            if (ended) tweens.Remove(t);
        }
    }

    static LTDescr Add(GameObject target, float time, Func<Vector3> getter, Action<Vector3> setter, Vector3 to)
    {
        var d = new LTDescr { target = target, time = time, getter = getter, setter = setter, to = to };
        tweens.Add(d);
        return d;
    }

    // ---- movement ----
    public static LTDescr move(GameObject go, Vector3 to, float time) => Add(go, time, () => go.transform.position, v => go.transform.position = v, to);
    public static LTDescr move(GameObject go, Vector2 to, float time) => move(go, (Vector3)to, time);
    public static LTDescr move(RectTransform rt, Vector3 to, float time) => Add(rt.gameObject, time, () => rt.localPosition, v => rt.localPosition = v, to);
    public static LTDescr move(GameObject go, Vector3[] path, float time) => move(go, new LTBezierPath(path), time);
    public static LTDescr move(GameObject go, LTBezierPath path, float time)
    {
        var d = Add(go, time, null, v => go.transform.position = v, path.pts[path.pts.Length - 1]);
        d.path = path;
        return d;
    }
    public static LTDescr moveLocal(GameObject go, Vector3 to, float time) => Add(go, time, () => go.transform.localPosition, v => go.transform.localPosition = v, to);
    public static LTDescr moveLocal(GameObject go, Vector2 to, float time) => moveLocal(go, (Vector3)to, time);
    public static LTDescr moveX(GameObject go, float to, float time) => Axis(go, to, time, 0, false);
    public static LTDescr moveY(GameObject go, float to, float time) => Axis(go, to, time, 1, false);
    public static LTDescr moveLocalX(GameObject go, float to, float time) => Axis(go, to, time, 0, true);
    public static LTDescr moveLocalY(GameObject go, float to, float time) => Axis(go, to, time, 1, true);
    public static LTDescr moveX(RectTransform rt, float to, float time) => Axis(rt.gameObject, to, time, 0, true);
    public static LTDescr moveY(RectTransform rt, float to, float time) => Axis(rt.gameObject, to, time, 1, true);

    static LTDescr Axis(GameObject go, float to, float time, int axis, bool local)
    {
        var t = go.transform;
        Func<Vector3> get = () => local ? t.localPosition : t.position;
        Action<Vector3> set = v => { var p = get(); p[axis] = v.x; if (local) t.localPosition = p; else t.position = p; };
        return Add(go, time, () => new Vector3(get()[axis], 0, 0), set, new Vector3(to, 0, 0));
    }

    // ---- scale and rotation ----
    public static LTDescr scale(GameObject go, Vector3 to, float time) => Add(go, time, () => go.transform.localScale, v => go.transform.localScale = v, to);
    public static LTDescr scale(GameObject go, Vector2 to, float time) => scale(go, new Vector3(to.x, to.y, go.transform.localScale.z), time);
    public static LTDescr scale(RectTransform rt, Vector3 to, float time) => scale(rt.gameObject, to, time);
    public static LTDescr scaleY(GameObject go, float to, float time)
    {
        var t = go.transform;
        return Add(go, time, () => new Vector3(t.localScale.y, 0, 0), v => t.localScale = new Vector3(t.localScale.x, v.x, t.localScale.z), new Vector3(to, 0, 0));
    }
    public static LTDescr scaleY(RectTransform rt, float to, float time) => scaleY(rt.gameObject, to, time);
    public static LTDescr rotate(RectTransform rt, float to, float time) => rotateZ(rt.gameObject, to, time);
    public static LTDescr rotateZ(GameObject go, float to, float time)
    {
        var t = go.transform;
        return Add(go, time, () => new Vector3(t.localEulerAngles.z, 0, 0), v => t.localEulerAngles = new Vector3(t.localEulerAngles.x, t.localEulerAngles.y, v.x), new Vector3(to, 0, 0));
    }
    public static LTDescr rotateAroundLocal(GameObject go, Vector3 axis, float add, float time)
    {
        var t = go.transform;
        Quaternion start = t.localRotation;
        return Add(go, time, () => Vector3.zero, v => t.localRotation = start * Quaternion.Euler(axis * v.x), new Vector3(add, 0, 0));
    }

    // ---- colour ----
    public static LTDescr alpha(GameObject go, float to, float time) => Alpha(go, to, time);
    public static LTDescr alpha(RectTransform rt, float to, float time) => Alpha(rt.gameObject, to, time);
    static LTDescr Alpha(GameObject go, float to, float time)
    {
        LTDescr d = null;
        d = Add(go, time, () => new Vector3(GetColor(go).a, 0, 0), v => Paint(go, d.useRecursion, c => { c.a = v.x; return c; }), new Vector3(to, 0, 0));
        return d;
    }
    public static LTDescr color(GameObject go, Color to, float time) => Colour(go, to, time);
    public static LTDescr color(RectTransform rt, Color to, float time) => Colour(rt.gameObject, to, time);
    public static LTDescr textColor(RectTransform rt, Color to, float time) => Colour(rt.gameObject, to, time);
    static LTDescr Colour(GameObject go, Color to, float time)
    {
        Color start = GetColor(go);
        return Add(go, time, () => Vector3.zero, v => Paint(go, false, c => { var n = Color.Lerp(start, to, v.x); n.a = c.a; return n; }), Vector3.one);
    }

    static Color GetColor(GameObject go)
    {
        foreach (var c in go.components)
        {
            if (c is Graphic g) return g.color;
            if (c is SpriteRenderer s) return s.color;
            if (c is CanvasGroup cg) return new Color(1, 1, 1, cg.alpha);
        }
        return Color.white;
    }

    static void Paint(GameObject go, bool recursive, Func<Color, Color> change)
    {
        foreach (var c in go.components)
        {
            if (c is Graphic g) g.color = change(g.color);
            else if (c is SpriteRenderer s) s.color = change(s.color);
            else if (c is CanvasGroup cg) cg.alpha = change(new Color(1, 1, 1, cg.alpha)).a;
        }
        if (recursive)
            foreach (var child in go.transform.children) Paint(child.gameObject, true, change);
    }

    // ---- values and calls ----
    public static LTDescr value(GameObject go, float from, float to, float time)
    {
        var d = Add(go, time, null, null, new Vector3(to, 0, 0));
        d.from = new Vector3(from, 0, 0);
        return d;
    }
    public static LTDescr delayedCall(float delay, Action callback) => Add(null, delay, null, null, Vector3.zero).setOnComplete(callback);

    public static void cancel(int id) => tweens.RemoveAll(t => t.id == id);
    public static void cancel(GameObject go) => tweens.RemoveAll(t => t.target == go);
    public static void cancelAll() => tweens.Clear();

    internal static float Ease(LeanTweenType type, float t)
    {
        const float s = 1.70158f;
        switch (type)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return 1 - (1 - t) * (1 - t);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: return 1 - Mathf.Pow(1 - t, 3);
            case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - Mathf.Pow(2 - 2 * t, 3) / 2;
            case LeanTweenType.easeInSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
            case LeanTweenType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2);
            case LeanTweenType.easeInOutSine: return (1 - Mathf.Cos(t * Mathf.PI)) / 2;
            case LeanTweenType.easeInExpo: return t <= 0 ? 0 : Mathf.Pow(2, 10 * t - 10);
            case LeanTweenType.easeOutExpo: return t >= 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
            case LeanTweenType.easeInCirc: return 1 - Mathf.Sqrt(1 - t * t);
            case LeanTweenType.easeOutCirc: return Mathf.Sqrt(1 - (t - 1) * (t - 1));
            case LeanTweenType.easeInBack: return t * t * ((s + 1) * t - s);
            case LeanTweenType.easeOutBack: return 1 + (s + 1) * Mathf.Pow(t - 1, 3) + s * Mathf.Pow(t - 1, 2);
            case LeanTweenType.easeOutElastic: return t <= 0 ? 0 : t >= 1 ? 1 : Mathf.Pow(2, -10 * t) * Mathf.Sin((t * 10 - 0.75f) * 2 * Mathf.PI / 3) + 1;
            case LeanTweenType.easeOutBounce:
                if (t < 1 / 2.75f) return 7.5625f * t * t;
                if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
            default: return t;
        }
    }
}
