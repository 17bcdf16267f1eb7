/*
 * Decor sprites use the same pool scheme as pickups. Init makes stackLength inactive clones, and
 * GetFreeObject pops one or makes one more. SpawnNode copies a node's sprite, sorting, scale,
 * colour, position and rotation onto it and activates it. RemoveObject returns it to stackNodes.
 * PushToRight also pushes its node onto rStack so it can be spawned again. Restart clears
 * activeNodes and rStack, then loads the new list.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pools tk2d sprites for the level's decor nodes. A pooled sprite is fully reset on every spawn,
/// because it still shows the previous node's sprite.
/// </summary>
public class DecorGenerator : GeneratorBase<GameNode.DecorNode, DecorGenerator.Decor>
{
    /// <summary>
    /// Shared by every spawn, so each collection name is loaded only once.
    /// </summary>
    Dictionary<string, tk2dSpriteCollectionData> spriteCollectionData = new Dictionary<string, tk2dSpriteCollectionData>();

    public override void Init(Transform parent, Object instance, Camera followCamera, float distance, int stackLength)
    {
        this.followCamera = followCamera;
        instanceObject = instance;
        parentTransform = parent;
        this.distance = distance;

        for (int i = 0; i < stackLength; i++)
        {
            GameObject temp = (GameObject)GameObject.Instantiate(instanceObject);
            temp.transform.parent = parent;
            temp.name = temp.name.Replace("(Clone)", string.Empty);
            temp.SetActive(false);
            stackNodes.Push(new Decor(temp, null));
        }
    }

    protected override Decor GetFreeObject()
    {
        // With no free sprite left, one more clone is made and a warning logged; the pool never
        // shrinks.
        if (stackNodes.Count == 0)
        {
            Debug.LogWarning("No free decors in stack!!! Create new one");

            GameObject temp = (GameObject)GameObject.Instantiate(instanceObject);
            temp.transform.parent = parentTransform;
            temp.name = temp.name.Replace("(Clone)", string.Empty);
            temp.SetActive(false);
            stackNodes.Push(new Decor(temp, null));
        }

        return stackNodes.Pop();
    }

    protected override Decor SpawnNode(GameNode.DecorNode xml)
    {
        Decor temp = GetFreeObject();
        temp.node = xml;

        // Collections are loaded once and cached by name.
        if (!spriteCollectionData.ContainsKey(xml.sprite.collection))
        {
            tk2dSpriteCollectionData data = (tk2dSpriteCollectionData)tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(xml.sprite.collection);
            spriteCollectionData.Add(xml.sprite.collection, data);
        }

        temp.sprite.SetSprite(spriteCollectionData[xml.sprite.collection], xml.sprite.id);
        // Sorting layer and order come from the node each time, since a reused renderer still
        // keeps the last node's values.
        temp.sprite.GetComponent<Renderer>().sortingLayerName = xml.sprite.sortingLayer;
        temp.sprite.GetComponent<Renderer>().sortingOrder = xml.sprite.sortingOrder;
        temp.sprite.scale = xml.sprite.scale;
        temp.sprite.color = xml.sprite.color;

        // z is always 0; rotation is about the z axis only.
        temp.gameObject.transform.position = new Vector3(xml.position.x, xml.position.y);
        temp.gameObject.transform.eulerAngles = Vector3.forward * xml.rotation;
        temp.gameObject.SetActive(true);
        return temp;
    }

    public override void Restart(List<GameNode.DecorNode> list)
    {
        rStack.Clear();
        // RemoveObject takes activeNodes[0] out of the list, so this loop runs until it is empty.
        while (activeNodes.Count > 0)
            RemoveObject(activeNodes[0]);

        // Reverse order leaves list[0] on top of rStack: for A, B, C, pops return A, then B, then
        // C.
        for (int i = list.Count - 1; i >= 0; i--)
        {
            rStack.Push(list[i]);
        }
    }

    protected override void RemoveObject(Decor node)
    {
        node.gameObject.SetActive(false);
        stackNodes.Push(node);
        activeNodes.Remove(node);
    }

    /// <summary>
    /// Besides pooling the sprite, puts its node back on top of rStack so that node comes out next.
    /// </summary>
    protected override void PushToRight(Decor node)
    {
        node.gameObject.SetActive(false);
        activeNodes.Remove(node);
        stackNodes.Push(node);
        rStack.Push(node.node);
    }

    /// <summary>
    /// Keeps the tk2dSprite found once on the pooled object; node changes on every spawn.
    /// </summary>
    public class Decor : IANode
    {
        public GameNode.DecorNode node;
        public tk2dSprite sprite;
        public GameObject gameObject { get; set; }

        public Decor(GameObject go, GameNode.DecorNode p_node)
        {
            gameObject = go;
            node = p_node;
            sprite = go.GetComponent<tk2dSprite>();
        }
    }
}
