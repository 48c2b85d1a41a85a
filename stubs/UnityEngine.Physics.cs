// Stand-in for Unity's physics queries (ray casts against box colliders, layers) and its camera
// and screen: a plain camera projection, by default a top-down orthographic view.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

public struct RaycastHit
{
    public Collider collider;
    public Vector3 point, normal;
    public float distance;
    public Transform transform => collider != null ? collider.transform : null;
}

public class Collider : Component
{
    public bool enabled = true;
    public bool isTrigger;
    // World axis-aligned box.
    public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    internal virtual bool Hit(Ray ray, out float distance, out Vector3 normal) { distance = 0; normal = Vector3.zero; return false; }
    public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
    {
        hitInfo = default;
        if (!Hit(ray, out float d, out Vector3 n) || d > maxDistance) return false;
        hitInfo = new RaycastHit { collider = this, distance = d, normal = n, point = ray.GetPoint(d) };
        return true;
    }
}

public class BoxCollider : Collider
{
    public Vector3 center = Vector3.zero, size = Vector3.one;
    // Half the box's size, scaled by the transform (along the box's own axes).
    public Vector3 extents
    {
        get { Vector3 s = Vector3.Scale(size, transform.lossyScale); return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) * 0.5f; }
    }
    public override Bounds bounds => Box(transform.TransformPoint(center), transform.rotation, extents);
    internal static Bounds Box(Vector3 c, Quaternion r, Vector3 h)
    {
        Vector3 ax = r * new Vector3(h.x, 0, 0), ay = r * new Vector3(0, h.y, 0), az = r * new Vector3(0, 0, h.z);
        var e = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
        return new Bounds(c, e * 2f);
    }
    internal override bool Hit(Ray ray, out float distance, out Vector3 normal)
    {
        distance = 0; normal = Vector3.zero;
        Quaternion r = transform.rotation, ir = Quaternion.Inverse(r);
        Vector3 h = extents, o = ir * (ray.origin - transform.TransformPoint(center)), d = ir * ray.direction;
        double tmin = double.NegativeInfinity, tmax = double.PositiveInfinity; int axis = -1;
        for (int i = 0; i < 3; i++)
        {
            if (Math.Abs(d[i]) < 1e-12) { if (Math.Abs(o[i]) > h[i]) return false; continue; }
            double t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
            if (t1 > t2) (t1, t2) = (t2, t1);
            if (t1 > tmin) { tmin = t1; axis = i; }
            tmax = Math.Min(tmax, t2);
        }
        if (tmax < tmin || tmin < 0 || axis < 0) return false; // a ray starting inside does not hit
        var n = Vector3.zero; n[axis] = d[axis] > 0 ? -1 : 1;
        distance = (float)tmin; normal = r * n;
        return true;
    }
}

public static class Physics
{
    public const int DefaultRaycastLayers = ~4; // all but "Ignore Raycast"
    public static bool queriesHitTriggers = true;
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
    // The nearest hit among active, enabled colliders on the mask's layers.
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
    {
        hitInfo = default; bool any = false;
        foreach (RaycastHit h in RaycastAll(ray, maxDistance, layerMask, queryTriggerInteraction))
            if (!any || h.distance < hitInfo.distance) { hitInfo = h; any = true; }
        return any;
    }
    public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
    {
        bool triggers = queryTriggerInteraction == QueryTriggerInteraction.Collide || (queryTriggerInteraction == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
        var l = new List<RaycastHit>();
        foreach (GameObject g in Engine.all.ToArray())
        {
            if (!g.activeInHierarchy || (layerMask & (1 << g.layer)) == 0) continue;
            foreach (Component c in g.comps)
                if (c is Collider col && !c.destroyed && col.enabled && (triggers || !col.isTrigger) && col.Raycast(ray, out RaycastHit h, maxDistance)) l.Add(h);
        }
        return l.ToArray();
    }
}

[Serializable]
public struct LayerMask
{
    static readonly string[] names = new string[32];
    static LayerMask()
    {
        names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
        names[8] = "Ground"; names[9] = "Shapes"; names[10] = "Palette"; names[11] = "Placed"; names[12] = "Obstacles";
    }
    int m_Mask;
    public int value { get => m_Mask; set => m_Mask = value; }
    public static implicit operator int(LayerMask mask) => mask.m_Mask;
    public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };
    public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
    public static int GetMask(params string[] layerNames)
    {
        int m = 0;
        foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
        return m;
    }
}

public static class Screen
{
    /// <summary>
    /// Fixed at 1080 by 1920 in this stub, while Unity's Screen.width and Screen.height report the
    /// real window or display size in pixels.
    /// </summary>
    public static int width => 1080;
    public static int height => 1920;
}

public class Camera : Behaviour
{
    public bool orthographic;
    public float orthographicSize = 5f, fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
    public Color backgroundColor = new(0.19f, 0.3f, 0.47f, 0f);
    public RenderTexture targetTexture;
    /// <summary>
    /// Always the fixed screen's ratio here, 1080 / 1920 = 0.5625, and read-only, while Unity's
    /// Camera.aspect can also be set.
    /// </summary>
    public float aspect => (float)Screen.width / Screen.height;
    // The first enabled camera tagged MainCamera, else the first enabled camera.
    public static Camera main
    {
        // When no enabled camera is tagged MainCamera, this stub returns the first enabled camera,
        // while Unity's Camera.main returns null.
        get
        {
            Camera first = null;
            foreach (Object o in Engine.Find(typeof(Camera)))
            {
                var c = (Camera)o;
                if (!c.enabled) continue;
                if (c.CompareTag("MainCamera")) return c;
                first ??= c;
            }
            return first;
        }
    }
    // Half the view's width and height at distance depth.
    void Half(float depth, out float hw, out float hh)
    {
        hh = orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
        hw = hh * aspect;
    }
    public Vector3 WorldToScreenPoint(Vector3 position)
    {
        Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
        Half(v.z, out float hw, out float hh);
        float w = Screen.width / 2f, h = Screen.height / 2f;
        return new Vector3(w + v.x / hw * w, h + v.y / hh * h, v.z);
    }
    public Vector3 ScreenToWorldPoint(Vector3 position)
    {
        Half(position.z, out float hw, out float hh);
        float w = Screen.width / 2f, h = Screen.height / 2f;
        return transform.position + transform.rotation * new Vector3((position.x - w) / w * hw, (position.y - h) / h * hh, position.z);
    }
    public Ray ScreenPointToRay(Vector3 pos)
    {
        if (orthographic) return new Ray(ScreenToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane)), transform.forward);
        // A perspective ray here starts at the camera's own position, while Unity's
        // ScreenPointToRay starts it on the near clip plane.
        Vector3 o = transform.position;
        return new Ray(o, ScreenToWorldPoint(new Vector3(pos.x, pos.y, 1f)) - o);
    }
    // Renders into targetTexture: the texture then holds the background colour.
    public void Render() { if (targetTexture != null) targetTexture.content = backgroundColor; }
}

public static class RectTransformUtility
{
    public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
}
