/*
 * Patterns group every kind of placed node in per-kind lists, and PositionComparer orders those
 * nodes by ascending x. PatternNode.Clone builds a new pattern and refills each list with the
 * results of each element's own Clone. The copy's lists are new objects, while the depth of each
 * element copy is set by that element type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace GameNode
{
    /// <summary>
    /// Sorts by ascending x for List.Sort; equal x compares as 0, and List.Sort is unstable, so
    /// ties may swap.
    /// </summary>
    public class PositionComparer : IComparer<GroundNode>, IComparer<DecorNode>, IComparer<ObjectNode>, IComparer<PatternNode>, IComparer<EnemyNode>, IComparer<TriggerNode>
    {
        public int Compare(GroundNode t1, GroundNode t2)
        {
            return t1.position.x.CompareTo(t2.position.x);
        }

        public int Compare(DecorNode d1, DecorNode d2)
        {
            return d1.position.x.CompareTo(d2.position.x);
        }

        public int Compare(ObjectNode o1, ObjectNode o2)
        {
            return o1.position.x.CompareTo(o2.position.x);
        }

        /// <summary>
        /// Uses the x of the first ground, so each pattern compared needs a non-empty grounds list
        /// or the index throws.
        /// </summary>
        public int Compare(PatternNode p1, PatternNode p2)
        {
            return p1.grounds[0].position.x.CompareTo(p2.grounds[0].position.x);
        }

        public int Compare(EnemyNode e1, EnemyNode e2)
        {
            return e1.position.x.CompareTo(e2.position.x);
        }

        public int Compare(TriggerNode t1, TriggerNode t2)
        {
            return t1.position.x.CompareTo(t2.position.x);
        }
    }

    [System.Serializable]
    public class PatternNode
    {
        public PatternNode()
        {

        }

        public bool isRandom;

        public string name = "";

        public List<string> randomNames = new List<string>();

        public List<GroundNode> grounds = new List<GroundNode>();
        public List<DecorNode> decors = new List<DecorNode>();
        public List<ObjectNode> objects = new List<ObjectNode>();
        public List<CollectibleNode> collectibles = new List<CollectibleNode>();
        public List<EnemyNode> enemies = new List<EnemyNode>();
        public List<TriggerNode> triggers = new List<TriggerNode>();
        public List<OtherPrefabNode> otherPrefabs = new List<OtherPrefabNode>();

        /// <summary>
        /// Grounds, decors, collectibles, triggers and other prefabs are copied memberwise, so
        /// their Sprite, Collider and parameter objects stay shared; objects and enemies get
        /// field-by-field copies.
        /// </summary>
        public PatternNode Clone()
        {
            var node = new PatternNode();
            node.name = name;
            node.isRandom = isRandom;
            foreach (var str in randomNames)
            {
                // String.Clone returns the same instance, which is enough because strings are
                // immutable.
                node.randomNames.Add(str.Clone() as string);
            }
            foreach (var item in grounds)
            {
                node.grounds.Add(item.Clone());
            }
            foreach (var item in decors)
            {
                node.decors.Add(item.Clone());
            }
            foreach (var item in objects)
            {
                node.objects.Add(item.Clone());
            }
            foreach (var item in collectibles)
            {
                node.collectibles.Add(item.Clone());
            }
            foreach (var item in enemies)
            {
                node.enemies.Add(item.Clone());
            }
            foreach (var item in triggers)
            {
                node.triggers.Add(item.Clone());
            }
            foreach (var item in otherPrefabs)
            {
                node.otherPrefabs.Add(item.Clone());
            }
            return node;
        }

    };
}
