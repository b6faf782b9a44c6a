// Stand-in for Unity's 2D physics components and results: Collider2D/BoxCollider2D (axis-aligned boxes), Rigidbody2D,
// Collision2D, ContactPoint2D, RaycastHit2D, ForceMode2D. Physics2D (Physics2D.cs) moves the bodies and sends the messages.
namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        protected virtual Vector2 LocalSize => Vector2.zero;

        // An axis-aligned box from the world position, offset and size times lossyScale (rotation is ignored).
        public Bounds bounds
        {
            get
            {
                var s = transform.lossyScale; var p = transform.position;
                var c = new Vector3(p.x + offset.x * s.x, p.y + offset.y * s.y, p.z);
                return new Bounds(c, new Vector3(Mathf.Abs(LocalSize.x * s.x), Mathf.Abs(LocalSize.y * s.y), 0f));
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        protected override Vector2 LocalSize => size;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float gravityScale = 1f;
        public bool isKinematic;

        // Unit mass; the angular response uses a unit moment of inertia: an approximation.
        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
        {
            float k = mode == ForceMode2D.Impulse ? 1f : EngineLoop.FixedDeltaTime;
            velocity += force * k;
            Vector2 r = position - (Vector2)transform.position;
            angularVelocity += (r.x * force.y - r.y * force.x) * k * Mathf.Rad2Deg;
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }
}
