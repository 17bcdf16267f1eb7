/*
 * Plain data with public fields and no logic. The Bullets array holds one entry per gun, each
 * naming its gun and bullet by string, and the array stays null until something fills it.
 */
namespace SerializableClasses
{
    /// <summary>
    /// Bob's guns and the triple-rocket coefficients.
    /// </summary>
    public class PlayerData
    {
        public Bullet[] Bullets;
        public float TripleRocketsCoof;
        public float TripleRocketsCoof_1;
        public float TripleRocketsCoof_2;
        public float TripleRocketsCoof_3;
        public float TripleRocketsCoof_4;

        public class Bullet
        {
            public string gunName;
            public string bulletName;
            public int countOfBullets;
            public float magazineCapacity;
            public float delay;
            public float dmg;
            public float offsetAngle;
        }
    }
}
