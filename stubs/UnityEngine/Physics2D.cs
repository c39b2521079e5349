// Stand-in for Unity: 2D physics without an engine. Colliders only hold their settings (the host
// delivers trigger contacts with SendMessage); a Rigidbody2D keeps its velocity and constraints.
namespace UnityEngine
{
    public class Collider2D : Behaviour { }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }

        public RigidbodyConstraints2D constraints { get; set; }

        // A unit mass taking the whole force at once.
        public void AddForce(Vector2 force) => velocity += force;
    }

    public enum RigidbodyConstraints2D
    {
        FreezeRotation = 4,
        FreezeAll = 7,
    }
}
