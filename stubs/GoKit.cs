// Stand-in for the GoKit tween library (Go, GoTween, GoTweenConfig, ease types and the tween
// extension methods). Tweens advance with the scaled frame time through a hidden runner
// behaviour, land exactly on their end values and call onComplete once.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public enum GoEaseType
{
    Linear, SineIn, SineOut, SineInOut, QuadIn, QuadOut, QuadInOut, CubicIn, CubicOut, CubicInOut,
    QuartIn, QuartOut, QuartInOut, QuintIn, QuintOut, QuintInOut, ExpoIn, ExpoOut, ExpoInOut,
    CircIn, CircOut, CircInOut, ElasticIn, ElasticOut, ElasticInOut, BackIn, BackOut, BackInOut,
    BounceIn, BounceOut, BounceInOut
}
public enum GoTweenState { Running, Complete, Destroyed }

public static class Go
{
    static readonly List<AbstractGoTween> tweens = new();
    static GoKitRunner runner;

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        var t = new GoTween(target, duration, config);
        addTween(t);
        return t;
    }
    public static void addTween(AbstractGoTween tween)
    {
        if (runner == null)
        {   // first use, or the world was reset: the old tweens belonged to destroyed objects
            tweens.Clear();
            runner = new GameObject("GoKit (runner)").AddComponent<GoKitRunner>();
        }
        if (!tweens.Contains(tween)) tweens.Add(tween);
    }
    public static bool removeTween(AbstractGoTween tween) => tweens.Remove(tween);
    // Stops them where they are, without onComplete.
    public static void killAllTweensWithTarget(object target)
    {
        foreach (AbstractGoTween t in tweens.FindAll(t => t is GoTween g && ReferenceEquals(g.target, target))) t.destroy();
    }
    internal static void Tick(float dt) { foreach (AbstractGoTween t in tweens.ToArray()) if (tweens.Contains(t)) t.update(dt); }

    public static float Ease(GoEaseType e, float t)
    {
        if (e == GoEaseType.Linear) return t;
        int kind = (int)(e - 1) % 3, family = (int)(e - 1) / 3;
        Func<float, float> f = In(family);
        return kind == 0 ? f(t) : kind == 1 ? 1 - f(1 - t) : t < 0.5f ? f(2 * t) / 2 : 1 - f(2 - 2 * t) / 2;
    }
    static Func<float, float> In(int family)
    {
        switch (family)
        {
            case 0: return t => 1 - (float)Math.Cos(t * Math.PI / 2);
            case 1: return t => t * t;
            case 2: return t => t * t * t;
            case 3: return t => t * t * t * t;
            case 4: return t => t * t * t * t * t;
            case 5: return t => t == 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
            case 6: return t => 1 - (float)Math.Sqrt(1 - t * t);
            case 7: return t => t == 0 || t == 1 ? t : -(float)(Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1.075) * 2 * Math.PI / 0.3));
            case 8: return t => t * t * (2.70158f * t - 1.70158f);
            default: return t => 1 - BounceOut(1 - t);
        }
    }
    static float BounceOut(float t)
    {
        if (t < 1 / 2.75f) return 7.5625f * t * t;
        if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
        if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
        t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
    }
}

// The hidden behaviour that advances the tweens each frame.
sealed class GoKitRunner : MonoBehaviour
{
    void Update() => Go.Tick(Time.deltaTime);
}

/// <summary>
/// Tweens in this stub only play once, forward and without a break: there is no pause, play,
/// restart, reverse or iteration count, all of which GoKit's tweens offer.
/// </summary>
public abstract class AbstractGoTween
{
    public GoTweenState state { get; protected set; } = GoTweenState.Running;
    public float duration { get; protected set; }
    public float totalElapsedTime { get; protected set; }
    public void destroy() { state = GoTweenState.Destroyed; Go.removeTween(this); }
    internal abstract void update(float dt);
}

public class GoTween : AbstractGoTween
{
    public readonly object target;
    readonly GoTweenConfig.Prop[] props;
    readonly float delay;
    readonly GoEaseType easeType;
    readonly Action<AbstractGoTween> onCompleteHandler;
    bool begun;
    public GoTween(object target, float duration, GoTweenConfig config)
    {
        this.target = target; this.duration = duration;
        delay = config.delay; easeType = config.easeType; onCompleteHandler = config.completeHandler;
        props = config.props.ToArray();
    }
    internal override void update(float dt)
    {
        if (state != GoTweenState.Running) return;
        if (target is UnityEngine.Object o && o == null) { destroy(); return; }
        totalElapsedTime += dt;
        float t = totalElapsedTime - delay;
        if (t < 0) return;
        if (!begun) { begun = true; foreach (GoTweenConfig.Prop p in props) p.Begin(target); }
        bool end = t >= duration;
        float k = end ? 1f : Go.Ease(easeType, t / duration);
        foreach (GoTweenConfig.Prop p in props) p.set(target, end ? p.to : p.from + (p.to - p.from) * k);
        if (!end) return;
        state = GoTweenState.Complete;
        Go.removeTween(this);
        try { onCompleteHandler?.Invoke(this); } catch (Exception e) { Debug.LogError(e); }
    }
}

public class GoTweenConfig
{
    // One tweened value, as four floats; start captured when the tween begins.
    internal sealed class Prop
    {
        internal Func<object, Vector4> get; internal Action<object, Vector4> set;
        internal Vector4 end, from, to; internal bool relative;
        internal void Begin(object target) { from = get(target); to = relative ? from + end : end; }
    }
    internal readonly List<Prop> props = new();
    internal float delay;
    internal GoEaseType easeType = GoEaseType.Linear;
    internal Action<AbstractGoTween> completeHandler;

    GoTweenConfig Add(Vector4 end, bool rel, Func<object, Vector4> get, Action<object, Vector4> set)
    {
        props.Add(new Prop { end = end, relative = rel, get = get, set = set });
        return this;
    }
    static Transform T(object o) => o as Transform ?? (o as Component)?.transform ?? (o as GameObject)?.transform;
    public GoTweenConfig position(Vector3 endValue, bool isRelative = false) =>
        Add(endValue, isRelative, o => T(o).position, (o, v) => T(o).position = v);
    public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false) =>
        Add(endValue, isRelative, o => T(o).localPosition, (o, v) => T(o).localPosition = v);
    public GoTweenConfig scale(Vector3 endValue, bool isRelative = false) =>
        Add(endValue, isRelative, o => T(o).localScale, (o, v) => T(o).localScale = v);
    public GoTweenConfig scale(float endValue, bool isRelative = false) => scale(new Vector3(endValue, endValue, endValue), isRelative);
    public GoTweenConfig anchoredPosition(Vector2 endValue, bool isRelative = false) =>
        Add(endValue, isRelative, o => ((RectTransform)T(o)).anchoredPosition, (o, v) => ((RectTransform)T(o)).anchoredPosition = v);
    public GoTweenConfig materialColor(Color endValue, string colorName = "_Color", bool isRelative = false) =>
        Add(endValue, isRelative, o => ((Material)o).GetColor(colorName), (o, v) => ((Material)o).SetColor(colorName, v));
    static PropertyInfo P(object o, string name) => o.GetType().GetProperty(name) ?? throw new ArgumentException($"{o.GetType().Name} has no property {name}");
    // A Color property of the target, by name.
    public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false) =>
        Add(endValue, isRelative, o => (Color)P(o, propertyName).GetValue(o), (o, v) => P(o, propertyName).SetValue(o, (Color)v));
    // A float property of the target, by name.
    public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false) =>
        Add(new Vector4(endValue, 0, 0, 0), isRelative, o => new Vector4((float)P(o, propertyName).GetValue(o), 0, 0, 0), (o, v) => P(o, propertyName).SetValue(o, v.x));
    public GoTweenConfig setEaseType(GoEaseType easeType) { this.easeType = easeType; return this; }
    public GoTweenConfig setDelay(float seconds) { delay = seconds; return this; }
    public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete) { completeHandler += onComplete; return this; }
}

public static class GoKitTweenExtensions
{
    public static GoTween colorTo(this Material self, float duration, Color endValue, string colorName = "_Color") =>
        Go.to(self, duration, new GoTweenConfig().materialColor(endValue, colorName));
    public static GoTween colorTo(this Graphic self, float duration, Color endValue) =>
        Go.to(self, duration, new GoTweenConfig().colorProp("color", endValue));
    public static GoTween alphaTo(this CanvasGroup self, float duration, float endValue) =>
        Go.to(self, duration, new GoTweenConfig().floatProp("alpha", endValue));
}
