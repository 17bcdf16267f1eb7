/*
 * Pickups are pooled: Init fills stackNodes with inactive clones, and SpawnNode pops one through
 * GetFreeObject, copies a node's transform, pickup data, optional sprite and collider onto it,
 * then shows it. RemoveObject only returns an object to stackNodes. PushToRight also puts its node
 * back on rStack so it can be spawned again. Restart empties activeNodes and refills rStack from a
 * new list. All three collections are shared with the base class.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pools pickups (coins, candy, boosters) for the level's collectible nodes. The pickup type and
/// amount go to the pooled CollectibleItem, which deactivates itself once picked up; the base
/// Update then returns it to the pool.
/// </summary>
public class CollectibleGenerator : GeneratorBase<GameNode.CollectibleNode, CollectibleGenerator.Collectible>
{
    /// <summary>
    /// Sprite collections by name, each loaded at most once and kept while this generator lives.
    /// </summary>
    Dictionary<string, tk2dSpriteCollectionData> spriteCollectionData = new Dictionary<string, tk2dSpriteCollectionData>();

    public override void Init(Transform parent, Object instance, Camera followCamera, float distance, int stackLength)
    {
        this.followCamera = followCamera;
        instanceObject = instance;
        parentTransform = parent;
        this.distance = distance;

        // Creates stackLength clones in advance, each inactive and with no node until it is
        // spawned.
        for (int i = 0; i < stackLength; i++)
        {
            GameObject temp = (GameObject)GameObject.Instantiate(instanceObject);
            temp.transform.parent = parent;
            temp.name = temp.name.Replace("(Clone)", string.Empty);
            temp.SetActive(false);
            stackNodes.Push(new Collectible(temp, null));
        }
    }

    protected override Collectible GetFreeObject()
    {
        // An empty pool gets one more clone, with a warning, so a spawn never fails; the pool only
        // grows and is never trimmed.
        if (stackNodes.Count == 0)
        {
            Debug.LogWarning("No free collectibles in stack!!! Create new one");

            GameObject temp = (GameObject)GameObject.Instantiate(instanceObject);
            temp.transform.parent = parentTransform;
            temp.name = temp.name.Replace("(Clone)", string.Empty);
            temp.SetActive(false);
            stackNodes.Push(new Collectible(temp, null));
        }

        return stackNodes.Pop();
    }

    protected override Collectible SpawnNode(GameNode.CollectibleNode xml)
    {
        Collectible temp = GetFreeObject();
        temp.node = xml;
        // z is always 0, and the node's rotation is turned about the z axis only.
        temp.gameObject.transform.position = new Vector3(xml.position.x, xml.position.y);
        temp.gameObject.transform.eulerAngles = Vector3.forward * xml.rotation;

        // These are set while the object is still inactive, because GetFreeObject only hands out
        // inactive objects.
        temp.item.objectType = xml.collectibleType;
        temp.item.amount = xml.amount;

        // The sprite is optional: animated pickups keep the prefab's sprite and play their clip.
        if (xml.sprite != null && !string.IsNullOrEmpty(xml.sprite.collection))
        {
            if (!spriteCollectionData.ContainsKey(xml.sprite.collection))
            {
                tk2dSpriteCollectionData data = (tk2dSpriteCollectionData)tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(xml.sprite.collection);
                spriteCollectionData.Add(xml.sprite.collection, data);
            }
            temp.sprite.SetSprite(spriteCollectionData[xml.sprite.collection], xml.sprite.id);
            temp.sprite.scale = xml.sprite.scale;
            temp.sprite.color = xml.sprite.color;
        }

        if (xml.collider != null)
        {
            // The vertices list is read by shape: a circle uses vertices[0] as offset and
            // vertices[1].x as radius, and a box uses vertices[0] as offset and vertices[1] as
            // size. An unknown type name enables no collider.
            switch (xml.collider.colliderType)
            {
                case "PolygonCollider2D":
                    temp.poly.points = xml.collider.vertices.ToArray();
                    temp.poly.enabled = true;
                    temp.poly.isTrigger = xml.collider.isTrigger;
                    break;

                case "CircleCollider2D":
                    temp.circle.offset = xml.collider.vertices[0];
                    temp.circle.radius = xml.collider.vertices[1].x;
                    temp.circle.enabled = true;
                    temp.circle.isTrigger = xml.collider.isTrigger;
                    break;

                case "BoxCollider2D":
                    temp.box.offset = xml.collider.vertices[0];
                    temp.box.size = xml.collider.vertices[1];
                    temp.box.enabled = true;
                    temp.box.isTrigger = xml.collider.isTrigger;
                    break;
            }
        }

        // Activated only after every field is set, so the pickup never shows with the previous
        // node's data.
        temp.gameObject.SetActive(true);

        // The clip can only start on an active object, so it plays after activation and only when
        // the prefab has an animator.
        if (!string.IsNullOrEmpty(xml.clipName) && temp.animator != null)
            temp.animator.Play(xml.clipName);

        return temp;
    }

    public override void Restart(List<GameNode.CollectibleNode> list)
    {
        rStack.Clear();
        // RemoveObject drops activeNodes[0] from the list, so this loop ends once every active
        // pickup is back in the pool.
        while (activeNodes.Count > 0)
            RemoveObject(activeNodes[0]);

        // Pushed in reverse so list[0] lies on top. For A, B, C the pushes are C, B, A, and pops
        // give A first.
        for (int i = list.Count - 1; i >= 0; i--)
        {
            rStack.Push(list[i]);
        }
    }

    protected override void RemoveObject(Collectible node)
    {
        node.gameObject.SetActive(false);
        // Colliders are switched off on return, so a reused object only has the collider its next
        // node enables.
        DisableColliders(node);

        stackNodes.Push(node);
        activeNodes.Remove(node);
    }

    /// <summary>
    /// Like RemoveObject, but the node data also goes back on top of rStack, so this pickup is the
    /// next one popped from there.
    /// </summary>
    protected override void PushToRight(Collectible node)
    {
        node.gameObject.SetActive(false);
        DisableColliders(node);

        activeNodes.Remove(node);
        stackNodes.Push(node);
        rStack.Push(node.node);
    }

    void DisableColliders(Collectible node)
    {
        if (node.circle != null)
            node.circle.enabled = false;
        if (node.box != null)
            node.box.enabled = false;
        if (node.poly != null)
            node.poly.enabled = false;
    }

    /// <summary>
    /// Pairs a pooled object with its components, looked up once here. Its node is replaced on
    /// every spawn.
    /// </summary>
    public class Collectible : IANode
    {
        public GameNode.CollectibleNode node;
        public CollectibleItem item;
        public tk2dSprite sprite;
        public tk2dSpriteAnimator animator;
        public CircleCollider2D circle;
        public BoxCollider2D box;
        public PolygonCollider2D poly;
        public GameObject gameObject { get; set; }

        public Collectible(GameObject go, GameNode.CollectibleNode p_node)
        {
            gameObject = go;
            node = p_node;
            item = go.GetComponent<CollectibleItem>();
            sprite = go.GetComponent<tk2dSprite>();
            animator = go.GetComponent<tk2dSpriteAnimator>();
            circle = go.GetComponent<CircleCollider2D>();
            box = go.GetComponent<BoxCollider2D>();
            poly = go.GetComponent<PolygonCollider2D>();
        }
    }
}
