// Stand-in for Unity's physics types: colliders, rigidbody, collisions and raycasts (no solver; the host places hits).
namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField]
        private bool _isTrigger;
        [SerializeField]
        private bool _enabled = true;

        public bool isTrigger
        {
            get => _isTrigger;
            set => _isTrigger = value;
        }

        public bool enabled
        {
            get => _enabled;
            set => _enabled = value;
        }
    }

    public sealed class MeshCollider : Collider
    {
    }

    public sealed class Rigidbody : Component
    {
        private bool _isKinematic;
        private RigidbodyConstraints _constraints;
        private Vector3 _velocity;

        public bool isKinematic
        {
            get => _isKinematic;
            set => _isKinematic = value;
        }

        public RigidbodyConstraints constraints
        {
            get => _constraints;
            set => _constraints = value;
        }

        public Vector3 velocity
        {
            get => _velocity;
            set => _velocity = value;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; set; }
    }

    public class Collision
    {
        // Made by the host, which plays the physics part, and sent with OnCollisionEnter.
        public Collision(GameObject other, Vector3 relativeVelocity, int contactCount = 1)
        {
            gameObject = other;
            this.relativeVelocity = relativeVelocity;
            collider = other != null ? other.GetComponent<Collider>() : null;
            contacts = new ContactPoint[contactCount];
            for (int i = 0; i < contactCount; i++)
            {
                contacts[i].point = other != null ? other.transform.position : Vector3.zero;
            }
        }

        public GameObject gameObject { get; }
        public Collider collider { get; }
        public ContactPoint[] contacts { get; }
        public Vector3 relativeVelocity { get; }
    }

    public struct RaycastHit
    {
        private Vector2 _textureCoord;

        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
        public float distance { get; set; }

        // Only a mesh collider reports a texture coordinate.
        public Vector2 textureCoord
        {
            get => collider is MeshCollider ? _textureCoord : Vector2.zero;
            set => _textureCoord = value;
        }
    }

    public static class Physics
    {
        // Stand-in only: the hit every raycast reports while its collider is live; null means nothing is hit.
        public static RaycastHit? PlacedHit;

        /// <summary>
        /// Unity's short overload masks with Physics.DefaultRaycastLayers, which leaves out the
        /// Ignore Raycast layer. This stub passes ~0, so every layer can be hit.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity, ~0);

        /// <summary>
        /// The ray itself is never read: the placed hit comes back unchanged, distance included.
        /// Unity instead casts the ray against the scene's colliders.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            if (PlacedHit == null)
            {
                return false;
            }
            RaycastHit hit = PlacedHit.Value;
            Collider c = hit.collider;
            if (c == null || !c.enabled || !c.gameObject.activeInHierarchy || hit.distance > maxDistance
                || ((1 << c.gameObject.layer) & layerMask) == 0)
            {
                return false;
            }
            hitInfo = hit;
            return true;
        }
    }
}
