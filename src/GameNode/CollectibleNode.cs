/*
 * Serializable record of a collectible placed in a pattern: its type, amount, sprite, collider, 2D
 * pose, prefab and clip names.
 */
using UnityEngine;

namespace GameNode
{
    [System.Serializable]
    public class CollectibleNode : IXNode
    {
        public CollectibleItem.Type collectibleType;

        public int amount;

        public Sprite sprite;

        public Collider collider;

        public Vector2 position;
        public float rotation;

        public string prefabName;

        public string clipName;

        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Shallow copy, so the clone shares the sprite and collider objects.
        /// </summary>
        public CollectibleNode Clone()
        {
            return MemberwiseClone() as CollectibleNode;
        }
    }
}
