// Stand-in for Unity's UnityEngine.Mesh: keeps its vertex data and computes bounds; nothing is drawn.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        /// <summary>
        /// This gives the stored array itself, unlike Unity, which returns a copy.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        int[] tris = new int[0];

        // As in Unity, assigning triangles recalculates the bounds.
        public int[] triangles { get => tris; set { tris = value; RecalculateBounds(); } }
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Color[] colors { get; set; } = new Color[0];
        public Bounds bounds { get; set; }

        public void Clear()
        {
            vertices = new Vector3[0]; tris = new int[0]; uv = new Vector2[0]; normals = new Vector3[0]; colors = new Color[0];
            bounds = default;
        }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (var v in vertices) b.Encapsulate(v);
            bounds = b;
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[vertices.Length];
            for (var i = 0; i + 2 < triangles.Length; i += 3)
            {
                int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
                var f = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
                n[a] += f; n[b] += f; n[c] += f;
            }
            for (var i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }
    }
}
