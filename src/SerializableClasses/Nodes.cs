/*
 * Serializable data forms of scene content. The SerializableClasses types are plain curve, item
 * and pattern records. In GameNode, GroundNode snapshots a hill's curve, and Sprite snapshots a
 * tk2dSprite's collection, id and render settings. Collider stores a 2D collider's shape as a type
 * name plus vertices. DecorNode and ObjectNode build on Sprite and Collider for placed decor and
 * physical objects.
 */
using UnityEngine;
using System.Collections.Generic;
using GameNode;

namespace SerializableClasses
{
    public class curve
    {
        public Vector2 P1;
        public Vector2 P2;
        public Vector2 P3;
    }

    public class item
    {
        public float x;
        public float y;
        public float rotation;
        public string name;
    }

    public class Pattern
    {
        public string name;
        public List<curve> ground = new List<curve>();
        public List<item> items = new List<item>();
    }
}

namespace GameNode
{
    [System.Serializable]
    public class GroundNode : IXNode
    {
        public Vector2 P1;
        public Vector2 P2;
        public Vector2 P3;

        public int elementNumber;
        public float segmentHeight;

        public Vector2 position;

        public GroundNode()
        {

        }

        /// <summary>
        /// Snapshots the hill's three points, element count, segment height and world position,
        /// dropping the position's z.
        /// </summary>
        public GroundNode(EasyHill2DNode node)
        {
            P1 = node.p1;
            P2 = node.p2;
            P3 = node.p3;

            elementNumber = node.elementNumber;
            segmentHeight = node.segmentHeight;

            position = node.transform.position;
        }

        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Every field is a value type, so this copy is independent.
        /// </summary>
        public GroundNode Clone()
        {
            return MemberwiseClone() as GroundNode;
        }
    }

    /// <summary>
    /// Code in GameNode that names Sprite or Collider resolves to these classes, not the
    /// UnityEngine types, because the enclosing namespace takes precedence over using directives.
    /// </summary>
    [System.Serializable]
    public class Sprite
    {
        public Sprite()
        {

        }

        public Sprite(tk2dSprite sp)
        {
            id = sp.spriteId;
            collection = sp.Collection.assetName;

            // An empty asset name only logs an error; the remaining fields are still filled in.
            if (collection == string.Empty)
            {
                Debug.LogError(sp.Collection.spriteCollectionName + " collection is not loadable. Sprites would not be shown in game.");
            }

            sortingLayer = sp.GetComponent<Renderer>().sortingLayerName;
            sortingOrder = sp.GetComponent<Renderer>().sortingOrder;
            scale = sp.scale;
            color = sp.color;
        }

        public string collection;
        public int id;

        public string sortingLayer;
        public int sortingOrder;

        public Vector2 scale = Vector2.one;
        public Color color;

        public Sprite Clone()
        {
            // Memberwise copy; every field is a value type or a string.
            return MemberwiseClone() as Sprite;
        }
    }

    [System.Serializable]
    public class Collider
    {
        public Collider()
        {

        }

        /// <summary>
        /// The shape goes into vertices according to the concrete type name: a box gives offset
        /// then size, a circle gives offset then (radius, 0), and polygon and edge colliders give
        /// their points. A circle at offset (0, 1) with radius 0.5 yields [(0, 1), (0.5, 0)]; any
        /// other type name leaves vertices empty.
        /// </summary>
        public Collider(UnityEngine.Collider2D collider)
        {
            vertices = new List<Vector2>();
            colliderType = collider.GetType().Name;

            switch (colliderType)
            {
                case "BoxCollider2D":
                vertices.Add((collider as BoxCollider2D).offset);
                vertices.Add((collider as BoxCollider2D).size);
                break;
                case "CircleCollider2D":
                vertices.Add((collider as CircleCollider2D).offset);
                vertices.Add(new Vector2((collider as CircleCollider2D).radius, 0));
                break;
                case "PolygonCollider2D":
                vertices.AddRange((collider as PolygonCollider2D).points);
                break;
                case "EdgeCollider2D":
                vertices.AddRange((collider as EdgeCollider2D).points);
                break;
            }

            isTrigger = collider.isTrigger;
        }

        public string colliderType;
        public List<Vector2> vertices;
        public bool isTrigger;

        /// <summary>
        /// Shallow copy, so the clone shares the vertices list.
        /// </summary>
        public Collider Clone()
        {
            return MemberwiseClone() as Collider;
        }
    }

    [System.Serializable]
    public class DecorNode : IXNode
    {
        public DecorNode()
        {

        }

        public Vector2 position;
        public float rotation;

        public Sprite sprite;
        public string prefabName;

        public Color color;

        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        public DecorNode Clone()
        {
            // Memberwise copy, so the Sprite object is shared.
            return MemberwiseClone() as DecorNode;
        }
    }

    [System.Serializable]
    public class ObjectNode : IXNode
    {
        public ObjectNode()
        {

        }

        public Vector2 position;
        public float rotation;

        /// <summary>
        /// Defaults to Unity's built-in tag and layer names.
        /// </summary>
        public string tag = "Untagged";
        public string layer = "Default";

        public Collider collider;

        public float rigidBodyMass;
        public bool isKinematic;
        public bool immortal;

        /// <summary>
        /// Has no initializer, so it is null until assigned; Clone iterates it and also calls
        /// collider.Clone, so both must be set first.
        /// </summary>
        public List<DecorNode> decors;

        public string prefabName;

        public float damage = 0;
        public float health;

        public List<string> scraps = new List<string>();

        public Audio.Action destroySound;

        public float explosionForce;
        public float explosionRadius;

        public Pool.Particles particle;

        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// The collider and each decor are cloned, and scraps goes into a new list; destroySound
        /// and particle are assigned directly.
        /// </summary>
        public ObjectNode Clone()
        {
            var newNode = new ObjectNode();
            newNode.position = position;
            newNode.rotation = rotation;

            newNode.collider = collider.Clone();
            newNode.rigidBodyMass = rigidBodyMass;

            newNode.decors = new List<DecorNode>();
            newNode.prefabName = prefabName;

            foreach (var item in decors)
            {
                newNode.decors.Add(item.Clone());
            }

            newNode.scraps = new List<string>();
            foreach (var item in scraps)
            {
                newNode.scraps.Add(item);
            }

            newNode.isKinematic = isKinematic;
            newNode.immortal = immortal;
            newNode.damage = damage;
            newNode.health = health;
            newNode.tag = tag;
            newNode.destroySound = destroySound;
            newNode.layer = layer;
            newNode.particle = particle;
            newNode.explosionForce = explosionForce;
            newNode.explosionRadius = explosionRadius;

            return newNode;
        }
    }
}
