/*
 * Pools physics objects and their decorative sprites, turning object node data into configured
 * GameObjects and returning them to the pools afterwards. Init fills two stacks with inactive
 * clones: stackLength objects and three times as many decors. SpawnNode pops an object and applies
 * the node's transform, physics, actor and collider settings. It then attaches one pooled decor as
 * a child for each decor entry. RemoveObject and PushToRight undo this, detaching decors back into
 * the decor pool and disabling every collider, and PushToRight also hands the node data back to
 * rStack. Sprite collections are loaded once and cached by name, and Restart preloads them for the
 * whole list.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectGenerator : GeneratorBase<GameNode.ObjectNode, ObjectGenerator.SimpleObject>
{
    /// <summary>
    /// Prefab loaded from Resources in Init. GetFreeDecor clones it when the pool runs dry, so Init
    /// must run first.
    /// </summary>
    GameObject decorInstance = null;
    /// <summary>
    /// Cache of tk2d sprite collections keyed by asset name. Restart and SpawnNode fill it so each
    /// collection is loaded only once.
    /// </summary>
    Dictionary<string, tk2dSpriteCollectionData> spriteCollectionData = new Dictionary<string, tk2dSpriteCollectionData>();
    /// <summary>
    /// Pool of inactive decor sprites shared by all spawned objects.
    /// </summary>
    Stack<Decor> decorStack = new Stack<Decor>();

    /// <summary>
    /// Must be called before any spawn, because it sets the shared fields that GetFreeObject and
    /// SpawnNode rely on and pre-creates both pools. With stackLength 10 it creates 10 objects and
    /// 30 decors.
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
            // Unity appends "(Clone)" to instantiated names, and stripping it keeps the prefab's
            // own name.
            temp.name = temp.name.Replace("(Clone)", string.Empty);
            temp.SetActive(false);
            stackNodes.Push(new SimpleObject(temp, null));
        }

        // decors
        decorInstance = Resources.Load("Object_Decor") as GameObject;
        // Three decors are pre-created for every pooled object.
        for (int i = 0; i < stackLength * 3; i++)
        {
            GameObject temp = (GameObject)GameObject.Instantiate(decorInstance);
            temp.transform.parent = parent;
            temp.name = temp.name.Replace("(Clone)", string.Empty);
            temp.SetActive(false);
            decorStack.Push(new Decor(temp, null));
        }
    }

    /// <summary>
    /// Pops a pooled decor, cloning one more first if the stack is empty, so a decor is always
    /// returned. An extra clone later handed back by RemoveObject or PushToRight stays in the pool,
    /// so the pool grows as needed.
    /// </summary>
    Decor GetFreeDecor()
    {
        if (decorStack.Count == 0)
        {
            Debug.LogWarning("No free decors in objects in stack!!! Create new one");

            GameObject temp = (GameObject)GameObject.Instantiate(decorInstance);
            temp.transform.parent = parentTransform;
            temp.name = temp.name.Replace("(Clone)", string.Empty);
            temp.gameObject.SetActive(false);
            decorStack.Push(new Decor(temp, null));
        }

        return decorStack.Pop();
    }
    
    /// <summary>
    /// Uses the same fallback as GetFreeDecor: a new clone is pushed and then popped at once, so
    /// callers never receive null.
    /// </summary>
    protected override SimpleObject GetFreeObject()
    {
        if (stackNodes.Count == 0)
        {
            Debug.LogWarning("No free objects in stack!!! Create new one");

            GameObject temp = (GameObject)GameObject.Instantiate(instanceObject);
            temp.transform.parent = parentTransform;
            temp.name = temp.name.Replace("(Clone)", string.Empty);
            temp.gameObject.SetActive(false);
            stackNodes.Push(new SimpleObject(temp, null));

        }

        return stackNodes.Pop();
    }

    /// <summary>
    /// Configures a pooled object from node data. The object is activated only at the end, after
    /// its colliders, actor fields, decors and scraps are all set.
    /// </summary>
    protected override SimpleObject SpawnNode(GameNode.ObjectNode xml)
    {
        SimpleObject temp = GetFreeObject();
        temp.gameObject.transform.position = new Vector3(xml.position.x, xml.position.y);
        // Rotation is applied about the Z axis only, in degrees.
        temp.gameObject.transform.eulerAngles = Vector3.forward * xml.rotation;
        temp.rigidBody2D.mass = xml.rigidBodyMass;

        temp.node = xml;
        temp.rigidBody2D.isKinematic = xml.isKinematic;
        // Kinematic objects have their actor script disabled.
        temp.actor.enabled = !xml.isKinematic;
        temp.actor.immortal = xml.immortal;

        temp.gameObject.tag = xml.tag;
        temp.gameObject.layer = LayerMask.NameToLayer(xml.layer);
        temp.actor.Health = xml.health;
        temp.actor.onDestroySound = xml.destroySound;
        temp.actor._Particles = xml.particle;
        temp.actor.Damage = (int)xml.damage;
        temp.actor.ExplosionForce = xml.explosionForce;
        temp.actor.ExplosionRadius = xml.explosionRadius;
        
        // The collider type string selects one of the four colliders on the prefab, and any other
        // value enables none of them. For circle and box, vertices holds the offset first, then
        // the radius in x or the size. For example, vertices (0,1),(0.5,0) give a circle centred
        // one unit up with radius 0.5.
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

        // Takes one pooled decor per decor entry, and loads the sprite collection on first use if
        // Restart did not preload it.
        for (int i = 0; i < temp.node.decors.Count; i++)
        {
            Decor decor = GetFreeDecor();

            if (!spriteCollectionData.ContainsKey(temp.node.decors[i].sprite.collection))
            {
                tk2dSpriteCollectionData data = (tk2dSpriteCollectionData)tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(
                temp.node.decors[i].sprite.collection
                );
                // The collection is stored under the loaded asset's name, while the lookup below
                // uses the entry's collection string, so the two must match for that lookup to
                // succeed.
                spriteCollectionData.Add(data.assetName, data);
            }

            decor.sprite.SetSprite(spriteCollectionData[temp.node.decors[i].sprite.collection],
                temp.node.decors[i].sprite.id);
            decor.sprite.GetComponent<Renderer>().sortingLayerName = temp.node.decors[i].sprite.sortingLayer;
            decor.sprite.GetComponent<Renderer>().sortingOrder = temp.node.decors[i].sprite.sortingOrder;
            decor.sprite.scale = temp.node.decors[i].sprite.scale;
            decor.sprite.color = temp.node.decors[i].sprite.color;
            // Position and rotation are set in world space before parenting, so the decor keeps
            // its world placement once it is attached to the object.
            decor.gameObject.transform.position = temp.node.decors[i].position;
            decor.gameObject.transform.eulerAngles = Vector3.forward * temp.node.decors[i].rotation;
            decor.gameObject.transform.parent = temp.gameObject.transform;
            temp.decors.Add(decor);

            decor.gameObject.SetActive(true);
        }

        // Cleared first because the actor comes from the pool and would otherwise keep the
        // previous node's scraps.
        temp.actor.scraps.Clear();
        temp.actor.scraps.AddRange(xml.scraps.ToArray());
        
        temp.gameObject.SetActive(true);
        return temp;
    }

    /// <summary>
    /// Resets to the start of a list. Every active object goes back to the pool, then the nodes are
    /// pushed in reverse so list[0] ends up on top of rStack. Decor sprite collections are
    /// preloaded here so that spawning does not have to load them.
    /// </summary>
    public override void Restart(List<GameNode.ObjectNode> list)
    {
        rStack.Clear();
        // RemoveObject drops the node from activeNodes, and that is what ends this loop.
        while (activeNodes.Count > 0)
            RemoveObject(activeNodes[0]);

        for (int i = list.Count - 1; i >= 0; i--)
        {
            foreach (GameNode.DecorNode node in list[i].decors)
            {
                // An empty collection name is only logged and skipped here.
                if (string.IsNullOrEmpty(node.sprite.collection))
                {
                    Debug.LogError("Some sprite in static/decor collection is not loadable!");
                }
                else
                {
                    if (!spriteCollectionData.ContainsKey(node.sprite.collection))
                    {
                        tk2dSpriteCollectionData data = (tk2dSpriteCollectionData)tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(
                        node.sprite.collection
                        );
                        spriteCollectionData.Add(data.assetName, data);
                    }
                }
            }

            rStack.Push(list[i]);
        }

    }
    
    /// <summary>
    /// Returns an object to the pool. Each decor is deactivated, reparented under parentTransform
    /// so it no longer follows this object, and pushed back to decorStack. The decor list is
    /// emptied, so a reused object starts with no decors.
    /// </summary>
    protected override void RemoveObject(SimpleObject node)
    {
        node.gameObject.SetActive(false);
        while (node.decors.Count > 0)
        {
            node.decors[0].gameObject.SetActive(false);
            node.decors[0].gameObject.transform.parent = parentTransform;
            decorStack.Push(node.decors[0]);
            node.decors.RemoveAt(0);
        }
        
        // All four colliders are disabled, so SpawnNode only has to enable the one the next node
        // uses.
        node.circle.enabled = 
		node.box.enabled =
		node.edge.enabled =
		node.poly.enabled = false;

        stackNodes.Push(node);
        activeNodes.Remove(node);
    }

    /// <summary>
    /// Does the same cleanup as RemoveObject and also pushes the node data back onto rStack.
    /// </summary>
    protected override void PushToRight(SimpleObject node)
    {
        node.gameObject.SetActive(false);
        while (node.decors.Count > 0)
        {
            node.decors[0].gameObject.SetActive(false);
            node.decors[0].gameObject.transform.parent = parentTransform;
            decorStack.Push(node.decors[0]);
            node.decors.RemoveAt(0);
        }
        node.circle.enabled =
		node.box.enabled =
		node.edge.enabled =
		node.poly.enabled = false;

        activeNodes.Remove(node);
        stackNodes.Push(node);
        rStack.Push(node.node);
    }

    /// <summary>
    /// Wrapper that caches the components of one pooled object together with the node currently
    /// applied to it. The constructor looks each component up with GetComponent.
    /// </summary>
    public class SimpleObject : IANode
    {
        public CircleCollider2D circle;
        public BoxCollider2D box;
        public EdgeCollider2D edge;
        public PolygonCollider2D poly;
        public GameNode.ObjectNode node;
        public Rigidbody2D rigidBody2D;
        /// <summary>
        /// Decors currently parented to this object. The list is emptied when the object returns to
        /// the pool.
        /// </summary>
        public List<Decor> decors = new List<Decor>();
        public ObjectActor actor;
		public GameObject gameObject {get; set;}
		public SimpleObject(GameObject go, GameNode.ObjectNode p_node)
		{
			node = p_node;
			gameObject = go;
			circle = go.GetComponent<CircleCollider2D>();
			box = go.GetComponent<BoxCollider2D>();
			edge = go.GetComponent<EdgeCollider2D>();
			poly = go.GetComponent<PolygonCollider2D>();
            rigidBody2D = go.GetComponent<Rigidbody2D>();
            actor = go.GetComponent<ObjectActor>();
		}
    }

    /// <summary>
    /// A pooled decor, holding its GameObject and the tk2dSprite component that SpawnNode
    /// configures.
    /// </summary>
    public class Decor
    {
        public GameObject gameObject;
        public tk2dSprite sprite;

        public Decor() { }

        public Decor(GameObject go, GameNode.DecorNode p_node)
        {
            gameObject = go;
            sprite = go.GetComponent<tk2dSprite>();
        }
    }
}
