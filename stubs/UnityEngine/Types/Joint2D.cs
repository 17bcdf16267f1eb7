// Stand-in for Unity's 2D joints (Joint2D, AnchoredJoint2D, Distance/Slider/Hinge/Wheel/SpringJoint2D, JointMotor2D, JointSuspension2D): keep their values; nothing is simulated.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct JointMotor2D
    {
        public float motorSpeed { get; set; }
        public float maxMotorTorque { get; set; }
    }

    [Serializable]
    public struct JointSuspension2D
    {
        public float dampingRatio { get; set; }
        public float frequency { get; set; }
        public float angle { get; set; }
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }
        public bool enableCollision { get; set; }
        public float breakForce { get; set; } = Mathf.Infinity;
        public float breakTorque { get; set; } = Mathf.Infinity;
    }

    public class AnchoredJoint2D : Joint2D
    {
        public Vector2 anchor { get; set; }
        public Vector2 connectedAnchor { get; set; }
        public bool autoConfigureConnectedAnchor { get; set; } = true;
    }

    public class DistanceJoint2D : AnchoredJoint2D
    {
        public float distance { get; set; } = 1f;
        public bool autoConfigureDistance { get; set; } = true;
        public bool maxDistanceOnly { get; set; }
    }

    public class SpringJoint2D : AnchoredJoint2D
    {
        public float distance { get; set; } = 1f;
        public bool autoConfigureDistance { get; set; } = true;
        public float dampingRatio { get; set; }
        public float frequency { get; set; } = 1f;
    }

    public class SliderJoint2D : AnchoredJoint2D
    {
        public float angle { get; set; }
        public bool useMotor { get; set; }
        public bool useLimits { get; set; }
        public JointMotor2D motor { get; set; }
    }

    public class HingeJoint2D : AnchoredJoint2D
    {
        public bool useMotor { get; set; }
        public bool useLimits { get; set; }
        public JointMotor2D motor { get; set; }
    }

    public class WheelJoint2D : AnchoredJoint2D
    {
        public bool useMotor { get; set; }
        public JointMotor2D motor { get; set; }
        public JointSuspension2D suspension { get; set; } = new JointSuspension2D { dampingRatio = 0.7f, frequency = 2f, angle = 90f };
    }
}
