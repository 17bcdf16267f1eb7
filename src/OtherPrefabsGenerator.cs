/*
 * Spawns named prefabs loaded from Resources and keeps a small pool of inactive instances for each
 * prefab name. InitCustom must be used instead of Init: it loads each prefab once as a template
 * and creates three inactive clones of it. SpawnNode finds the template whose name equals the
 * node's name, reuses an inactive clone or instantiates a new one, and wraps it in a new
 * OtherPrefab tracked in activeNodes. Removal only deactivates the GameObject, which makes it
 * available again to the inactive search.
 */
using System.Collections.Generic;
using UnityEngine;

public class OtherPrefabsGenerator : GeneratorBase<GameNode.OtherPrefabNode, OtherPrefabsGenerator.OtherPrefab> 
{
    /// <summary>
    /// Templates kept in prefabNames order. An entry is null when Resources.Load found nothing, and
    /// SpawnNode skips such entries.
    /// </summary>
    List<GameObject> allInstances = new List<GameObject>();

    /// <summary>
    /// Pooled instances for each prefab name. Dictionary.Add throws if the same name is passed
    /// twice.
    /// </summary>
    public Dictionary<string, List<OtherPrefab>> prefabsDictionary = new Dictionary<string, List<OtherPrefab>>();

    public override void Init(Transform parent, Object instance, Camera followCamera, float distance, int stackLength)
    {
        Debug.LogError("Don't use this initialization. Use InitCustom()");
    }

    public void InitCustom(Transform parent, Camera followCamera, float distance, int stackLength, params string[] prefabNames)
    {
        this.followCamera = followCamera;
        parentTransform = parent;
        this.distance = distance;

        for (int i = 0; i < prefabNames.Length; i++)
        {
            allInstances.Add(Resources.Load<GameObject>(prefabNames[i]));

            prefabsDictionary.Add(prefabNames[i], new List<OtherPrefab>());
        }

        for (int i = 0; i < prefabNames.Length; i++)
        {
            // Creates three clones per name, and a name that fails to load gets an empty list.
            for (int j = 0; j < 3; j++)
            {
                var prefab = Resources.Load(prefabNames[i]);
                if (prefab)
                {
                   
                    var temp = (GameObject)GameObject.Instantiate(prefab);
                    temp.transform.parent = parent;
                    temp.name = temp.name.Replace("(Clone)", string.Empty);
                    temp.SetActive(false);

                    OtherPrefab g = new OtherPrefab(temp);
                    prefabsDictionary[prefabNames[i]].Add(g);
                }

            }
        }
    }

    /// <summary>
    /// Always returns null, because SpawnNode searches prefabsDictionary instead.
    /// </summary>
    protected override OtherPrefab GetFreeObject()
    {
        return null;
    }

    protected override OtherPrefab SpawnNode(GameNode.OtherPrefabNode xml)
    {
        for (int i = 0; i < allInstances.Count; i++)
        {
            if (xml == null || xml.name == null || allInstances[i] == null || allInstances[i].name == null) continue;

            if (allInstances[i].name == (xml.name))
            {
                GameObject temp = null;

                if(prefabsDictionary[xml.name] != null && prefabsDictionary[xml.name].Count > 0)
                {
                    // The loop does not stop at the first match, so the last inactive instance in
                    // the list is the one taken.
                    foreach(var g in prefabsDictionary[xml.name])
                    {
                        if(!g.gameObject.activeSelf)
                        {
                            temp = g.gameObject;
                        }
                    }
                }

                if ((temp == null))
                {
                    // Instantiated from the template and not added to prefabsDictionary.
                    temp = GameObject.Instantiate(allInstances[i]);
                }

                temp.SetActive(true);
                temp.transform.parent = parentTransform;
                temp.transform.position = xml.position;
               

                // A fresh wrapper is created on every spawn, even when the instance is reused.
                var trigger = new OtherPrefab(temp);
                activeNodes.Add(trigger);
                trigger.node = xml;

                // This prefab is hidden right after activation when candiesCollected equals 3, yet
                // it is still returned and listed as active.
                if (xml.name=="Dcr_Bonus_Candy" && RaceLogic.instance.candiesCollected == 3)
                {
                    temp.SetActive(false);
                }



                return trigger;
            }
        }

        return null;
    }

    /// <summary>
    /// Clears rStack and activeNodes, then pushes the nodes in reverse so list[0] ends up on top of
    /// rStack.
    /// </summary>
    public override void Restart(List<GameNode.OtherPrefabNode> list)
    {
        rStack.Clear();
        // Active instances are deactivated so their pooled objects can be picked again.
        foreach (var node in activeNodes)
        {
            node.gameObject.SetActive(false);
        }
        activeNodes.Clear();

        for (int i = list.Count - 1; i >= 0; i--)
        {
            rStack.Push(list[i]);
        }
    }

    protected override void RemoveObject(OtherPrefab node)
    {
        activeNodes.Remove(node);
        node.gameObject.SetActive(false);
    }

    protected override void PushToRight(OtherPrefab node)
    {
        node.gameObject.SetActive(false);

        rStack.Push(node.node);
        stackNodes.Push(node);
        activeNodes.Remove(node);
    }

    public class OtherPrefab : IANode
    {
        public GameObject gameObject { get; set; }
        public GameNode.OtherPrefabNode node;

        public OtherPrefab() { }

        public OtherPrefab(GameObject go)
        {
            gameObject = go;
        }
    }
}
