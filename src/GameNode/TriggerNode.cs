/*
 * Serializable trigger placement: prefab, position, collider, tag, and a method name with string
 * parameters.
 */
using UnityEngine;

namespace GameNode
{
    [System.Serializable]
    public class TriggerNode : IXNode
    {
        public string prefabName;
        public Vector2 position;

        public Collider collider;

        public string method;
        public string[] parameters;
        public string tag = "Untagged";

        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Memberwise copy, so the collider and the parameters array stay shared.
        /// </summary>
        public TriggerNode Clone()
        {
            return MemberwiseClone() as TriggerNode;
        }
    }
}
