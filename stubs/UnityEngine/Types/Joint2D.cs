// Stand-in for Unity's 2D joints (Joint2D, AnchoredJoint2D, Distance/Slider/SpringJoint2D): keep their values; nothing is simulated.
namespace UnityEngine
{
    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }
    }

    public class AnchoredJoint2D : Joint2D
    {
    }

    public class DistanceJoint2D : AnchoredJoint2D
    {
    }

    public class SpringJoint2D : AnchoredJoint2D
    {
        public float distance { get; set; } = 1f;
        public float dampingRatio { get; set; }
        public float frequency { get; set; } = 1f;
    }

    public class SliderJoint2D : AnchoredJoint2D
    {
    }
}
