using UnityEngine;

namespace SerializableClasses
{
    /// <summary>
    /// One car's values per upgrade level; entry 0 is level 1.
    /// </summary>
    public class CarData
    {
        public float[] Health;
        public float[] Torque;
        public Vector2[] WheelsPower;
        public float[] WheelsAngle;
        public float[] Ram;
        public float[] Launcher;
        public float[] Reloader;
    }
}
