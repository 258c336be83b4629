// Stands in for the Unity engine: renderers, meshes, materials, textures, sprites and cameras keep their data; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using StbImageSharp;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum ReflectionProbeUsage { Off, BlendProbes, BlendProbesAndSkybox, Simple }
}

namespace UnityEngine
{
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }
    public enum SkinQuality { Auto = 0, Bone1 = 1, Bone2 = 2, Bone4 = 4 }
    public enum SpriteMeshType { FullRect, Tight }
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    /// <summary>The materials are held in one array that the getters and setters copy, as Unity's do.</summary>
    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        public bool enabled { get; set; } = true;
        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { var a = m_Materials.Length > 0 ? (Material[])m_Materials.Clone() : new Material[1]; a[0] = value; m_Materials = a; }
        }
        public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); } }
        /// <summary>
        /// Reading material gives the shared material itself. Unity instead hands back a copy owned
        /// by this renderer, so here a change reaches every renderer that shares the material.
        /// </summary>
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
        /// <summary>
        /// Reading materials gives the shared materials themselves, not per-renderer copies as in
        /// Unity.
        /// </summary>
        public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
        public int lightmapIndex { get; set; } = -1;
        public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1, 1, 0, 0);
        public int realtimeLightmapIndex { get; set; } = -1;
        public Vector4 realtimeLightmapScaleOffset { get; set; } = new Vector4(1, 1, 0, 0);
        public Transform probeAnchor { get; set; }
        public bool receiveShadows { get; set; } = true;
        public bool useLightProbes { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones { get; set; }
        public Transform rootBone { get; set; }
        public SkinQuality quality { get; set; }
        public bool updateWhenOffscreen { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    /// <summary>Holds a mesh; reading mesh while none is held gives it a new empty one, as Unity does.</summary>
    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// When a mesh is already held, it is returned as is. Unity instead gives this filter its
        /// own copy of a shared mesh on the first read.
        /// </summary>
        public Mesh mesh { get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; } set { sharedMesh = value; } }
    }

    public struct BoneWeight
    {
        public int boneIndex0 { get; set; }
        public int boneIndex1 { get; set; }
        public int boneIndex2 { get; set; }
        public int boneIndex3 { get; set; }
        public float weight0 { get; set; }
        public float weight1 { get; set; }
        public float weight2 { get; set; }
        public float weight3 { get; set; }
    }

    /// <summary>
    /// Vertex data in arrays that the getters and setters copy (an unset array reads as empty), and index lists per
    /// sub-mesh. Setting triangles or indices recalculates the bounds from the vertices.
    /// </summary>
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices, m_Normals;
        Vector4[] m_Tangents;
        Vector2[] m_Uv, m_Uv2, m_Uv3, m_Uv4;
        Color[] m_Colors;
        BoneWeight[] m_BoneWeights;
        Matrix4x4[] m_Bindposes;
        List<int[]> m_Indices = new List<int[]>();
        List<MeshTopology> m_Topology = new List<MeshTopology>();

        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

        public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); } }
        public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
        public Vector4[] tangents { get { return Copy(m_Tangents); } set { m_Tangents = Copy(value); } }
        public Vector2[] uv { get { return Copy(m_Uv); } set { m_Uv = Copy(value); } }
        public Vector2[] uv2 { get { return Copy(m_Uv2); } set { m_Uv2 = Copy(value); } }
        public Vector2[] uv3 { get { return Copy(m_Uv3); } set { m_Uv3 = Copy(value); } }
        public Vector2[] uv4 { get { return Copy(m_Uv4); } set { m_Uv4 = Copy(value); } }
        public Color[] colors { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }
        public Color32[] colors32 { get { return colors.Select(c => (Color32)c).ToArray(); } set { m_Colors = value?.Select(c => (Color)c).ToArray(); } }
        public BoneWeight[] boneWeights { get { return Copy(m_BoneWeights); } set { m_BoneWeights = Copy(value); } }
        public Matrix4x4[] bindposes { get { return Copy(m_Bindposes); } set { m_Bindposes = Copy(value); } }
        public int vertexCount { get { return m_Vertices == null ? 0 : m_Vertices.Length; } }
        public Bounds bounds { get; set; }

        /// <summary>All triangle sub-meshes' indices in order; setting makes them the one sub-mesh.</summary>
        public int[] triangles
        {
            get { return m_Indices.Where((_, i) => m_Topology[i] == MeshTopology.Triangles).SelectMany(a => a).ToArray(); }
            set { m_Indices.Clear(); m_Topology.Clear(); SetIndices(value, MeshTopology.Triangles, 0); }
        }

        /// <summary>
        /// Any submesh index is accepted and the list grows to reach it, and the indices are not
        /// checked against the vertex count. Unity reports an error for a submesh index past
        /// subMeshCount and for an index that points past the vertices.
        /// </summary>
        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            while (m_Indices.Count <= submesh) { m_Indices.Add(new int[0]); m_Topology.Add(MeshTopology.Triangles); }
            m_Indices[submesh] = Copy(indices);
            m_Topology[submesh] = topology;
            RecalculateBounds();
        }
        public int[] GetIndices(int submesh) { return Copy(m_Indices[submesh]); }
        public MeshTopology GetTopology(int submesh) { return m_Topology[submesh]; }

        public void RecalculateBounds()
        {
            var v = vertices;
            if (v.Length == 0) { bounds = new Bounds(); return; }
            var min = new Vector3(v.Min(p => p.x), v.Min(p => p.y), v.Min(p => p.z));
            var max = new Vector3(v.Max(p => p.x), v.Max(p => p.y), v.Max(p => p.z));
            bounds = new Bounds((min + max) * .5f, max - min);
        }

        public void Clear()
        {
            m_Vertices = m_Normals = null; m_Tangents = null; m_Uv = m_Uv2 = m_Uv3 = m_Uv4 = null; m_Colors = null;
            m_BoneWeights = null; m_Bindposes = null; m_Indices.Clear(); m_Topology.Clear(); bounds = new Bounds();
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        /// <summary>The one shader of that name, made on first request.</summary>
        public static Shader Find(string name)
        {
            Shader s;
            // An unknown name still gives a new shader here, where Unity gives null.
            if (!found.TryGetValue(name, out s) || s == null) found[name] = s = new Shader { name = name };
            return s;
        }
    }

    /// <summary>
    /// Shader and render queue plus the properties set on it by name. With no shader source to read, a material has
    /// a property once it has been given a value.
    /// </summary>
    public class Material : Object
    {
        readonly Dictionary<string, object> p = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;

        T Get<T>(string key, T fallback = default(T)) { object v; return p.TryGetValue(key, out v) && v is T ? (T)v : fallback; }
        public bool HasProperty(string propertyName) { return p.ContainsKey(propertyName); }
        public Color GetColor(string propertyName) { return Get<Color>(propertyName); }
        public void SetColor(string propertyName, Color color) { p[propertyName] = color; }
        public float GetFloat(string propertyName) { return Get<float>(propertyName); }
        public void SetFloat(string propertyName, float value) { p[propertyName] = value; }
        public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName); }
        public void SetTexture(string propertyName, Texture texture) { p[propertyName] = texture; }
        public Vector2 GetTextureOffset(string propertyName) { return Get<Vector2>(propertyName + "@offset"); }
        public void SetTextureOffset(string propertyName, Vector2 offset) { p[propertyName + "@offset"] = offset; }
        public Vector2 GetTextureScale(string propertyName) { return Get(propertyName + "@scale", new Vector2(1, 1)); }
        public void SetTextureScale(string propertyName, Vector2 scale) { p[propertyName + "@scale"] = scale; }
        /// <summary>
        /// Always returns true and sets nothing up, unlike Unity, which activates the pass for
        /// drawing.
        /// </summary>
        public bool SetPass(int pass) { return true; }
    }

    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<string, object> p = new Dictionary<string, object>();
        public void SetTexture(string name, Texture value) { p[name] = value; }
    }

    public static class Graphics
    {
        /// <summary>
        /// Draws nothing, where Unity queues the mesh for rendering.
        /// </summary>
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties) { }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    /// <summary>Pixels in rows from the bottom up, as Unity keeps them.</summary>
    public sealed class Texture2D : Texture
    {
        Color[] m_Pixels;
        public Texture2D(int width, int height) { Init(width, height); }
        void Init(int w, int h) { width = w; height = h; m_Pixels = new Color[w * h]; }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) Array.Copy(m_Pixels, (y + j) * width + x, r, j * blockWidth, blockWidth);
            return r;
        }
        public void SetPixels(Color[] colors) { Array.Copy(colors, m_Pixels, Math.Min(colors.Length, m_Pixels.Length)); }
        /// <summary>
        /// Does nothing here, since GetPixels reads the array directly. Unity uploads the pixels to
        /// the GPU at this call.
        /// </summary>
        public void Apply() { }

        /// <summary>Decodes PNG or JPG bytes into the texture, taking the image's size; false when they do not decode.</summary>
        public bool LoadImage(byte[] data)
        {
            ImageResult img;
            try { img = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            Init(img.Width, img.Height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int s = ((height - 1 - y) * width + x) * 4;
                    m_Pixels[y * width + x] = new Color(img.Data[s] / 255f, img.Data[s + 1] / 255f, img.Data[s + 2] / 255f, img.Data[s + 3] / 255f);
                }
            return true;
        }
    }

    /// <summary>A region of a texture; pivot is kept in pixels from the region's bottom-left corner.</summary>
    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        /// <summary>pivot is given as a fraction of the rect (0.5, 0.5 is the centre).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default(Vector4))
        {
            // extrude, meshType and border are dropped, while Unity uses them to build the
            // sprite's mesh and its nine-slice border.
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
        }
    }

    /// <summary>One sprite of a sheet (UnityEditor's type in Unity).</summary>
    [Serializable]
    public struct SpriteMetaData
    {
        public string name;
        public Rect rect;
        public int alignment;
        public Vector2 pivot;
        public Vector4 border;
    }

    public sealed class Font : Object
    {
        public Font() { }
    }

    /// <summary>
    /// A camera looking along its transform's forward axis over the whole screen (Screen.width by Screen.height), with
    /// perspective (vertical fieldOfView) or orthographic (orthographicSize = half the view height) projection.
    /// </summary>
    public sealed class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5;
        public float fieldOfView { get; set; } = 60;
        public float nearClipPlane { get; set; } = .3f;
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>The first enabled camera in an active object tagged or named MainCamera, else the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var c in FindObjectsOfType<Camera>())
                {
                    if (!c.isActiveAndEnabled) continue;
                    if (c.tag == "MainCamera") return c;
                    if ((object)first == null) first = c;
                }
                return first;
            }
        }

        /// <summary>Half the view's width and height at distance z in front of the camera.</summary>
        Vector2 HalfView(float z)
        {
            float h = orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Math.PI / 360);
            return new Vector2(h * aspect, h);
        }

        /// <summary>p.x and p.y in pixels, p.z the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var h = HalfView(p.z);
            return transform.position + transform.rotation * new Vector3((p.x / Screen.width * 2 - 1) * h.x, (p.y / Screen.height * 2 - 1) * h.y, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            var h = HalfView(l.z);
            return new Vector3((l.x / h.x + 1) / 2 * Screen.width, (l.y / h.y + 1) / 2 * Screen.height, l.z);
        }

        /// <summary>From the near plane through the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 p)
        {
            var o = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
            return new Ray(o, orthographic ? transform.forward : o - transform.position);
        }
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public bool pixelPerfect { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
        public float planeDistance { get; set; } = 100;
        public bool overrideSorting { get; set; }
    }

    public sealed class CanvasRenderer : Component { }

    public sealed class Skybox : Behaviour
    {
        public Material material { get; set; }
    }
}
