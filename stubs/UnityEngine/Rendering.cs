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
    }

    public sealed class Sprite : Object
    {
        public Sprite() { }
    }

    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        /// <summary>A copy, as the engine gives it; assign the array back to change the mesh.</summary>
        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set => verts = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        /// <summary>
        /// An empty body in this stub, so normals are never computed; Unity rebuilds them from the
        /// triangles and vertices.
        /// </summary>
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Returns the shared mesh itself in this stub; Unity's mesh getter gives the filter its
        /// own copy at first access.
        /// </summary>
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class Renderer : Component
    {
        Material shared;
        [NonSerialized] bool instanced;
        public bool enabled { get => enabledSelf; set => enabledSelf = value; }
        /// <summary>The renderer's own copy of its material, made at first use (as the engine does).</summary>
        public Material material
        {
            get { if (!instanced) { shared = shared == null ? new Material() : new Material(shared); instanced = true; } return shared; }
        }
        public Material sharedMaterial { get => shared ?? (shared = new Material()); }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled Camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get { foreach (var c in FindObjectsOfType<Camera>()) if (c.enabled && c.CompareTag("MainCamera")) return c; return null; }
        }
    }

    public static class RenderSettings
    {
        public static float fogDensity = 0.01f;
    }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constantMax;
            public MinMaxCurve(float constant) { constantMax = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        /// <summary>Writes through to its system, as the engine's modules do.</summary>
        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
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
        }

        MinMaxCurve rate = 10f;
        [NonSerialized] List<Component> triggerColliders = new List<Component>();
        [NonSerialized] bool playing;
        public EmissionModule emission => new EmissionModule(this);
        public TriggerModule trigger => new TriggerModule(this);
        public void Play() => playing = true;
        public void Stop() => playing = false;
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { }
}
