// Stand-in for Unity's engine core: objects, the GameObject/Component/Transform (and RectTransform)
// hierarchy, behaviour lifecycle and coroutines, Instantiate with reference remapping, Time, Input,
// Debug, Application, JsonUtility, attributes. StubHost holds the host's own hooks (not Unity API).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine;

// Engine bookkeeping that Instantiate does not copy.
[AttributeUsage(AttributeTargets.Field)] sealed class NoCloneAttribute : Attribute { }

public class Object
{
    static int nextId;
    [NoClone] int id;
    [NoClone] internal bool destroyed;
    string _name = "";
    public virtual string name { get => _name; set => _name = value; }
    public int GetInstanceID() => id != 0 ? id : (id = ++nextId);
    static bool Dead(Object o) => o is null || o.destroyed;
    public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !Dead(o);
    public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
    public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
    public override string ToString() => $"{name} ({GetType().FullName})";

    public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null, false, null, null);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, parent, false, null, null);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Engine.Clone(original, null, false, position, rotation);
    // Destroyed at the end of the frame (or after t seconds).
    public static void Destroy(Object obj, float t = 0f) { if (obj) Engine.destroyQueue.Add((obj, Time.t + t)); }
    public static void DestroyImmediate(Object obj) { if (obj) Engine.DestroyNow(obj); }
    // Kept by Application.LoadLevel (a root object only, as in Unity).
    public static void DontDestroyOnLoad(Object target)
    {
        GameObject g = target as GameObject ?? (target as Component)?.gameObject;
        if (g == null) return;
        if (g.tr.par != null) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
        else g.keep = true;
    }
    /// <summary>
    /// Only components on active objects are searched, so a T that is not a component, such as
    /// GameObject, gives null here. Unity's FindObjectOfType also finds such objects.
    /// </summary>
    public static T FindObjectOfType<T>() where T : Object { foreach (T o in Engine.Find(typeof(T))) return o; return null; }
}

public sealed class GameObject : Object
{
    [NoClone] internal List<Component> comps = new();
    [NoClone] internal Transform tr;
    [NoClone] internal bool aih, dying, keep;
    internal bool active = true;
    public int layer;
    /// <summary>
    /// Any string is accepted as a tag here. Unity accepts only tags defined in the project's tag
    /// list and reports an error for any other, both when setting tag and in CompareTag.
    /// </summary>
    public string tag = "Untagged";
    public GameObject() : this("New Game Object") { }
    public GameObject(string name) : this(name, true) { }
    internal GameObject(string name, bool withTransform)
    {
        this.name = name;
        if (withTransform) { Attach(new Transform()); Engine.all.Add(this); aih = true; }
    }
    internal void Attach(Component c) { c.go = this; comps.Add(c); if (c is Transform t) tr = t; }
    public Transform transform => tr;
    public GameObject gameObject => this;
    public bool activeSelf => active;
    public bool activeInHierarchy => aih && !destroyed;
    public void SetActive(bool value) { if (active == value || destroyed) return; active = value; Engine.UpdateActive(this); }
    public bool CompareTag(string t) => tag == t;

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type type)
    {
        if (typeof(Transform).IsAssignableFrom(type))
        {   // e.g. RectTransform replaces the plain Transform, keeping its place in the hierarchy
            if (tr.GetType() == type) return tr;
            var n = (Transform)Activator.CreateInstance(type, true);
            n.CopyFrom(tr); n.go = this; comps[comps.IndexOf(tr)] = n; tr.destroyed = true; tr = n;
            return n;
        }
        // Attributes such as [RequireComponent] and [DisallowMultipleComponent] are not read, so
        // each call adds exactly one new component of this type. Unity would also add the required
        // components, or refuse a second copy.
        var c = (Component)Activator.CreateInstance(type, true);
        Attach(c);
        if (c is Behaviour b) Engine.Refresh(b);
        return c;
    }
    public T GetComponent<T>() { foreach (Component c in comps) if (!c.destroyed && c is T t) return t; return default; }
    public T[] GetComponents<T>() { var l = new List<T>(); foreach (Component c in comps) if (!c.destroyed && c is T t) l.Add(t); return l.ToArray(); }
    public T GetComponentInChildren<T>(bool includeInactive = false) { var l = new List<T>(); Collect(l, includeInactive, true); return l.Count > 0 ? l[0] : default; }
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) { var l = new List<T>(); Collect(l, includeInactive, false); return l.ToArray(); }
    void Collect<T>(List<T> l, bool inactive, bool first)
    {
        if (inactive || activeInHierarchy) foreach (Component c in comps) if (!c.destroyed && c is T t) { l.Add(t); if (first) return; }
        foreach (Transform k in tr.kids) { k.go.Collect(l, inactive, first); if (first && l.Count > 0) return; }
    }
    // An active object by name, or by a path of names ("a/b/c").
    public static GameObject Find(string name)
    {
        string[] parts = name.Trim('/').Split('/');
        foreach (GameObject g in Engine.all.ToArray())
        {
            if (!g.activeInHierarchy || g.name != parts[0]) continue;
            Transform t = parts.Length == 1 ? g.tr : g.tr.Find(string.Join("/", parts, 1, parts.Length - 1));
            if (t != null && t.go.activeInHierarchy) return t.go;
        }
        return null;
    }
}

public class Component : Object
{
    [NoClone] internal GameObject go;
    public GameObject gameObject => go;
    public Transform transform => go?.tr;
    public override string name { get => go.name; set => go.name = value; }
    public string tag { get => go.tag; set => go.tag = value; }
    public bool CompareTag(string t) => go.tag == t;
    public T GetComponent<T>() => go.GetComponent<T>();
    public T[] GetComponents<T>() => go.GetComponents<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
}

public class Transform : Component, IEnumerable
{
    Vector3 lp, ls = Vector3.one;
    Quaternion lr = Quaternion.identity;
    [NoClone] internal Transform par;
    [NoClone] internal List<Transform> kids = new();
    internal void CopyFrom(Transform o)
    {
        lp = o.lp; lr = o.lr; ls = o.ls; par = o.par; kids = o.kids;
        if (par != null) par.kids[par.kids.IndexOf(o)] = this;
        foreach (Transform k in kids) k.par = this;
    }
    public Vector3 localPosition { get => lp; set => lp = value; }
    public Quaternion localRotation { get => lr; set => lr = value; }
    public Vector3 localScale { get => ls; set => ls = value; }
    public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
    public Vector3 position { get => par == null ? lp : par.TransformPoint(lp); set => lp = par == null ? value : par.InverseTransformPoint(value); }
    public Quaternion rotation { get => par == null ? lr : par.rotation * lr; set => lr = Norm(par == null ? value : Quaternion.Inverse(par.rotation) * value); }
    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 lossyScale => par == null ? ls : Vector3.Scale(par.lossyScale, ls);
    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 right => rotation * Vector3.right;
    public Vector3 up => rotation * Vector3.up;
    public Transform parent { get => par; set => SetParent(value, true); }
    public int childCount => kids.Count;
    public Transform GetChild(int index) => kids[index];
    /// <summary>
    /// A copy of the child list is enumerated, so reparenting children inside a foreach still
    /// visits each of them. Unity walks the live children by index, so such a change makes it skip
    /// some.
    /// </summary>
    public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();
    static Quaternion Norm(Quaternion q)
    {
        float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
        return n > 0f ? new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n) : Quaternion.identity;
    }
    static float Div(float a, float b) => b == 0f ? 0f : a / b;
    public Vector3 TransformPoint(Vector3 p) { Vector3 v = lp + lr * Vector3.Scale(ls, p); return par == null ? v : par.TransformPoint(v); }
    public Vector3 InverseTransformPoint(Vector3 p)
    {
        if (par != null) p = par.InverseTransformPoint(p);
        Vector3 v = Quaternion.Inverse(lr) * (p - lp);
        return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
    }
    public void Rotate(Vector3 eulers) => lr = Norm(lr * Quaternion.Euler(eulers));
    // Turns position and rotation by angle degrees about the (normalised) axis through point.
    public void RotateAround(Vector3 point, Vector3 axis, float angle)
    {
        Quaternion q = Quaternion.AngleAxis(angle, axis);
        position = point + q * (position - point);
        rotation = q * rotation;
    }
    public void SetParent(Transform p) => SetParent(p, true);
    public void SetParent(Transform p, bool worldPositionStays)
    {
        for (Transform t = p; t != null; t = t.par) if (t == this) { Debug.LogError("Cannot parent a transform to itself or to its child."); return; }
        Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
        par?.kids.Remove(this);
        par = p;
        p?.kids.Add(this);
        if (worldPositionStays)
        {
            position = wp; rotation = wr;
            Vector3 s = p == null ? Vector3.one : p.lossyScale;
            ls = new Vector3(Div(ws.x, s.x), Div(ws.y, s.y), Div(ws.z, s.z));
        }
        // Only the active state is refreshed here. Unity would also send OnTransformParentChanged
        // to the moved object and OnTransformChildrenChanged to the old and new parents; this stub
        // never calls either.
        Engine.UpdateActive(go);
    }
    // A child by name, or by a path of names ("a/b").
    public Transform Find(string n)
    {
        Transform t = this;
        foreach (string part in n.Split('/'))
        {
            Transform next = null;
            foreach (Transform k in t.kids) if (k.go.name == part) { next = k; break; }
            if ((t = next) == null) return null;
        }
        return t;
    }
}

// anchoredPosition is the local x/y position (anchors at the parent's pivot).
public sealed class RectTransform : Transform
{
    public enum Axis { Horizontal, Vertical }
    public Vector2 sizeDelta = new(100, 100), anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);
    public Vector2 anchoredPosition { get => new Vector2(localPosition.x, localPosition.y); set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
    Vector2 Size()
    {
        Vector2 ps = parent is RectTransform p ? p.Size() : new Vector2(Screen.width, Screen.height);
        return new Vector2(sizeDelta.x + ps.x * (anchorMax.x - anchorMin.x), sizeDelta.y + ps.y * (anchorMax.y - anchorMin.y));
    }
    // Sets sizeDelta so the rect's width or height is size, given its anchors in the parent.
    public void SetSizeWithCurrentAnchors(Axis axis, float size)
    {
        Vector2 ps = parent is RectTransform p ? p.Size() : new Vector2(Screen.width, Screen.height);
        if (axis == Axis.Horizontal) sizeDelta.x = size - ps.x * (anchorMax.x - anchorMin.x);
        else sizeDelta.y = size - ps.y * (anchorMax.y - anchorMin.y);
    }
}

public sealed class Canvas : Behaviour { }

public sealed class CanvasGroup : Behaviour
{
    float a = 1f;
    public float alpha { get => a; set => a = Mathf.Clamp01(value); }
    public bool interactable = true, blocksRaycasts = true;
}

public class Behaviour : Component
{
    bool _enabled = true;
    [NoClone] internal bool awoken, on, started;
    public bool enabled { get => _enabled; set { if (_enabled == value) return; _enabled = value; if (go != null) Engine.Refresh(this); } }
    public bool isActiveAndEnabled => _enabled && go != null && go.activeInHierarchy;
}

public class MonoBehaviour : Behaviour
{
    public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCo(this, routine);
    public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
    public void StopAllCoroutines() { foreach (Coroutine c in Engine.coroutines) if (c.owner == this) c.done = true; }
}

public class YieldInstruction { }
public sealed class WaitForSeconds : YieldInstruction { internal float s; public WaitForSeconds(float seconds) { s = seconds; } }
public sealed class WaitForEndOfFrame : YieldInstruction { }
public sealed class WaitForFixedUpdate : YieldInstruction { }
public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour owner; internal bool done;
    internal Stack<IEnumerator> stack = new();
    internal int kind, frame; internal long fixedMark; internal double until; internal Coroutine waitOn;
}

public static class Time
{
    internal static double t, ut, ft;
    internal static float dt, udt;
    internal static int frames;
    internal static bool inFixed;
    public static float deltaTime => inFixed ? fixedDeltaTime : dt;
    public static float unscaledDeltaTime => udt;
    public static float time => (float)(inFixed ? ft : t);
    public static float unscaledTime => (float)ut;
    public static float fixedDeltaTime { get; set; } = 0.02f;
    public static float timeScale { get; set; } = 1f;
    public static int frameCount => frames;
}

// The stand-in's own hooks for the host program (not Unity API).
public static class StubHost
{
    // Called by Application.LoadLevel once the objects (all but DontDestroyOnLoad ones) were destroyed: the host rebuilds the scene.
    public static Action<string> LoadLevelHandler;
    // The UI object under the pointer, reported by EventSystem.RaycastAll.
    public static GameObject PointerTarget;
    // One frame: time, Start, FixedUpdate, Update, coroutines, LateUpdate, end of frame, destruction.
    public static void Step(float dt = 1f / 60f) => Engine.Step(dt);
    // Destroys every object (no callbacks) and clears time, input and the other statics.
    public static void ResetWorld() => Engine.Reset();
    public static void SetKey(KeyCode key, bool down) => Input.SetKey(key, down);
    public static void SetMouse(Vector3 screenPos, bool button0) => Input.SetMouse(screenPos, button0);
}

// The stand-in's runtime: object registry, lifecycle, coroutines, cloning.
static class Engine
{
    internal static List<GameObject> all = new();
    internal static List<Coroutine> coroutines = new();
    internal static List<(Object o, double at)> destroyQueue = new List<(Object, double)>();
    internal static string pendingLevel;
    static long fixedSteps;
    const int Frame = 0, Seconds = 1, End = 3, Fixed = 4, Co = 5;

    internal static void Log(Exception e) => Console.WriteLine((e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e).ToString());

    // ---- lifecycle ----
    static readonly Dictionary<(Type, string), MethodInfo> methods = new();
    internal static MethodInfo FindMethod(Type type, string name)
    {
        if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
        for (Type t = type; m == null && t != null && t != typeof(Object); t = t.BaseType)
            m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
        return methods[(type, name)] = m;
    }
    internal static object Call(Behaviour b, string name)
    {
        MethodInfo m = FindMethod(b.GetType(), name);
        if (m == null) return null;
        try { return m.Invoke(b, null); } catch (Exception e) { Log(e); return null; }
    }
    internal static void Refresh(Behaviour b)
    {
        if (b.destroyed) return;
        GameObject g = b.go;
        if (g.activeInHierarchy && !b.awoken) { b.awoken = true; Call(b, "Awake"); if (b.destroyed) return; }
        bool want = g.activeInHierarchy && b.enabled && b.awoken;
        if (want && !b.on) { b.on = true; Call(b, "OnEnable"); }
        else if (!want && b.on) { b.on = false; Call(b, "OnDisable"); }
    }
    internal static void UpdateActive(GameObject g)
    {
        if (g == null || g.destroyed) return;
        Transform p = g.tr.par;
        bool a = g.active && !g.dying && (p == null || p.go.aih);
        if (a == g.aih) return;
        g.aih = a;
        foreach (Component c in g.comps.ToArray())
        {
            if (c is Behaviour b) Refresh(b);
            if (!a && c is MonoBehaviour mb) mb.StopAllCoroutines();
        }
        foreach (Transform k in g.tr.kids.ToArray()) UpdateActive(k.go);
    }
    static List<Behaviour> Live()
    {
        var l = new List<Behaviour>();
        foreach (GameObject g in all.ToArray()) if (g.aih && !g.destroyed) foreach (Component c in g.comps) if (c is Behaviour b && b.on && !b.destroyed) l.Add(b);
        return l;
    }
    static void RunStart(Behaviour b)
    {
        b.started = true;
        if (Call(b, "Start") is IEnumerator e && b is MonoBehaviour mb && mb.isActiveAndEnabled) mb.StartCoroutine(e);
    }
    internal static IEnumerable<Object> Find(Type t)
    {
        foreach (GameObject g in all.ToArray())
        {
            if (!g.activeInHierarchy) continue;
            foreach (Component c in g.comps.ToArray()) if (!c.destroyed && t.IsInstanceOfType(c)) yield return c;
        }
    }

    // ---- frame ----
    internal static void Step(float dt)
    {
        Time.frames++; Time.udt = dt; Time.dt = dt * Time.timeScale; Time.t += Time.dt; Time.ut += dt;
        for (int pass = 0; pass < 10; pass++)
        {
            bool any = false;
            foreach (Behaviour b in Live()) if (!b.started && b.on) { RunStart(b); any = true; }
            if (!any) break;
        }
        // Fixed steps repeat until fixed time catches up with Time.t. There is no cap like Unity's
        // Time.maximumDeltaTime, so a long step given to StubHost.Step runs every FixedUpdate it
        // covers.
        while (Time.ft + Time.fixedDeltaTime <= Time.t + 1e-6)
        {
            Time.ft += Time.fixedDeltaTime; fixedSteps++; Time.inFixed = true;
            foreach (Behaviour b in Live()) if (b.started && b.on) Call(b, "FixedUpdate");
            Resume(Fixed);
            Time.inFixed = false;
        }
        foreach (Behaviour b in Live())
        {
            if (!b.on || b.destroyed) continue;
            if (!b.started) RunStart(b);
            if (b.on && !b.destroyed) Call(b, "Update");
        }
        Resume(Frame);
        foreach (Behaviour b in Live()) if (b.started && b.on) Call(b, "LateUpdate");
        Resume(End);
        for (int pass = 0; pass < 10 && destroyQueue.Count > 0; pass++)
            foreach (var d in destroyQueue.ToArray()) if (d.at <= Time.t + 1e-5) { destroyQueue.Remove(d); DestroyNow(d.o); }
        all.RemoveAll(g => g.destroyed);
        coroutines.RemoveAll(c => c.done);
        if (pendingLevel != null)
        {
            string level = pendingLevel; pendingLevel = null;
            foreach (GameObject g in all.ToArray()) if (g.tr.par == null && !g.keep) DestroyNow(g);
            all.RemoveAll(g => g.destroyed);
            StubHost.LoadLevelHandler?.Invoke(level);
        }
    }
    internal static void Reset()
    {
        foreach (GameObject g in all) { g.destroyed = true; g.aih = false; foreach (Component c in g.comps) c.destroyed = true; }
        all.Clear(); coroutines.Clear(); destroyQueue.Clear(); pendingLevel = null;
        Time.t = Time.ut = Time.ft = 0; Time.dt = Time.udt = 0; Time.frames = 0; Time.timeScale = 1f; Time.fixedDeltaTime = 0.02f; fixedSteps = 0;
        Input.Reset(); Random.InitState(0);
        StubHost.PointerTarget = null;
        RenderTexture.active = null; EventSystems.EventSystem.current = null;
    }
    internal static void DestroyNow(Object o)
    {
        if (o.destroyed) return;
        if (o is GameObject g)
        {
            g.dying = true; UpdateActive(g);
            var list = new List<GameObject>(); Tree(g, list);
            foreach (GameObject x in list)
                foreach (Component c in x.comps.ToArray())
                {
                    if (c is Behaviour b && b.awoken && !b.destroyed) Call(b, "OnDestroy");
                    if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                    c.destroyed = true;
                }
            g.tr.par?.kids.Remove(g.tr);
            foreach (GameObject x in list) { x.destroyed = true; x.aih = false; }
        }
        else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
        else if (o is Component c)
        {
            if (c is Behaviour b)
            {
                if (b.on) { b.on = false; Call(b, "OnDisable"); }
                if (b.awoken) Call(b, "OnDestroy");
                if (b is MonoBehaviour mb) mb.StopAllCoroutines();
            }
            c.destroyed = true; c.go.comps.Remove(c);
        }
        else o.destroyed = true;
    }
    static void Tree(GameObject g, List<GameObject> l) { l.Add(g); foreach (Transform k in g.tr.kids) Tree(k.go, l); }

    // ---- coroutines ----
    internal static Coroutine StartCo(MonoBehaviour owner, IEnumerator e)
    {
        if (e == null) throw new NullReferenceException("routine is null");
        if (!owner.gameObject.activeInHierarchy)
        {
            Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
            return null;
        }
        var c = new Coroutine { owner = owner };
        c.stack.Push(e);
        coroutines.Add(c);
        Advance(c);
        return c;
    }
    static void Advance(Coroutine c)
    {
        while (!c.done)
        {
            IEnumerator top = c.stack.Peek();
            bool more;
            try { more = top.MoveNext(); } catch (Exception e) { Log(e); c.done = true; return; }
            if (c.done) return;
            if (!more) { c.stack.Pop(); if (c.stack.Count == 0) c.done = true; continue; }
            object y = top.Current;
            if (y is IEnumerator inner) { c.stack.Push(inner); continue; }
            c.frame = Time.frames; c.waitOn = null; c.kind = Frame;
            switch (y)
            {
                case WaitForSeconds w: c.kind = Seconds; c.until = Time.t + w.s; break;
                case WaitForEndOfFrame _: c.kind = End; break;
                case WaitForFixedUpdate _: c.kind = Fixed; c.fixedMark = fixedSteps; break;
                case Coroutine w when !w.done: c.kind = Co; c.waitOn = w; break;
            }
            return;
        }
    }
    static void Resume(int phase)
    {
        foreach (Coroutine c in coroutines.ToArray())
        {
            if (c.done) continue;
            if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
            bool ready = phase == Frame ? (c.kind == Frame && Time.frames > c.frame)
                || (c.kind == Seconds && Time.frames > c.frame && Time.t >= c.until - 1e-5)
                || (c.kind == Co && c.waitOn.done)
                : phase == End ? c.kind == End : c.kind == Fixed && fixedSteps > c.fixedMark;
            if (ready) Advance(c);
        }
    }

    // ---- Instantiate ----
    internal static T Clone<T>(T original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot) where T : Object
    {
        if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
        var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        GameObject src = original as GameObject ?? (original as Component)?.gameObject;
        if (src == null)
        {
            var o = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
            map[original] = o; CopyFields(original, o, map); o.name = original.name + "(Clone)";
            return (T)o;
        }
        var list = new List<GameObject>(); Tree(src, list);
        foreach (GameObject s in list)
        {
            var g = new GameObject(s.name, false) { layer = s.layer, tag = s.tag, active = s.active };
            map[s] = g;
            foreach (Component c in s.comps) if (!c.destroyed) { var n = (Component)Activator.CreateInstance(c.GetType(), true); map[c] = n; g.Attach(n); }
        }
        // Every instance field is copied except [NoClone] and delegate-typed ones, so private,
        // [NonSerialized] and dictionary fields are copied too. Unity's Instantiate copies only
        // serialized fields, so a field that Unity would reset to its initializer keeps the
        // source's value in the clone here.
        foreach (GameObject s in list) foreach (Component c in s.comps) if (!c.destroyed) CopyFields(c, map[c], map);
        foreach (GameObject s in list) if (s != src) { Transform k = ((GameObject)map[s]).tr, p = ((GameObject)map[s.tr.par.go]).tr; k.par = p; p.kids.Add(k); }
        var root = (GameObject)map[src];
        root.name = src.name + "(Clone)";
        Transform rt = root.tr;
        if (pos.HasValue || parent == null || worldStays)
        {
            rt.localPosition = pos ?? src.tr.position; rt.localRotation = rot ?? src.tr.rotation;
            if (parent != null) { rt.par = parent; parent.kids.Add(rt); rt.position = pos ?? src.tr.position; rt.rotation = rot ?? src.tr.rotation; }
        }
        else { rt.par = parent; parent.kids.Add(rt); }
        foreach (GameObject s in list) all.Add((GameObject)map[s]);
        UpdateActive(root);
        return (T)map[original];
    }
    static readonly Dictionary<Type, FieldInfo[]> fieldCache = new();
    static FieldInfo[] Fields(Type type)
    {
        if (fieldCache.TryGetValue(type, out FieldInfo[] f)) return f;
        var l = new List<FieldInfo>();
        for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            foreach (FieldInfo fi in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (fi.GetCustomAttribute<NoCloneAttribute>() == null && !typeof(Delegate).IsAssignableFrom(fi.FieldType)) l.Add(fi);
        return fieldCache[type] = l.ToArray();
    }
    static void CopyFields(object src, object dst, Dictionary<object, object> map)
    {
        foreach (FieldInfo f in Fields(src.GetType())) f.SetValue(dst, CloneValue(f.GetValue(src), map));
    }
    static readonly Dictionary<Type, bool> deepCache = new();
    static bool Deep(Type t)
    {
        if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return false;
        if (!t.IsValueType) return true;
        if (deepCache.TryGetValue(t, out bool d)) return d;
        deepCache[t] = false;
        foreach (FieldInfo f in Fields(t)) d |= Deep(f.FieldType);
        return deepCache[t] = d;
    }
    // References into the cloned tree point at the clones; collections and the game's own
    // (or [Serializable]) class instances are copied; other references stay shared.
    static object CloneValue(object v, Dictionary<object, object> map)
    {
        if (v == null) return null;
        Type t = v.GetType();
        if (v is Object u) return map.TryGetValue(u, out object m) ? m : u;
        if (!Deep(t)) return v;
        if (t.IsValueType) { foreach (FieldInfo f in Fields(t)) f.SetValue(v, CloneValue(f.GetValue(v), map)); return v; }
        if (map.TryGetValue(v, out object done)) return done;
        if (v is Delegate del)
            return del.Target != null && map.TryGetValue(del.Target, out object nt) && del.GetInvocationList().Length == 1
                ? Delegate.CreateDelegate(t, nt, del.Method) : del;
        if (v is Array a)
        {
            Array na = Array.CreateInstance(t.GetElementType(), a.Length); map[v] = na;
            for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map), i);
            return na;
        }
        if (t.IsGenericType && t.Namespace == "System.Collections.Generic" && (v is IList || v is IDictionary))
        {
            object n = Activator.CreateInstance(t); map[v] = n;
            if (v is IDictionary d) foreach (DictionaryEntry e in d) ((IDictionary)n).Add(CloneValue(e.Key, map), CloneValue(e.Value, map));
            else foreach (object x in (IList)v) ((IList)n).Add(CloneValue(x, map));
            return n;
        }
        if (t.Namespace != null && (t.Namespace.StartsWith("System") || !t.IsDefined(typeof(SerializableAttribute), false))) return v;
        object o = RuntimeHelpers.GetUninitializedObject(t); map[v] = o;
        CopyFields(v, o, map);
        return o;
    }
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    public static void LogError(object message) => Console.WriteLine("Error: " + message);
}

public static class Application
{
    // GAME_DATA_PATH if set, else a folder under the user's home; created.
    public static string persistentDataPath
    {
        get
        {
            string p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
            if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "UnityStubGame");
            Directory.CreateDirectory(p);
            return p;
        }
    }
    /// <summary>
    /// Nothing is opened; the URL is only printed. Unity hands it to the system, which opens a
    /// browser or the matching app.
    /// </summary>
    public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    // At the end of the frame the objects (but DontDestroyOnLoad ones) are destroyed, then StubHost.LoadLevelHandler(name) rebuilds the scene.
    public static void LoadLevel(string name) => Engine.pendingLevel = name;
}

public enum KeyCode
{
    None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5,
    Alpha6, Alpha7, Alpha8, Alpha9, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    UpArrow = 273, DownArrow, RightArrow, LeftArrow, Mouse0 = 323, Mouse1, Mouse2
}
public struct Touch { public Vector2 position; public float pressure; }

// Keys and mouse as set by StubHost; Down/Up hold for the one frame after the change.
public static class Input
{
    static readonly HashSet<KeyCode> held = new();
    static readonly Dictionary<KeyCode, int> downAt = new(), upAt = new Dictionary<KeyCode, int>();
    static Vector3 mouse;
    internal static void Reset() { held.Clear(); downAt.Clear(); upAt.Clear(); mouse = Vector3.zero; }
    internal static void SetKey(KeyCode k, bool down)
    {
        if (down == held.Contains(k)) return;
        if (down) { held.Add(k); downAt[k] = Time.frames + 1; } else { held.Remove(k); upAt[k] = Time.frames + 1; }
    }
    internal static void SetMouse(Vector3 pos, bool b0) { mouse = pos; SetKey(KeyCode.Mouse0, b0); }
    public static bool GetKey(KeyCode k) => held.Contains(k);
    public static bool GetKeyDown(KeyCode k) => downAt.TryGetValue(k, out int f) && f == Time.frames;
    public static bool GetKeyUp(KeyCode k) => upAt.TryGetValue(k, out int f) && f == Time.frames;
    public static bool GetMouseButton(int b) => GetKey(KeyCode.Mouse0 + b);
    public static bool GetMouseButtonDown(int b) => GetKeyDown(KeyCode.Mouse0 + b);
    public static bool GetMouseButtonUp(int b) => GetKeyUp(KeyCode.Mouse0 + b);
    public static Vector3 mousePosition => mouse;
    public static bool touchPressureSupported => false;
    /// <summary>
    /// There is no touch input: touchCount is always 0 and GetTouch throws for every index. On a
    /// touch device, Unity reports each finger that is down.
    /// </summary>
    public static int touchCount => 0;
    public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
}

// Unity's JSON rules over System.Text.Json: public fields and [SerializeField] private ones,
// not [NonSerialized] ones nor properties.
public static class JsonUtility
{
    static readonly JsonSerializerOptions plain = Make(false), pretty = Make(true);
    static JsonSerializerOptions Make(bool indent)
    {
        var r = new DefaultJsonTypeInfoResolver();
        r.Modifiers.Add(ti =>
        {
            if (ti.Kind != JsonTypeInfoKind.Object) return;
            ti.Properties.Clear();
            if (ti.CreateObject == null && !ti.Type.IsAbstract && !ti.Type.IsValueType) ti.CreateObject = () => Activator.CreateInstance(ti.Type, true);
            foreach (FieldInfo f in Fields(ti.Type))
            {
                JsonPropertyInfo p = ti.CreateJsonPropertyInfo(f.FieldType, f.Name);
                p.Get = o => f.GetValue(o); p.Set = (o, v) => f.SetValue(o, v);
                ti.Properties.Add(p);
            }
        });
        return new JsonSerializerOptions { TypeInfoResolver = r, WriteIndented = indent, IncludeFields = true };
    }
    static IEnumerable<FieldInfo> Fields(Type type)
    {
        // Fields are chosen by visibility and attributes alone, so a Dictionary field, or a field
        // whose class lacks [Serializable], is written and read here. Unity's JsonUtility leaves
        // both out.
        for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if ((f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                    yield return f;
    }
    public static string ToJson(object obj, bool prettyPrint = false) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : plain);
    // A new object (its field initialisers run) with the fields present in the JSON set.
    public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, plain);
}

[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public readonly string menuItem; public ContextMenu(string itemName) { menuItem = itemName; } }
