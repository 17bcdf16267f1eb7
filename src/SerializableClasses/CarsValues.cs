/*
 * Plain data holders for a car's starting values. StartData bundles one object each of Engine,
 * Suspension, Turbo, Jump, Rockets, Health and Boosters, and Rockets in turn holds a single
 * Rocket. The types have only public fields and no logic, so whatever fills them sets every value.
 * Any number not filled stays zero, and any nested object stays null. UnityEngine is imported only
 * for the Vector2 powers of Turbo and Jump.
 */
using UnityEngine;

namespace SerializableClasses
{
    public class CarsValues
    {
        /// <summary>
        /// A car's values before any upgrade.
        /// </summary>
        public class StartData
        {
            public Engine _engine;
            public Suspension _suspansion;
            public Turbo _turbo;
            public Jump _jump;
            public Rockets _rockets;
            public Health _health;
            public Boosters _boosters;
        }

        public class Engine
        {
            public float MaxSpeed;
            public float Torque;
        }

        public class Suspension
        {
            public float BodyMass;
            public float WheelMass;
            public float SpringMass;
            public float Distance;
            public float Frequency;
            public float Damping;
            public float WheelsFriction;
            public float RotationAcceleration;
        }

        public class Turbo
        {
            /// <summary>
            /// Power is a two-component vector, while the angle is kept as its own float.
            /// </summary>
            public Vector2 Power;
            public float Angle;
            public float MaxValue;
            public float Value;
            public float UsageValue;
            public float RestoreTime;
        }

        public class Jump
        {
            public Vector2 Power;
            public float Angle;
        }

        public class Rockets
        {
            public float Distance;
            public float MaxValue;
            public float Value;
            public float StartPower;
            public float PauseTime;
            /// <summary>
            /// Only one Rocket per Rockets object, so a car's rocket values are a single set.
            /// </summary>
            public Rocket _Rocket;
        }

        public class Rocket
        {
            public string Name;
            public float FlyTime;
            public float AngularSpeed;
            public float Speed;
            public float dmg;
            public float force;
            public float radius;
        }

        public class Health
        {
            public float BaseValue;
            public float RamCoefficient;
        }

        public class Boosters
        {
            public float RestoreHealthValue;
            public float BerserkerTimeValue;
            public float TurboTimeValue;
            public float RepairTimeValue;
        }
    }
}
