// Stand-ins for Unity's Mesh and MeshFilter: a mesh keeps its vertices, triangles and UVs (the
// arrays are copied in and out, as Unity does) and its bounds enclose its vertices; a MeshFilter
// hands out its own copy of its shared mesh, made on first use. Nothing is drawn.
using System;
using System.Linq;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        [SerializeField] Vector3[] m_Vertices = new Vector3[0];
        [SerializeField] int[] m_Triangles = new int[0];
        [SerializeField] Vector2[] m_UV = new Vector2[0];

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public int[] triangles
        {
            get { return (int[])m_Triangles.Clone(); }
            set { m_Triangles = value == null ? new int[0] : (int[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])m_UV.Clone(); }
            set { m_UV = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        public Bounds bounds
        {
            get
            {
                if (m_Vertices.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
                var min = new Vector3(m_Vertices.Min(v => v.x), m_Vertices.Min(v => v.y), m_Vertices.Min(v => v.z));
                var max = new Vector3(m_Vertices.Max(v => v.x), m_Vertices.Max(v => v.y), m_Vertices.Max(v => v.z));
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        internal Mesh Copy()
        {
            return new Mesh { name = name, m_Vertices = m_Vertices, m_Triangles = m_Triangles, m_UV = m_UV };
        }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        [NonSerialized] bool instanced;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set
            {
                m_Mesh = value;
                instanced = false;
            }
        }

        public Mesh mesh
        {
            get
            {
                if (!instanced)
                {
                    m_Mesh = m_Mesh == null ? new Mesh() : m_Mesh.Copy();
                    instanced = true;
                }
                return m_Mesh;
            }
            set
            {
                m_Mesh = value;
                instanced = true;
            }
        }
    }
}
