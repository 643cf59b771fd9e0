// Stand-in for the Unity engine's renderers and meshes (Renderer, MeshRenderer, SkinnedMeshRenderer, MeshFilter, Mesh):
// keep materials, mesh data and bounds, draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SkinQuality { Auto = 0, Bone1 = 1, Bone2 = 2, Bone4 = 4 }

    public class Renderer : Component
    {
        private Material[] _shared = new Material[0];
        private bool _instanced;

        public bool enabled { get; set; } = true;
        public bool useLightProbes { get; set; }
        public Transform lightProbeAnchor { get; set; }

        // Materials are art: a renderer that has none is given a blank one when asked.
        public Material[] sharedMaterials
        {
            get { if (_shared.Length == 0) _shared = new[] { new Material() }; return (Material[])_shared.Clone(); }
            set { _shared = value != null ? (Material[])value.Clone() : new Material[0]; _instanced = false; }
        }
        public Material sharedMaterial
        {
            get => sharedMaterials[0];
            set { Material[] m = sharedMaterials; m[0] = value; sharedMaterials = m; }
        }

        // As in the engine, the first use gives this renderer its own copies of the shared materials.
        public Material[] materials
        {
            get
            {
                Material[] m = sharedMaterials;
                if (!_instanced)
                {
                    for (int i = 0; i < m.Length; i++) if (m[i] != null) m[i] = new Material(m[i]) { name = m[i].name + " (Instance)" };
                    _shared = m; _instanced = true;
                }
                return (Material[])_shared.Clone();
            }
            set { sharedMaterials = value; _instanced = true; }
        }
        public Material material
        {
            get => materials[0];
            set { Material[] m = materials; m[0] = value; materials = m; }
        }

        // World box of the mesh on this object, or a point at the transform.
        public Bounds bounds
        {
            get
            {
                Mesh mesh = LocalMesh;
                if (mesh == null) return new Bounds(transform.position, Vector3.zero);
                Bounds lb = mesh.bounds, wb = new Bounds(transform.TransformPoint(lb.min), Vector3.zero);
                Vector3 mn = lb.min, mx = lb.max;
                for (int i = 1; i < 8; i++)
                    wb.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? mx.x : mn.x, (i & 2) != 0 ? mx.y : mn.y, (i & 4) != 0 ? mx.z : mn.z)));
                return wb;
            }
        }

        internal virtual Mesh LocalMesh { get { MeshFilter f = GetComponent<MeshFilter>(); return f != null ? f.sharedMesh : null; } }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Bounds localBounds { get; set; }
        public SkinQuality quality { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];

        // Nothing is skinned: the baked mesh is a copy of the shared mesh.
        public void BakeMesh(Mesh mesh)
        {
            mesh.Clear();
            if (sharedMesh == null) return;
            mesh.vertices = sharedMesh.vertices; mesh.normals = sharedMesh.normals; mesh.tangents = sharedMesh.tangents;
            mesh.uv = sharedMesh.uv; mesh.uv1 = sharedMesh.uv1; mesh.uv2 = sharedMesh.uv2; mesh.colors = sharedMesh.colors;
            mesh.triangles = sharedMesh.triangles;
        }
        internal override Mesh LocalMesh => sharedMesh;
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        // The engine makes an empty mesh for a filter that has none.
        public Mesh mesh { get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; } set => sharedMesh = value; }
    }

    public sealed class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];

        public Vector3[] vertices { get => (Vector3[])_vertices.Clone(); set { _vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); RecalculateBounds(); } }
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector4[] tangents { get; set; } = new Vector4[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv1 { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public int[] triangles { get; set; } = new int[0];
        public Bounds bounds { get; set; }

        public void Clear()
        {
            _vertices = new Vector3[0]; normals = new Vector3[0]; tangents = new Vector4[0];
            uv = new Vector2[0]; uv1 = new Vector2[0]; uv2 = new Vector2[0]; colors = new Color[0]; triangles = new int[0];
            bounds = default(Bounds);
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { bounds = default(Bounds); return; }
            Bounds b = new Bounds(_vertices[0], Vector3.zero);
            foreach (Vector3 v in _vertices) b.Encapsulate(v);
            bounds = b;
        }

        // Each vertex gets the normalized sum of the (area-weighted) normals of the triangles that use it.
        public void RecalculateNormals()
        {
            var n = new Vector3[_vertices.Length];
            int[] t = triangles;
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                Vector3 a = _vertices[t[i]], b = _vertices[t[i + 1]], c = _vertices[t[i + 2]];
                Vector3 f = Vector3.Cross(b - a, c - a);
                n[t[i]] += f; n[t[i + 1]] += f; n[t[i + 2]] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }

        // Vertex order is not reworked (nothing is drawn); the bounds are refreshed.
        public void Optimize() { RecalculateBounds(); }
    }
}
