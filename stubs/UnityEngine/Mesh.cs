// Stand-in for Unity's Mesh, CombineInstance and MeshFilter (geometry in memory; nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Vector2[] _uv = new Vector2[0];
        private List<int[]> _subMeshes = new List<int[]>();

        public Vector3[] vertices
        {
            get => (Vector3[])_vertices.Clone();
            set => _vertices = (Vector3[])value.Clone();
        }

        public Vector2[] uv
        {
            get => (Vector2[])_uv.Clone();
            set
            {
                if (value.Length != 0 && value.Length != _vertices.Length)
                {
                    Debug.LogError("Mesh.uv is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                    return;
                }
                _uv = (Vector2[])value.Clone();
            }
        }

        public int vertexCount => _vertices.Length;

        public int subMeshCount
        {
            get => _subMeshes.Count;
            set
            {
                while (_subMeshes.Count < value)
                {
                    _subMeshes.Add(new int[0]);
                }
                _subMeshes.RemoveRange(value, _subMeshes.Count - value);
            }
        }

        /// <summary>
        /// Only the submesh index is checked here. Unity also logs an error and keeps the old
        /// triangles when the count is not a multiple of three or an index points past the vertex
        /// array; this stub accepts both.
        /// </summary>
        public void SetTriangles(int[] triangles, int submesh)
        {
            if (submesh < 0 || submesh >= _subMeshes.Count)
            {
                Debug.LogError("Failed setting triangles. Submesh index is out of bounds.");
                return;
            }
            _subMeshes[submesh] = (int[])triangles.Clone();
        }

        // Replaces this mesh by the instances' meshes joined: all their vertices (through their matrices), uv,
        // and the chosen submesh's triangles, one submesh per instance unless merged into one.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            // Only positions, uv and triangles are joined here. Unity also combines normals,
            // colours and tangents and recomputes bounds.
            var verts = new List<Vector3>();
            var uvs = new List<Vector2>();
            var subs = new List<int[]>();
            var merged = new List<int>();
            bool anyUv = false;
            for (int n = 0; n < combine.Length; n++)
            {
                var c = combine[n];
                var m = c.mesh;
                if (m == null || c.subMeshIndex < 0 || c.subMeshIndex >= m.subMeshCount)
                {
                    Debug.LogError("Combine mesh instance " + n + " is null or has no submesh " + c.subMeshIndex);
                    continue;
                }
                int start = verts.Count;
                for (int i = 0; i < m._vertices.Length; i++)
                {
                    verts.Add(useMatrices ? c.transform.MultiplyPoint3x4(m._vertices[i]) : m._vertices[i]);
                    uvs.Add(i < m._uv.Length ? m._uv[i] : default);
                }
                anyUv |= m._uv.Length > 0;
                int[] tris = Array.ConvertAll(m._subMeshes[c.subMeshIndex], t => t + start);
                if (mergeSubMeshes)
                {
                    merged.AddRange(tris);
                }
                else
                {
                    subs.Add(tris);
                }
            }
            _vertices = verts.ToArray();
            _uv = anyUv ? uvs.ToArray() : new Vector2[0];
            _subMeshes = mergeSubMeshes ? new List<int[]> { merged.ToArray() } : subs;
        }

        protected internal override Object CloneObject()
        {
            var copy = new Mesh { name = name };
            copy._vertices = (Vector3[])_vertices.Clone();
            copy._uv = (Vector2[])_uv.Clone();
            copy._subMeshes = _subMeshes.ConvertAll(t => (int[])t.Clone());
            return copy;
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField]
        private Mesh _mesh;

        public Mesh sharedMesh
        {
            get => _mesh;
            set => _mesh = value;
        }
    }
}
