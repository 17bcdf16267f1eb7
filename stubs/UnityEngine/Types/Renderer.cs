// Stand-in for Unity's renderers (Renderer, SpriteRenderer, MeshRenderer, LineRenderer) and MeshFilter: keep the values set on them; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] mats = { new Material() };
        Bounds? setBounds;

        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        /// <summary>
        /// Always false here; Unity gives true while any camera sees the renderer.
        /// </summary>
        public bool isVisible => false;

        public Material sharedMaterial { get => mats.Length > 0 ? mats[0] : null; set => mats = new[] { value }; }

        // A box at the object's position, sized by what the renderer shows (a test may set it).
        public Bounds bounds
        {
            get => setBounds ?? new Bounds(transform is null ? Vector3.zero : transform.position, Vector3.Scale(LocalSize(), transform is null ? Vector3.one : transform.lossyScale));
            set => setBounds = value;
        }

        internal virtual Vector3 LocalSize() => Vector3.zero;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        internal override Vector3 LocalSize() => sprite == null ? Vector3.zero : sprite.bounds.size;
    }

    public class MeshRenderer : Renderer
    {
        internal override Vector3 LocalSize()
        {
            var f = GetComponent<MeshFilter>();
            return f != null && f.sharedMesh != null ? f.sharedMesh.bounds.size : Vector3.zero;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Gives back the shared mesh itself; Unity's mesh getter first swaps a shared mesh for a
        /// copy of its own.
        /// </summary>
        public Mesh mesh { get => sharedMesh ??= new Mesh(); set => sharedMesh = value; }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        public int positionCount
        {
            get => positions.Length;
            set => System.Array.Resize(ref positions, value);
        }

        public void SetVertexCount(int count) { positionCount = count; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }
}
