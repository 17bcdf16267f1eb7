/*
 * Pools trigger objects and configures them from trigger node data. Each one carries a GameTrigger
 * script that receives a method name and parameters, and one of four 2D colliders shaped from the
 * node. Init pre-creates stackLength inactive clones on the Default layer. SpawnNode pops one,
 * growing the pool if it is empty, and sets its position, script, tag and collider before
 * activating it. RemoveObject and PushToRight deactivate it, disable every collider and push it
 * back to the pool, and PushToRight also returns its node to rStack.
 */
using UnityEngine;
using System.Collections.Generic;

public class TriggerGenerator : GeneratorBase<GameNode.TriggerNode, TriggerGenerator.TriggerObject>
{
    /// <summary>
    /// Must run before spawning, since GetFreeObject clones instanceObject and parents the clone to
    /// parentTransform.
    /// </summary>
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
            // The layer is looked up by name, so every pooled trigger starts on the built-in
            // Default layer whatever layer the prefab uses.
            temp.layer = LayerMask.NameToLayer("Default");
            stackNodes.Push(new TriggerObject(temp, null));
        }
    }

    /// <summary>
    /// On an empty pool a new clone is pushed and popped immediately, so the result is never null.
    /// </summary>
    protected override TriggerObject GetFreeObject()
    {
        if (stackNodes.Count == 0)
        {
            Debug.LogWarning("No free trigger objects in stack!!! Create new one");

            GameObject temp = (GameObject)GameObject.Instantiate(instanceObject);
            temp.transform.parent = parentTransform;
            temp.name = temp.name.Replace("(Clone)", string.Empty);
            temp.gameObject.SetActive(false);
            stackNodes.Push(new TriggerObject(temp, null));

        }

        return stackNodes.Pop();
    }

    protected override TriggerObject SpawnNode(GameNode.TriggerNode xml)
    {
        TriggerObject temp = GetFreeObject();
        temp.gameObject.transform.position = new Vector3(xml.position.x, xml.position.y);
        
        temp.node = xml;
        temp.script.methodName = xml.method;
        temp.script.parameters = xml.parameters;
        // A null or empty tag falls back to Unity's built-in "Untagged", since an object always
        // needs a tag.
        temp.gameObject.tag = !string.IsNullOrEmpty(xml.tag) ? xml.tag : "Untagged";

        // Uses the same encoding as object colliders: for circle and box, vertices[0] is the
        // offset and vertices[1] carries the radius in x or the box size. An unknown type enables
        // no collider.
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

            case "EdgeCollider2D":
                temp.edge.points = xml.collider.vertices.ToArray();
                temp.edge.enabled = true;
                temp.edge.isTrigger = xml.collider.isTrigger;
                break;

            case "BoxCollider2D":
                temp.box.offset = xml.collider.vertices[0];
                temp.box.size = xml.collider.vertices[1];
                temp.box.enabled = true;
                temp.box.isTrigger = xml.collider.isTrigger;
                break;
        }

        temp.gameObject.SetActive(true);
        
        return temp;
    }

    /// <summary>
    /// Every active trigger goes back to the pool, and the loop ends because RemoveObject removes
    /// each one from activeNodes. The nodes are then pushed in reverse so list[0] is on top of
    /// rStack.
    /// </summary>
    public override void Restart(List<GameNode.TriggerNode> list)
    {
        rStack.Clear();
        while (activeNodes.Count > 0)
            RemoveObject(activeNodes[0]);

        for (int i = list.Count - 1; i >= 0; i--)
        {
            rStack.Push(list[i]);
        }
    }

    protected override void RemoveObject(TriggerObject node)
    {
        node.gameObject.SetActive(false);
        // Disabling all four colliders lets the next SpawnNode enable only the one its node names.
        node.circle.enabled = 
		node.box.enabled =
		node.edge.enabled =
		node.poly.enabled = false;

        stackNodes.Push(node);
        activeNodes.Remove(node);
    }

    protected override void PushToRight(TriggerObject node)
    {
        node.gameObject.SetActive(false);
        node.circle.enabled =
		node.box.enabled =
		node.edge.enabled =
		node.poly.enabled = false;

        activeNodes.Remove(node);
        stackNodes.Push(node);
        rStack.Push(node.node);
    }

    /// <summary>
    /// Caches the components of one pooled trigger, and any component the prefab lacks leaves its
    /// field null.
    /// </summary>
    public class TriggerObject : IANode
    {
        public CircleCollider2D circle;
        public BoxCollider2D box;
        public EdgeCollider2D edge;
        public PolygonCollider2D poly;
        public GameNode.TriggerNode node;
        public GameTrigger script;
		public GameObject gameObject {get; set;}

		public TriggerObject(GameObject gameObject, GameNode.TriggerNode node)
		{
			this.gameObject = gameObject;
			this.node = node;
			circle = gameObject.GetComponent<CircleCollider2D>();
			box = gameObject.GetComponent<BoxCollider2D>();
			edge = gameObject.GetComponent<EdgeCollider2D>();
			poly = gameObject.GetComponent<PolygonCollider2D>();
			script = gameObject.GetComponent<GameTrigger>();
            // The constructor deactivates the object itself, so a wrapper stays inactive until
            // SpawnNode activates it.
            this.gameObject.SetActive(false);
		}
    }
}
