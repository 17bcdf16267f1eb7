/*
 * Serializable enemy placement with a name, a 2D pose, and health and damage multipliers that
 * default to 1.
 */
using UnityEngine;

namespace GameNode
{
    [System.Serializable]
    public class EnemyNode : IXNode
    {
        public Vector2 position;
        public float rotation;

        public string name = "";

        public float healthMultipl = 1.0f;
        public float damageMultipl = 1.0f;

        /// <summary>
        /// Reads widen the Vector2 to z = 0, and writes discard z.
        /// </summary>
        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Every field is a value type or a string, so the copy is independent.
        /// </summary>
        public EnemyNode Clone()
        {
            var node = new EnemyNode() 
            {
                name = this.name,
                position = this.position,
                rotation = this.rotation,
                healthMultipl = this.healthMultipl,
                damageMultipl = this.damageMultipl
            };

            return node;
        }
    }
}
