// Stand-in for Unity's engine (UnityEngine): renderers, materials, meshes, cameras, animators and
// particle systems hold their state so that what the scripts set can be read back; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly
    }
}

namespace UnityEngine
{
    public class Shader : Object { }

    public class Material : Object
    {
        public Color color = Color.white;

        /// <summary>
        /// The shader argument is ignored in this stub, unlike Unity, where the new material
        /// renders with the given shader.
        /// </summary>
        public Material(Shader shader) { }

        /// <summary>
        /// Only the colour and the name are copied here, unlike Unity, where the copy also takes
        /// the source's shader and all of its other properties.
        /// </summary>
        public Material(Material source)
        {
            color = source.color;
            name = source.name;
        }
    }

    public class Texture : Object { }

    public class MovieTexture : Texture
    {
        public bool loop;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
    }

    public class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private readonly List<KeyValuePair<string, Vector3[]>> m_BlendShapes = new List<KeyValuePair<string, Vector3[]>>();

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = (Vector3[])value.Clone(); }
        }

        public int vertexCount { get { return m_Vertices.Length; } }
        internal int blendShapeCount { get { return m_BlendShapes.Count; } }

        /// <summary>
        /// The frame weight, normals and tangents are ignored, and each call adds a separate shape,
        /// even when the name repeats. In Unity, a call adds a frame to the shape of that name, and
        /// skinning blends between the frames by weight.
        /// </summary>
        public void AddBlendShapeFrame(string shapeName, float frameWeight, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            m_BlendShapes.Add(new KeyValuePair<string, Vector3[]>(shapeName, (Vector3[])deltaVertices.Clone()));
        }

        public int GetBlendShapeIndex(string blendShapeName) { return m_BlendShapes.FindIndex(s => s.Key == blendShapeName); }
        internal Vector3[] GetDeltas(int shapeIndex) { return m_BlendShapes[shapeIndex].Value; }

        internal Mesh Copy()
        {
            Mesh copy = new Mesh();
            copy.name = name;
            copy.m_Vertices = (Vector3[])m_Vertices.Clone();
            copy.m_BlendShapes.AddRange(m_BlendShapes);
            return copy;
        }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_BlendShapes.Clear();
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        [NonSerialized] private bool m_Instanced;

        /// <summary>The object's own copy of the shared mesh, made on first use.</summary>
        public Mesh mesh
        {
            get
            {
                if (!m_Instanced)
                {
                    sharedMesh = sharedMesh == null ? new Mesh() : sharedMesh.Copy();
                    m_Instanced = true;
                }
                return sharedMesh;
            }
            set
            {
                sharedMesh = value;
                m_Instanced = true;
            }
        }
    }

    public class MaterialPropertyBlock
    {
        private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

        public void SetFloat(string propertyName, float value) { m_Values[propertyName] = value; }
        public float GetFloat(string propertyName) { object v; return m_Values.TryGetValue(propertyName, out v) ? (float)v : 0; }
        public void Clear() { m_Values.Clear(); }
        internal void CopyFrom(MaterialPropertyBlock other)
        {
            m_Values.Clear();
            foreach (KeyValuePair<string, object> entry in other.m_Values)
            {
                m_Values[entry.Key] = entry.Value;
            }
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] private Material[] m_SharedMaterials = new Material[0];
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public bool receiveShadows = true;
        public bool motionVectors = true;
        [NonSerialized] private bool m_Instanced;
        [NonSerialized] private MaterialPropertyBlock m_Block = new MaterialPropertyBlock();

        public Material sharedMaterial
        {
            get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
            set { m_SharedMaterials = new[] { value }; }
        }

        /// <summary>This renderer's own copies of its materials, made on first use.</summary>
        public Material[] materials
        {
            get
            {
                if (!m_Instanced)
                {
                    if (m_SharedMaterials.Length == 0)
                    {
                        m_SharedMaterials = new[] { new Material((Shader)null) };
                    }
                    m_SharedMaterials = m_SharedMaterials.Select(m => m == null ? null : new Material(m)).ToArray();
                    m_Instanced = true;
                }
                return (Material[])m_SharedMaterials.Clone();
            }
            set
            {
                m_SharedMaterials = (Material[])value.Clone();
                m_Instanced = true;
            }
        }

        public Material material
        {
            get { return materials[0]; }
            set { materials = new[] { value }; }
        }

        /// <summary>
        /// A zero-size box at the object's position, unlike Unity, whose bounds enclose the
        /// rendered mesh in world space.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public void GetPropertyBlock(MaterialPropertyBlock properties) { properties.CopyFrom(m_Block); }
        public void SetPropertyBlock(MaterialPropertyBlock properties) { m_Block.CopyFrom(properties); }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        [NonSerialized] private readonly Dictionary<int, float> m_Weights = new Dictionary<int, float>();

        public void SetBlendShapeWeight(int index, float value) { m_Weights[index] = value; }
        public float GetBlendShapeWeight(int index) { float w; return m_Weights.TryGetValue(index, out w) ? w : 0; }

        /// <summary>The shared mesh's vertices plus each blend shape's deltas at its weight (100 = full).</summary>
        public void BakeMesh(Mesh mesh)
        {
            // Bones and the renderer's transform are ignored here, unlike Unity, where baking
            // applies skinning as well as the blend shapes.
            Vector3[] vertices = sharedMesh == null ? new Vector3[0] : sharedMesh.vertices;
            if (sharedMesh != null)
            {
                for (int s = 0; s < sharedMesh.blendShapeCount; s++)
                {
                    Vector3[] deltas = sharedMesh.GetDeltas(s);
                    float weight = GetBlendShapeWeight(s) / 100;
                    for (int i = 0; i < vertices.Length && i < deltas.Length; i++)
                    {
                        vertices[i] += deltas[i] * weight;
                    }
                }
            }
            mesh.vertices = vertices;
        }
    }

    public class Camera : Behaviour
    {
        public Rect rect = new Rect(0, 0, 1, 1);
        private const float FieldOfView = 60;
        [NonSerialized] private float? m_Aspect;

        public static Camera main
        {
            get
            {
                return Runtime.LiveObjects().Where(g => g.activeInHierarchy && g.tag == "MainCamera")
                    .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }

        private float pixelWidth { get { return rect.width * Screen.width; } }
        private float pixelHeight { get { return rect.height * Screen.height; } }

        public float aspect
        {
            get { return m_Aspect ?? (pixelHeight > 0 ? pixelWidth / pixelHeight : 1); }
            set { m_Aspect = value; }
        }

        /// <summary>A pinhole projection to pixels, counted from the bottom left of the screen.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.InverseTransformPoint(position);
            float half = Mathf.Tan(FieldOfView * 0.5f * Mathf.Deg2Rad);
            float depth = Mathf.Max(p.z, 1e-5f);
            float nx = p.x / (depth * half * aspect);
            float ny = p.y / (depth * half);
            return new Vector3(rect.x * Screen.width + (nx + 1) / 2 * pixelWidth, rect.y * Screen.height + (ny + 1) / 2 * pixelHeight, p.z);
        }
    }

    public class Animator : Behaviour
    {
        [NonSerialized] private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();

        /// <summary>
        /// Any parameter name is accepted and stored without an animator controller. In Unity, a
        /// name the controller does not define only logs a warning and is not stored.
        /// </summary>
        public void SetBool(string name, bool value) { m_Bools[name] = value; }
        public bool GetBool(string name) { bool v; return m_Bools.TryGetValue(name, out v) && v; }
    }

    public class ParticleSystem : Component
    {
        public float duration = 5;
        public bool isPlaying { get; private set; } = true;
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}
