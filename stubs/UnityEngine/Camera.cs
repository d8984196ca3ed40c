// Stand-in for Unity's Camera, Screen and 2D physics queries (Physics2D, Collider2D, BoxCollider2D, RaycastHit2D): no rendering.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Camera projection, Screen and 2D queries with plain math over the objects
    /// Engine.FindObjects returns. Nothing is rendered, Screen holds fixed values until set, and a
    /// base Collider2D never reports a hit.
    /// </summary>
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public int cullingMask = -1;
        public Rect rect = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture;
        float m_Aspect = -1;

        public static Camera main
        {
            get
            {
                var cams = allCameras;
                // When no enabled camera is tagged MainCamera, this falls back to the first
                // enabled camera, whereas Unity's main gives null.
                return cams.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cams.FirstOrDefault();
            }
        }
        /// <summary>
        /// Unity's current is the camera rendering at that moment and null otherwise; here it is
        /// always main.
        /// </summary>
        public static Camera current { get { return main; } }
        public static Camera[] allCameras { get { return Engine.FindObjects(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).ToArray(); } }
        public static int allCamerasCount { get { return allCameras.Length; } }

        public int pixelWidth { get { return (int)(TargetWidth * rect.width); } }
        public int pixelHeight { get { return (int)(TargetHeight * rect.height); } }
        public Rect pixelRect { get { return new Rect(rect.x * TargetWidth, rect.y * TargetHeight, pixelWidth, pixelHeight); } }
        float TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        float TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        public float aspect { get { return m_Aspect > 0 ? m_Aspect : (pixelHeight == 0 ? 1 : (float)pixelWidth / pixelHeight); } set { m_Aspect = value; } }
        public void ResetAspect() { m_Aspect = -1; }

        public void CopyFrom(Camera other)
        {
            if (other == null) return;
            orthographicSize = other.orthographicSize; orthographic = other.orthographic; fieldOfView = other.fieldOfView;
            nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane; depth = other.depth; backgroundColor = other.backgroundColor;
            clearFlags = other.clearFlags; cullingMask = other.cullingMask; rect = other.rect; targetTexture = other.targetTexture; m_Aspect = other.m_Aspect;
            transform.position = other.transform.position; transform.rotation = other.transform.rotation;
        }
        /// <summary>
        /// Empty: nothing is drawn, unlike Unity's Render.
        /// </summary>
        public void Render() { }

        // viewport: (0..1, 0..1, distance along the camera's forward axis)
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            if (orthographic) return new Vector3(l.x / (2 * orthographicSize * aspect) + 0.5f, l.y / (2 * orthographicSize) + 0.5f, l.z);
            var h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * l.z; if (h == 0) h = 1e-6f;
            return new Vector3(l.x / (2 * h * aspect) + 0.5f, l.y / (2 * h) + 0.5f, l.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 l;
            if (orthographic) l = new Vector3((v.x - 0.5f) * 2 * orthographicSize * aspect, (v.y - 0.5f) * 2 * orthographicSize, v.z);
            else { var h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * v.z; l = new Vector3((v.x - 0.5f) * 2 * h * aspect, (v.y - 0.5f) * 2 * h, v.z); }
            return transform.position + transform.rotation * l;
        }
        public Vector3 ViewportToScreenPoint(Vector3 v) { var r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
        public Vector3 ScreenToViewportPoint(Vector3 s) { var r = pixelRect; return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z); }
        public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
        public Ray ViewportPointToRay(Vector3 v)
        {
            if (orthographic) return new Ray(ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane)), transform.forward);
            var o = transform.position; return new Ray(o, ViewportToWorldPoint(new Vector3(v.x, v.y, 1)) - o);
        }
        public Ray ScreenPointToRay(Vector3 s) { return ViewportPointToRay(ScreenToViewportPoint(s)); }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 320;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool fullScreen { get; set; } = true;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        /// <summary>
        /// refreshRate is always 60 here and safeArea is always the whole screen, whatever the
        /// device.
        /// </summary>
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        internal static void Reset() { width = 1080; height = 1920; dpi = 320; orientation = ScreenOrientation.Portrait; sleepTimeout = SleepTimeout.SystemSetting; }
    }

    public struct LayerMask
    {
        int m_Mask;
        public int value { get { return m_Mask; } set { m_Mask = value; } }
        public static implicit operator int(LayerMask m) { return m.m_Mask; }
        public static implicit operator LayerMask(int i) { return new LayerMask { m_Mask = i }; }
        /// <summary>
        /// Only Unity's built-in layer names are known here, so a project-defined layer name gives
        /// -1.
        /// </summary>
        public static int NameToLayer(string name) { switch (name) { case "Default": return 0; case "TransparentFX": return 1; case "Ignore Raycast": return 2; case "Water": return 4; case "UI": return 5; default: return -1; } }
        public static string LayerToName(int layer) { switch (layer) { case 0: return "Default"; case 1: return "TransparentFX"; case 2: return "Ignore Raycast"; case 4: return "Water"; case 5: return "UI"; default: return ""; } }
        public static int GetMask(params string[] names) { int m = 0; foreach (var n in names) { var l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;
        public bool usedByEffector;
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
        internal virtual bool Contains(Vector2 worldPoint) { return false; }
        internal virtual bool RayHit(Vector2 origin, Vector2 dir, float maxDistance, out float distance) { distance = 0; return false; }
        public bool OverlapPoint(Vector2 point) { return Contains(point); }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        /// <summary>
        /// edgeRadius and autoTiling are stored but never used by Contains, RayHit or bounds,
        /// whereas in Unity edgeRadius enlarges the box.
        /// </summary>
        public float edgeRadius;
        public bool autoTiling;

        Vector2 Local(Vector2 world) { return (Vector2)transform.InverseTransformPoint(new Vector3(world.x, world.y, transform.position.z)) - offset; }
        internal override bool Contains(Vector2 p)
        {
            var l = Local(p);
            return Mathf.Abs(l.x) <= size.x / 2 + 1e-5f && Mathf.Abs(l.y) <= size.y / 2 + 1e-5f;
        }
        internal override bool RayHit(Vector2 origin, Vector2 dir, float maxDistance, out float distance)
        {
            distance = 0;
            if (Contains(origin)) return true;
            // slab test in the collider's local space; parameter t measured in world units along dir
            var o = Local(origin); var e = Local(origin + dir) - o;
            float tmin = 0, tmax = maxDistance; var half = size / 2;
            for (int i = 0; i < 2; i++)
            {
                if (Mathf.Abs(e[i]) < 1e-9f) { if (Mathf.Abs(o[i]) > half[i]) return false; continue; }
                float t1 = (-half[i] - o[i]) / e[i], t2 = (half[i] - o[i]) / e[i];
                if (t1 > t2) { var t = t1; t1 = t2; t2 = t; }
                tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            distance = tmin; return true;
        }
        public override Bounds bounds
        {
            get
            {
                var b = new Bounds(transform.TransformPoint(offset), Vector3.zero); var h = size / 2;
                foreach (var c in new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) }) b.Encapsulate(transform.TransformPoint(offset + c));
                return b;
            }
        }
    }

    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    public class Rigidbody2D : Component
    {
        /// <summary>
        /// Nothing is simulated: velocity, gravityScale and bodyType are only stored, and
        /// isKinematic is separate from bodyType, whereas in Unity both set the same body type.
        /// </summary>
        public bool isKinematic { get; set; }
        public RigidbodyType2D bodyType { get; set; }
        public Vector2 velocity { get; set; }
        public float gravityScale { get; set; } = 1;
        public bool simulated { get; set; } = true;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public Vector2 centroid { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesStartInColliders { get; set; } = true;

        static IEnumerable<Collider2D> Colliders(int layerMask, float minDepth, float maxDepth)
        {
            return Engine.FindObjects(typeof(Collider2D)).Cast<Collider2D>()
                .Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && (queriesHitTriggers || !c.isTrigger))
                .Where(c => { var z = c.transform.position.z; return z >= minDepth && z <= maxDepth; });
        }

        /// <summary>All hits sorted by distance; a zero direction is a point test at origin.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            var res = new List<RaycastHit2D>();
            var dir = direction.normalized;
            foreach (var c in Colliders(layerMask, minDepth, maxDepth))
            {
                if (dir == Vector2.zero)
                {
                    if (c.Contains(origin)) res.Add(new RaycastHit2D { collider = c, point = origin, centroid = origin, distance = 0, fraction = 0 });
                }
                else if (c.RayHit(origin, dir, distance, out var d))
                {
                    if (d == 0 && !queriesStartInColliders) continue;
                    var p = origin + dir * d;
                    // normal is the reverse of the ray, not the normal of the surface that was
                    // struck as in Unity.
                    res.Add(new RaycastHit2D { collider = c, point = p, centroid = p, distance = d, fraction = float.IsInfinity(distance) ? 0 : d / distance, normal = -dir });
                }
            }
            return res.OrderBy(h => h.distance).ToArray();
        }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            return RaycastAll(origin, direction, distance, layerMask, minDepth, maxDepth).FirstOrDefault();
        }
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            return Colliders(layerMask, minDepth, maxDepth).FirstOrDefault(c => c.Contains(point));
        }
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            return Colliders(layerMask, minDepth, maxDepth).Where(c => c.Contains(point)).ToArray();
        }
        public static RaycastHit2D GetRayIntersection(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            // Unlike Unity, which casts the 3D ray, this ignores the ray's direction and distance,
            // tests only the point at ray.origin's x and y, and takes the hit with the lowest z.
            return RaycastAll(ray.origin, Vector2.zero, distance, layerMask).OrderBy(h => h.transform.position.z).FirstOrDefault();
        }
    }
}
