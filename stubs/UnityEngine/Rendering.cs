// Stand-in for Unity's camera, meshes, colliders, physics raycasts, renderers and audio (not the engine's
// code). Nothing is drawn or played: visual and audio members only keep what is set on them. The camera's
// perspective maths and raycasts against MeshColliders are real, since the game picks tiles with them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // A perspective camera with a vertical field of view, looking along its transform's forward axis.
    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60;

        // The first camera tagged MainCamera is kept while it stays live, enabled, active and tagged, as
        // health bars ask for it every frame.
        static Camera cachedMain;

        public static Camera main
        {
            get
            {
                if (cachedMain != null && cachedMain.enabled && cachedMain.gameObject.activeInHierarchy && cachedMain.tag == "MainCamera") return cachedMain;
                Camera found = null;
                foreach (GameObject g in Engine.roots.ToArray())
                {
                    foreach (Camera c in g.GetComponentsInChildren<Camera>())
                    {
                        // Unlike Unity, which gives null when no enabled camera is tagged
                        // MainCamera, this stub falls back to the first enabled camera it finds.
                        if (c.enabled && (found == null || c.tag == "MainCamera" && found.tag != "MainCamera")) found = c;
                    }
                }
                if (found != null && found.tag == "MainCamera") cachedMain = found;
                return found;
            }
        }

        float Scale() { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float half = Screen.height * 0.5f;
            float d = v.z == 0 ? 1e-6f : v.z * Scale();
            return new Vector3(Screen.width * 0.5f + v.x / d * half, half + v.y / d * half, v.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float half = Screen.height * 0.5f;
            Vector3 local = new Vector3((position.x - Screen.width * 0.5f) / half * Scale(), (position.y - half) / half * Scale(), 1);
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        public Vector3[] normals = new Vector3[0];

        /// <summary>
        /// Every normal is left as a zero vector, whereas Unity computes normals from the
        /// triangles.
        /// </summary>
        public void RecalculateNormals() { normals = new Vector3[vertices.Length]; }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Unity's mesh getter gives the filter its own copy of the shared mesh. Here it returns
        /// the shared mesh itself, so changes reach every filter using it.
        /// </summary>
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public int renderQueue { get; set; } = 2000;
        public Material() { }
        public Material(Material source)
        {
            foreach (var pair in source.colors) colors[pair.Key] = pair.Value;
            renderQueue = source.renderQueue;
        }
        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) { return colors.TryGetValue(name, out Color c) ? c : Color.white; }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public void SetColor(string name, Color value) { colors[name] = value; }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        Material instance;
        MaterialPropertyBlock block;
        public bool receiveShadows { get; set; } = true;
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;

        // Each renderer gets its own copy of the material on first use, as in Unity.
        public Material material
        {
            get { return instance ?? (instance = sharedMaterial == null ? new Material() : new Material(sharedMaterial)); }
            set { instance = value; }
        }
        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (block == null) return;
            foreach (var pair in block.colors) properties.SetColor(pair.Key, pair.Value);
        }
        public void SetPropertyBlock(MaterialPropertyBlock properties) { block = properties; }

        internal override void OnCloned() { instance = null; }
    }

    public class MeshRenderer : Renderer { }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public sealed class MeshCollider : Collider
    {
        public Mesh sharedMesh;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }

    // Raycasts test every triangle of the active MeshColliders in world space and report the nearest.
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float best = maxDistance;
            Engine.colliders.RemoveAll(c => c.destroyed);
            foreach (Collider c in Engine.colliders)
            {
                if (!(c is MeshCollider mc) || !mc.enabled || mc.sharedMesh == null || !mc.gameObject.activeInHierarchy || mc.transform.root.gameObject.isAsset) continue;
                Vector3[] v = mc.sharedMesh.vertices;
                int[] tris = mc.sharedMesh.triangles;
                Vector3[] world = new Vector3[v.Length];
                for (int i = 0; i < v.Length; i++) world[i] = mc.transform.TransformPoint(v[i]);
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    float d = Intersect(ray, world[tris[i]], world[tris[i + 1]], world[tris[i + 2]]);
                    if (d >= 0 && d < best)
                    {
                        best = d;
                        hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = mc };
                    }
                }
            }
            return hitInfo.collider != null;
        }

        // Moller-Trumbore ray/triangle intersection, both faces; -1 when missed.
        static float Intersect(Ray ray, Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 e1 = b - a, e2 = c - a;
            Vector3 p = Vector3.Cross(ray.direction, e2);
            float det = Vector3.Dot(e1, p);
            if (Mathf.Abs(det) < 1e-8f) return -1;
            Vector3 s = ray.origin - a;
            float u = Vector3.Dot(s, p) / det;
            if (u < 0 || u > 1) return -1;
            Vector3 q = Vector3.Cross(s, e1);
            float w = Vector3.Dot(ray.direction, q) / det;
            if (w < 0 || u + w > 1) return -1;
            float t = Vector3.Dot(e2, q) / det;
            return t >= 0 ? t : -1;
        }
    }

    public sealed class AudioClip : Object { }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Nothing plays, and isPlaying stays true after Play, whereas Unity sets it back to false
        /// when the clip ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
    }

    public sealed class Sprite : Object { }

    public class Texture : Object { }

    public sealed class Texture2D : Texture
    {
        readonly int width, height;
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
        /// <summary>
        /// The pixel is discarded.
        /// </summary>
        public void SetPixel(int x, int y, Color color) { }
        public void Apply() { }
        /// <summary>
        /// Always returns an empty array, whereas Unity returns the texture encoded as PNG bytes.
        /// </summary>
        public byte[] EncodeToPNG() { return new byte[0]; }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}
