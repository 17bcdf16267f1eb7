/*
 * Streams pooled scene objects from x-ordered data nodes as a camera moves. AddObjects queues
 * nodes, and LateUpdate moves the queue onto rStack only once rStack is empty. Update spawns nodes
 * from the top of rStack while they lie left of the right activation point. It also recycles
 * active objects that have become inactive or have passed the left activation point. Subclasses
 * supply the pooling, spawning and removal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public abstract class GeneratorBase<xmlNode, goNode> : MonoBehaviour
    where xmlNode : IXNode
    where goNode : IANode
{
    protected List<xmlNode> needToAddNodes = new List<xmlNode>();
    protected Stack<xmlNode> rStack = new Stack<xmlNode>();
    protected Stack<goNode> stackNodes = new Stack<goNode>();

    public List<goNode> activeNodes = new List<goNode>();
    protected Object instanceObject;

    protected Camera followCamera;
    protected Transform parentTransform;
    protected float distance;

    public abstract void Init(Transform parent, UnityEngine.Object instance, Camera followCamera, float distance, int stackLength);

    protected abstract goNode GetFreeObject();
    protected abstract goNode SpawnNode(xmlNode xml);
    public abstract void Restart(List<xmlNode> list);

    protected abstract void RemoveObject(goNode node);
    protected abstract void PushToRight(goNode node);

    public virtual void Update()
    {
        for (int i = 0; i < activeNodes.Count; i++)
        {
            var node = activeNodes[i];

            if (node == null || node.gameObject == null)
                throw new System.Exception("Pattern Object Node is null \t" + instanceObject.name);

            if (!node.gameObject.activeSelf)
            {
                RemoveObject(node);
                // Steps back so the node shifted into slot i by the removal is not skipped.
                i--;
                continue;
            }

            var pos = node.gameObject.transform.position;

            if (pos.x < leftActivationPoint)
            {
                RemoveObject(node);
                i--;
            }
        }


        if (rStack.Count > 0)
        {
            // Only the top is tested, so spawning stops at the first node beyond the edge; nodes
            // below it are taken to lie further right.
            while (rStack.Peek().Position.x < rightActivationPoint)
            {
                var xmlNode = rStack.Peek();
                var obj = rStack.Pop();
                activeNodes.Add(SpawnNode(obj));
                var last = activeNodes.Last();

                if (last == null)
                    throw new System.Exception("Null Node ->> " + (xmlNode as GameNode.OtherPrefabNode).name);

                if (rStack.Count == 0)
                    break;
            }
        }


    }

    public virtual void LateUpdate()
    {
        if (rStack.Count == 0)
        {
            lock (needToAddNodes)
            {
                // Pushing from the last index leaves needToAddNodes[0] on top, so it spawns first.
                for (int i = needToAddNodes.Count - 1; i >= 0; i--)
                    rStack.Push(needToAddNodes[i]);

                needToAddNodes.Clear();
            }
        }
    }

    /// <summary>
    /// Half the camera's visible width plus distance: with camera x 10, aspect 1.5, size 5 and
    /// distance 2, the left point is 0.5 and the right point is 19.5.
    /// </summary>
    virtual protected float leftActivationPoint
    {
        get
        {
            return followCamera.transform.position.x - (followCamera.aspect * followCamera.orthographicSize + distance);
        }
    }

    virtual protected float rightActivationPoint
    {
        get
        {
            return followCamera.transform.position.x + (followCamera.aspect * followCamera.orthographicSize + distance);
        }
    }

    public void AddObjects(List<xmlNode> list)
    {
        needToAddNodes.AddRange(list);
    }
}
