// Stand-in for the Unity engine (not Unity): renderers, materials, meshes, sprites, lights, particles, cameras, RenderSettings; values kept, nothing drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;
        Dictionary<string, float> floats = new Dictionary<string, float>();
        public Material() { }
        public Material(Material source) { name = source.name; color = source.color; floats = new Dictionary<string, float>(source.floats); }
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
    }

    public sealed class Sprite : Object
    {
        public Sprite() { }
        public Sprite(string name) { this.name = name; }
    }

    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        /// <summary>A copy, as the engine gives it; assign the array back to change the mesh.</summary>
        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set => verts = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public int vertexCount => verts.Length;
        public void RecalculateNormals() { }
        public Bounds bounds
        {
            get
            {
                if (verts.Length == 0) return new Bounds();
                var b = new Bounds(verts[0], Vector3.zero);
                foreach (var v in verts) b.Encapsulate(v);
                return b;
            }
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class Renderer : Component
    {
        Material shared;
        [NonSerialized] bool instanced;
        public bool enabled { get => enabledSelf; set => enabledSelf = value; }
        public UnityEngine.Rendering.ShadowCastingMode shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
        /// <summary>The renderer's own copy of its material, made at first use (as the engine does).</summary>
        public Material material
        {
            get { if (!instanced) { shared = shared == null ? new Material() : new Material(shared); instanced = true; } return shared; }
            set { shared = value; instanced = false; }
        }
        public Material sharedMaterial { get => shared ?? (shared = new Material()); set { shared = value; instanced = false; } }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Light : Behaviour
    {
        public float intensity = 1f, range = 10f;
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
        /// <summary>The first enabled Camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get { foreach (var c in FindObjectsOfType<Camera>()) if (c.enabled && c.CompareTag("MainCamera")) return c; return null; }
        }
        public float aspect => (float)Screen.width / Screen.height;
        public Ray ViewportPointToRay(Vector3 p)
        {
            float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var local = new Vector3((p.x * 2f - 1f) * h * aspect, (p.y * 2f - 1f) * h, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }
        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(new Vector3(p.x / Screen.width, p.y / Screen.height, 0f));
    }

    public static class RenderSettings
    {
        public static bool fog = true;
        public static float fogDensity = 0.01f;
        public static Color fogColor = Color.gray, ambientLight = Color.gray;
    }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constantMin, constantMax;
            public float constant { get => constantMax; set => constantMax = value; }
            public MinMaxCurve(float constant) { constantMin = 0f; constantMax = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        /// <summary>Writes through to its system, as the engine's modules do.</summary>
        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.emissionEnabled; set => ps.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => ps.rate; set => ps.rate = value; }
        }
        public struct TriggerModule
        {
            readonly ParticleSystem ps;
            internal TriggerModule(ParticleSystem ps) { this.ps = ps; }
            public void SetCollider(int index, Component collider)
            {
                while (ps.triggerColliders.Count <= index) ps.triggerColliders.Add(null);
                ps.triggerColliders[index] = collider;
            }
            public Component GetCollider(int index) => index < ps.triggerColliders.Count ? ps.triggerColliders[index] : null;
        }

        bool emissionEnabled = true;
        MinMaxCurve rate = 10f;
        [NonSerialized] List<Component> triggerColliders = new List<Component>();
        [NonSerialized] bool playing;
        public EmissionModule emission => new EmissionModule(this);
        public TriggerModule trigger => new TriggerModule(this);
        public bool isPlaying => playing;
        public void Play() => playing = true;
        public void Stop() => playing = false;
        public void Clear() { }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
