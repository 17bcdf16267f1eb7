/*
 * Pools hill objects for ground segments. Init pre-instantiates stackLength inactive copies, and
 * GetFreeObject grows the pool when it is empty. SpawnNode configures a pooled hill from a
 * GroundNode and builds its mesh. Restart reloads the pending stack, and the overridden Update
 * recycles a ground by its right end instead of its origin.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GroundGenerator : GeneratorBase<GameNode.GroundNode, GroundGenerator.Ground>
{
    public override void Update()
    {
        for (int i = 0; i < activeNodes.Count; i++)
        {
            var ground = activeNodes[i];

            // The right end is position.x plus p3.x: at x 100 with p3.x 30 and a left point of
            // 120, 130 is not less than 120, so the ground stays.
            if (ground.node.transform.position.x + ground.node.p3.x < leftActivationPoint)
            {
                RemoveObject(ground);
                i--;
            }
        }

        if (rStack.Count > 0)
        {
            // Uses <= so a ground starting exactly at the right activation point spawns.
            while (rStack.Peek().position.x <= rightActivationPoint)
            {
                activeNodes.Add(SpawnNode(rStack.Pop()));
                if (rStack.Count == 0)
                    break;
            }
        }
    }

    public override void Init(Transform parent, UnityEngine.Object instance, Camera followCamera, float distance, int stackLength)
    {
        this.followCamera = followCamera;
        instanceObject = instance;
        parentTransform = parent;
        this.distance = distance;

        for (int i = 0; i < stackLength; i++)
        {
            var go = Instantiate(instanceObject) as GameObject;
            var hil = go.GetComponent<EasyHill2DNode>();
            hil.transform.parent = parentTransform;
            // Drops the suffix that Unity appends to the names of instantiated objects.
            hil.gameObject.name = hil.gameObject.name.Replace(@"(Clone)", string.Empty);
            var mfs = hil.gameObject.GetComponentsInChildren<MeshFilter>();
            // Each MeshFilter gets its own new Mesh, so rebuilt geometry is not shared between
            // pooled copies.
            foreach (var mf in mfs)
                mf.mesh = new Mesh();
            
            hil.gameObject.SetActive(false);
            
            stackNodes.Push(new Ground(hil));
        }
    }

    /// <summary>
    /// Discards pending nodes and recycles every active ground, then pushes the list from its end
    /// so list[0] is on top; queued nodes in needToAddNodes are left in place.
    /// </summary>
    public override void Restart(List<GameNode.GroundNode> list)
    {
        rStack.Clear();
        while (activeNodes.Count > 0)
        {
            // Always takes index 0, since RemoveObject removes the ground from activeNodes.
            RemoveObject(activeNodes[0]);
        }
        for (int i = list.Count - 1; i >= 0; i--)
        {
            rStack.Push(list[i]);
        }
    }

    protected override Ground GetFreeObject()
    {
        if (stackNodes.Count == 0)
        {
            Debug.LogWarning("Stack of ground nodes is empty!!! Instantiate new one.");
            var go = Instantiate(instanceObject) as GameObject;
            var hil = go.GetComponent<EasyHill2DNode>();
            hil.transform.parent = parentTransform;
            hil.gameObject.name = hil.gameObject.name.Replace(@"(Clone)", string.Empty);
            var mfs = hil.gameObject.GetComponentsInChildren<MeshFilter>();
            foreach (var mf in mfs)
                mf.mesh = new Mesh();
            
            hil.gameObject.SetActive(false);
            
            stackNodes.Push(new Ground(hil));
        }

        return stackNodes.Pop();
    }

    protected override Ground SpawnNode(GameNode.GroundNode xml)
    {
        var ground = GetFreeObject();

        ground.node.transform.position = xml.position;
        ground.node.p1 = xml.P1;
        ground.node.p2 = xml.P2;
        ground.node.p3 = xml.P3;
        // Fixed at 3 and -80, not taken from the GroundNode's own elementNumber and segmentHeight.
        ground.node.elementNumber = 3;
        ground.node.segmentHeight = -80;
        ground.node.gameObject.SetActive(true);
        ground.node.calculateMesh();
        ground.node.SnapChildren();
        // Kept so PushToRight can return the source node to rStack.
        ground.gNode = xml;
        return ground;
    }

    protected override void RemoveObject(Ground node)
    {
        node.node.gameObject.SetActive(false);
        stackNodes.Push(node);
        activeNodes.Remove(node);
    }

    protected override void PushToRight(Ground node)
    {
        node.node.gameObject.SetActive(false);
        activeNodes.Remove(node);
        stackNodes.Push(node);
        // The node goes back on top of rStack and respawns once it is again within the right
        // activation point.
        rStack.Push(node.gNode);
    }

    public class Ground : IANode
    {
        public EasyHill2DNode node;
        public EasyHill2DNode decor;
        public GameNode.GroundNode gNode;

        public Ground()
        {

        }

        public Ground(EasyHill2DNode p_node, GameNode.GroundNode p_gNode = null)
        {
            node = p_node;
            // The results include p_node itself, hence the check; gameObject is set only when a
            // child hill exists and stays null otherwise.
            var childrenHill = p_node.GetComponentsInChildren<EasyHill2DNode>();
            foreach (var item in childrenHill)
            {
                if (item != p_node)
                {
                    decor = item;
                    gameObject = p_node.gameObject;
                    break;
                }
            }

            gNode = p_gNode;
        }

        public GameObject gameObject { get; set; }

    }
}
