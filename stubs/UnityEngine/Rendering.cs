// Stand-in for Unity's rendering types (engine host, not rebuilt): Material, Shader, Renderer, Mesh, MeshFilter, RenderSettings, Gizmos; they keep what is set and draw nothing.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine
{
    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
        // Nothing draws, so global shader values go nowhere.
        public static void SetGlobalFloat(string name, float value) { }
        public static void SetGlobalVector(string name, Vector4 value) { }
    }

    public class Material : Object
    {
        // Property values by name. Without shader data a material "has" the properties set on it
        // (or on the material it was copied from).
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material(Shader shader) { name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            name = source.name;
            foreach (var p in source.properties) properties[p.Key] = p.Value;
        }

        public bool HasProperty(string name) => properties.ContainsKey(name);

        T Get<T>(string name) => properties.TryGetValue(name, out object v) && v is T t ? t : default;

        public void SetFloat(string name, float value) => properties[name] = value;
        public float GetFloat(string name) => Get<float>(name);
        public void SetColor(string name, Color value) => properties[name] = value;
        public Color GetColor(string name) => Get<Color>(name);
        public void SetVector(string name, Vector4 value) => properties[name] = value;
        public void SetTexture(string name, Texture value) => properties[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name);
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [SerializeField] ShadowCastingMode m_ShadowCastingMode = ShadowCastingMode.On;
        // Materials this renderer copied for itself (Unity's per-renderer instances).
        readonly List<Material> instances = new List<Material>();

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public ShadowCastingMode shadowCastingMode { get => m_ShadowCastingMode; set => m_ShadowCastingMode = value; }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }

        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = (Material[])value.Clone(); }

        // Reading material(s) gives this renderer its own copy, as in Unity.
        public Material material
        {
            get { return m_Materials.Length > 0 ? Instance(0) : null; }
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get { for (int i = 0; i < m_Materials.Length; i++) Instance(i); return (Material[])m_Materials.Clone(); }
        }

        Material Instance(int i)
        {
            Material m = m_Materials[i];
            if (m == null || instances.Contains(m)) return m;
            Material copy = new Material(m) { name = m.name + " (Instance)" };
            instances.Add(copy);
            m_Materials[i] = copy;
            return copy;
        }
    }

    public class MeshRenderer : Renderer { }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];

        public Mesh() { }
        internal Mesh(Mesh source)
        {
            name = source.name;
            m_Vertices = (Vector3[])source.m_Vertices.Clone();
        }

        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set => m_Vertices = (Vector3[])value.Clone(); }
        public int vertexCount => m_Vertices.Length;

        // Appends every mesh's vertices into this one, moved by each matrix when useMatrices.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var verts = new List<Vector3>();
            foreach (CombineInstance ci in combine)
                if (ci.mesh != null)
                    foreach (Vector3 v in ci.mesh.m_Vertices) verts.Add(useMatrices ? ci.transform.MultiplyPoint3x4(v) : v);
            m_Vertices = verts.ToArray();
        }
    }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        [System.NonSerialized] bool ownsMesh;

        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; ownsMesh = false; } }

        // Reading mesh gives this filter its own copy of the shared mesh, as in Unity.
        public Mesh mesh
        {
            get
            {
                if (ownsMesh && m_Mesh != null) return m_Mesh;
                m_Mesh = m_Mesh != null ? new Mesh(m_Mesh) { name = m_Mesh.name + " Instance" } : new Mesh();
                ownsMesh = true;
                return m_Mesh;
            }
            set => sharedMesh = value;
        }
    }

    public static class RenderSettings
    {
        // A new Unity scene starts with the default skybox material.
        public static Material skybox { get; set; } = DefaultSkybox();
        static Material DefaultSkybox() => new Material(Shader.Find("Skybox/Procedural")) { name = "Default-Skybox" };
        public static Color ambientGroundColor { get; set; }
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientSkyColor { get; set; }
        public static Color fogColor { get; set; }

        // Called by EngineLoop.Reset: clears the render settings and the gizmo state.
        internal static void Reset()
        {
            skybox = DefaultSkybox();
            ambientGroundColor = ambientEquatorColor = ambientSkyColor = fogColor = default;
            Gizmos.color = Color.white;
            Gizmos.matrix = Matrix4x4.identity;
        }
    }

    // Editor drawing helpers: they draw nothing.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawIcon(Vector3 center, string name) { }
    }
}
