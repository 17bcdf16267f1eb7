/*
 * Serializable named prefab at a 2D position; Clone is a memberwise copy, and Position reads and
 * writes it as a Vector3.
 */
using UnityEngine;

namespace GameNode
{
    [System.Serializable]
    public class OtherPrefabNode : IXNode
    {
        public string name;

        public Vector2 position;

        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        public OtherPrefabNode Clone()
        {
            return MemberwiseClone() as OtherPrefabNode;
        }
    }
}
