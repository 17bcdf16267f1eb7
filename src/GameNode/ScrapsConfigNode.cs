/*
 * Serializable list of dynamic scrap entries, each a name with a collider and a sprite.
 */
using UnityEngine;
using System.Collections.Generic;
using GameNode;

namespace GameNode
{
    [System.Serializable]
    public class ScrapDynamic
    {
        public string name;
        public Collider collider;
        public Sprite sprite;

        public ScrapDynamic Clone()
        {
            return MemberwiseClone() as ScrapDynamic;
        }
    }

    [System.Serializable]
    public class ScrapsDynamicSettings
    {
        public List<ScrapDynamic> list = new List<ScrapDynamic>();

        /// <summary>
        /// Builds a new list of memberwise entry clones: the entries are distinct objects, but each
        /// still shares its Collider and Sprite with the original.
        /// </summary>
        public ScrapsDynamicSettings Clone()
        {
            var newNode = new ScrapsDynamicSettings();
            foreach (var item in list)
            {
                newNode.list.Add(item.Clone());
            }
            return newNode;
        }
    }
}
