/*
 * Plain containers for Bob's starting values. PlayerStartData gathers one Engine, Jump, Bullets
 * and Health object, and Bullets holds a single Bullet, all null until filled.
 */
namespace SerializableClasses
{
    public class PlayerValues
    {
        /// <summary>
        /// Bob's values before upgrades; healthValues holds the health per armor level.
        /// </summary>
        public class PlayerStartData
        {
            public Engine _engine;
            public Jump _jump;
            public Bullets _bullets;
            public Health _health;
            public float[] healthValues;
        }

        /// <summary>
        /// These share names with the types in CarsValues but are separate types, each nested in
        /// its own class.
        /// </summary>
        public class Engine
        {
            public float MaxSpeed;
        }

        public class Jump
        {
            public float Power;
        }

        public class Bullets
        {
            public float Distance;
            public float MaxValue;
            public float Value;
            public float StartPower;
            public float PauseTime;
            public float RestoreTime;
            /// <summary>
            /// Bullet holds only the magazine capacity, while the other bullet values sit on
            /// Bullets itself.
            /// </summary>
            public Bullet _Bullet;
        }

        public class Bullet
        {
            public float magazineCapacity;
        }

        public class Health
        {
            public float BaseValue;
        }
    }
}
