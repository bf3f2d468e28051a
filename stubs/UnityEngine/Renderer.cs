// Stand-in for UnityEngine.Renderer and MeshRenderer: draws nothing; keeps enabled, material and a box for bounds.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material _sharedMaterial = new Material();

        public bool enabled { get; set; } = true;

        public bool isVisible => enabled && gameObject != null && gameObject.activeInHierarchy;

        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get { return _sharedMaterial; }
            set { _sharedMaterial = value; }
        }

        public Material material
        {
            get { return _sharedMaterial; }
            set { _sharedMaterial = value; }
        }

        /// <summary>The box in the object's own space (size zero until someone sets it).</summary>
        public Bounds localBounds { get; set; }

        /// <summary>The local box moved and scaled to the object's place in the world.</summary>
        public Bounds bounds
        {
            get
            {
                Bounds local = localBounds;
                Transform t = transform;
                if (t == null)
                {
                    return local;
                }
                Vector3 scale = t.lossyScale;
                Vector3 size = Vector3.Scale(local.size, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
                return new Bounds(t.TransformPoint(local.center), size);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }
}
