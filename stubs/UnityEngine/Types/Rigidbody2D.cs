// Stand-in for Unity's UnityEngine.Rigidbody2D: keeps the values set on it; no physics (an impulse changes velocity by force/mass).
namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool freezeRotation { get; set; }
        public RigidbodyType2D bodyType { get; set; }

        public bool isKinematic
        {
            get => bodyType == RigidbodyType2D.Kinematic;
            set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
        }

        // Legacy (Unity 4) name of freezeRotation.
        public bool fixedAngle { get => freezeRotation; set => freezeRotation = value; }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse && bodyType == RigidbodyType2D.Dynamic && mass > 0f) velocity += force / mass;
        }

        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force) { }
    }
}
