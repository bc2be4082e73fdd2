// Stand-in for Unity's rendering side: cameras, renderers, meshes, materials, shader state, culling by the camera's frustum; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Tracks which renderers the main camera can see and steps culling groups, but draws nothing.
    /// Visibility here comes from Camera.main's frustum alone, with no occlusion, whereas Unity
    /// counts a renderer as visible to any camera. With no main camera, nothing is visible.
    /// </summary>
    internal static class Rendering
    {
        internal static HashSet<Renderer> visible = new HashSet<Renderer>();
        internal static readonly List<CullingGroup> groups = new List<CullingGroup>();

        internal static IEnumerable<T> Live<T>() { return Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()); }

        internal static void Reset()
        {
            visible.Clear();
            groups.Clear();
            Shader.Reset();
            RenderSettings.Reset();
            QualitySettings.lodBias = 1f;
        }

        internal static void Step()
        {
            var cam = Camera.main;
            var planes = cam == null ? null : GeometryUtility.CalculateFrustumPlanes(cam);
            var before = visible;
            visible = new HashSet<Renderer>(Live<Renderer>().Where(r => r.enabled && planes != null && GeometryUtility.TestPlanesAABB(planes, r.bounds)));
            foreach (var r in before) if (!visible.Contains(r) && !r.destroyed) Notify(r, "OnBecameInvisible");
            foreach (var r in visible) if (!before.Contains(r)) Notify(r, "OnBecameVisible");
            foreach (var g in groups.ToArray()) g.Step();
        }

        static void Notify(Renderer r, string message)
        {
            foreach (var b in r.GetComponents<MonoBehaviour>()) Engine.Send(b, message);
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// The aspect here is a fixed 1 by default, unlike Unity, where a camera's aspect follows
        /// the screen's width and height.
        /// </summary>
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, aspect = 1f;
        public bool useOcclusionCulling = true;
        public static Camera main { get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); } }
        public static Camera[] allCameras { get { return Rendering.Live<Camera>().Where(c => c.enabled).ToArray(); } }
    }

    public static class GeometryUtility
    {
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            var t = camera.transform;
            Vector3 p = t.position, f = t.forward, u = t.up, r = t.right;
            float tanV = (float)Math.Tan(camera.fieldOfView * Mathf.Deg2Rad / 2f), tanH = tanV * camera.aspect;
            return new[]
            {
                new Plane(r + f * tanH, p), new Plane(-r + f * tanH, p), new Plane(u + f * tanV, p), new Plane(-u + f * tanV, p),
                new Plane(f, p + f * camera.nearClipPlane), new Plane(-f, p + f * camera.farClipPlane)
            };
        }

        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center, e = bounds.extents;
            return planes.All(pl => pl.GetDistanceToPoint(c) + Math.Abs(pl.normal.x) * e.x + Math.Abs(pl.normal.y) * e.y + Math.Abs(pl.normal.z) * e.z >= 0f);
        }

        internal static bool TestPlanesSphere(Plane[] planes, BoundingSphere s) { return planes.All(pl => pl.GetDistanceToPoint(s.position) >= -s.radius); }
    }

    public class Mesh : Object
    {
        public Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];
        [NonSerialized] bool instanced;

        internal virtual Mesh Geometry { get { return null; } }
        public bool isVisible { get { return Rendering.visible.Contains(this); } }
        public Bounds bounds
        {
            get
            {
                var m = Geometry;
                return m == null ? new Bounds(transform.position, Vector3.zero) : Physics.Box(transform.position, transform.rotation, transform.lossyScale, m.bounds.center, m.bounds.size);
            }
        }

        public Material sharedMaterial { get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; } set { sharedMaterials = new[] { value }; instanced = false; } }
        public Material material { get { return materials.FirstOrDefault(); } }
        public Material[] materials
        {
            get
            {
                if (!instanced) sharedMaterials = sharedMaterials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                instanced = true;
                return sharedMaterials;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Mesh Geometry { get { var f = GetComponent<MeshFilter>(); return f == null ? null : f.sharedMesh; } }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public bool updateWhenOffscreen;
        internal override Mesh Geometry { get { return sharedMesh; } }
    }

    public class Texture : Object { }
    public class Texture2D : Texture { }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Vector2 mainTextureOffset;

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            color = source.color;
            mainTextureOffset = source.mainTextureOffset;
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        static readonly HashSet<string> keywords = new HashSet<string>();
        static readonly Dictionary<string, object> globals = new Dictionary<string, object>();

        internal static void Reset() { keywords.Clear(); globals.Clear(); }

        public static Shader Find(string name)
        {
            Shader s;
            // An unknown name always gets a new cached shader here, unlike Unity, whose
            // Shader.Find returns null for a shader it cannot find.
            if (!found.TryGetValue(name, out s)) found[name] = s = new Shader { name = name };
            return s;
        }

        public static void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public static void DisableKeyword(string keyword) { keywords.Remove(keyword); }
        public static bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }

        public static void SetGlobalFloat(string name, float value) { globals[name] = value; }
        public static void SetGlobalColor(string name, Color value) { globals[name] = value; }
        public static void SetGlobalVector(string name, Vector4 value) { globals[name] = value; }
        public static void SetGlobalTexture(string name, Texture value) { globals[name] = value; }
        public static void SetGlobalMatrix(string name, Matrix4x4 value) { globals[name] = value; }
        static T Get<T>(string name) { object v; return globals.TryGetValue(name, out v) ? (T)v : default(T); }
        public static float GetGlobalFloat(string name) { return Get<float>(name); }
    }

    public struct BoundingSphere
    {
        public Vector3 position;
        public float radius;
    }

    public struct CullingGroupEvent
    {
        internal CullingGroupEvent(int index, bool wasVisible, bool isVisible) { this.index = index; this.wasVisible = wasVisible; this.isVisible = isVisible; }
        public int index { get; }
        public bool isVisible { get; }
        public bool wasVisible { get; }
        public bool hasBecomeVisible { get { return isVisible && !wasVisible; } }
        public bool hasBecomeInvisible { get { return !isVisible && wasVisible; } }
    }

    public class CullingGroup : IDisposable
    {
        public delegate void StateChanged(CullingGroupEvent sphere);
        public StateChanged onStateChanged;
        public Camera targetCamera;
        BoundingSphere[] spheres = new BoundingSphere[0];
        bool[] visible = new bool[0];

        public CullingGroup() { Rendering.groups.Add(this); }
        public void Dispose() { Rendering.groups.Remove(this); }

        public void SetBoundingSpheres(BoundingSphere[] array)
        {
            spheres = array;
            visible = new bool[array.Length];
        }

        internal void Step()
        {
            if (targetCamera == null) return;
            var planes = GeometryUtility.CalculateFrustumPlanes(targetCamera);
            for (int i = 0; i < spheres.Length; i++)
            {
                var now = GeometryUtility.TestPlanesSphere(planes, spheres[i]);
                if (now == visible[i]) continue;
                visible[i] = now;
                if (onStateChanged == null) continue;
                try { onStateChanged(new CullingGroupEvent(i, !now, now)); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    public static class Gizmos
    {
        public static Color color;
        /// <summary>
        /// The Gizmos and Graphics draw calls have empty bodies here, so nothing is drawn or
        /// recorded, unlike Unity, which renders them.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale) { }
    }

    public static class Graphics
    {
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer, Camera camera) { }
    }

    public static class RenderSettings
    {
        public static bool fog;
        public static Color fogColor;
        public static float fogDensity;
        static RenderSettings() { Reset(); }
        internal static void Reset() { fog = false; fogColor = new Color(0.5f, 0.5f, 0.5f); fogDensity = 0.01f; }
    }

    public static class QualitySettings
    {
        public static float lodBias = 1f;
    }

    public static class Screen
    {
        /// <summary>
        /// The height is fixed at 1080 here, unlike Unity, which reports the real screen height.
        /// </summary>
        public static int height = 1080;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                // Here the identifier is the lowercase hex SHA-1 of the machine name, so machines
                // with the same name get the same value.
                using (var sha = SHA1.Create())
                    return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName))).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
