/*
 * Gathers the scene's UnityPattern objects, lists the pattern XML files and keeps one LevelNode
 * per level slot, writing them back to disk as XML. The first read of instance builds the single
 * object, collects every UnityPattern in the scene sorted by left x, then scans the pattern folder
 * and loads or creates each Level_N file. Refresh drops that object and builds it again.
 * SavePattern walks a pattern's children and turns grounds, decors, objects, collectibles,
 * enemies, triggers and other prefabs into sorted node lists, shifted so the first sorted ground
 * sits at the origin. It writes them under the pattern's name. SaveLevel writes one in-memory
 * level back to its file.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class UnityPatternManager {

    #region parameters

    /// <summary>
    /// Appended directly to Application.dataPath and used as a folder prefix for pattern file
    /// names, so it needs both its leading and trailing slash.
    /// </summary>
    public string pathToPatterns = "/_unityPatterns/";
    /// <summary>
    /// The * is replaced by a 1-based level number. For level 3, reads and writes use
    /// Application.dataPath + "/_unityPatterns/Level_3.xml", inside the pattern folder.
    /// </summary>
    public string pathToLevel = "/_unityPatterns/Level_*.xml";

    /// <summary>
    /// Rebuilt by GetAllPatterns and ordered left to right by each pattern's leftPosition.x.
    /// </summary>
    public List<UnityPattern> allPatterns = new List<UnityPattern>();

    /// <summary>
    /// Fixed number of level slots; both the levelNode array size and the level loop in GetAllXMLs
    /// depend on it.
    /// </summary>
    public const int numOfLevels = 5;
    /// <summary>
    /// Names of pattern XML files in the pattern folder, stored without their .xml extension.
    /// </summary>
    public List<string> allXmls = new List<string>();
    /// <summary>
    /// Index is the level number minus one, so level 1 is slot 0. The initializer lists exactly
    /// five nodes, so the count here has to agree with numOfLevels. A slot becomes null when its
    /// file fails to deserialize.
    /// </summary>
    public GameNode.LevelNode[] levelNode = new GameNode.LevelNode[numOfLevels] { new GameNode.LevelNode(), new GameNode.LevelNode(), new GameNode.LevelNode(), new GameNode.LevelNode(), new GameNode.LevelNode() };

    /// <summary>
    /// Orders patterns left to right by leftPosition.x; equal x values compare as equal, so their
    /// relative order after List.Sort is not fixed.
    /// </summary>
    private class PatternPositionComparer : IComparer<UnityPattern>
    {
        public int Compare(UnityPattern p1, UnityPattern p2)
        {
            return p1.leftPosition.x.CompareTo(p2.leftPosition.x);
        }
    }

    private class EasyHill2DPositionComparer : IComparer<EasyHill2DNode>
    {
        public int Compare(EasyHill2DNode n1, EasyHill2DNode n2)
        {
            return n1.transform.position.x.CompareTo(n2.transform.position.x);
        }
    }

    /// <summary>
    /// This comparer and the ones below each order one node type by position.x, ascending. In
    /// SavePattern they run while positions are still relative to the pattern origin, before the
    /// shared diff is subtracted.
    /// </summary>
    private class DecorPositionComparer : IComparer<GameNode.DecorNode> 
    {
        public int Compare(GameNode.DecorNode d1, GameNode.DecorNode d2)
        {
            return d1.position.x.CompareTo(d2.position.x);
        }
    }

    private class ObjectPositionComparer : IComparer<GameNode.ObjectNode>
    {
        public int Compare(GameNode.ObjectNode o1, GameNode.ObjectNode o2)
        {
            return o1.position.x.CompareTo(o2.position.x);
        }
    }

    private class CollectiblePositionComparer : IComparer<GameNode.CollectibleNode>
    {
        public int Compare(GameNode.CollectibleNode c1, GameNode.CollectibleNode c2)
        {
            return c1.position.x.CompareTo(c2.position.x);
        }
    }

    private class EnemyPositionComparer : IComparer<GameNode.EnemyNode>
    {
        public int Compare(GameNode.EnemyNode e1, GameNode.EnemyNode e2)
        {
            return e1.position.x.CompareTo(e2.position.x);
        }
    }

    private class TriggerPositionComparer : IComparer<GameNode.TriggerNode>
    {
        public int Compare(GameNode.TriggerNode t1, GameNode.TriggerNode t2)
        {
            return t1.position.x.CompareTo(t2.position.x);
        }
    }

    private class OtherPrefabPositionComparer : IComparer<GameNode.OtherPrefabNode>
    {
        public int Compare(GameNode.OtherPrefabNode t1, GameNode.OtherPrefabNode t2)
        {
            return t1.position.x.CompareTo(t2.position.x);
        }
    }

    #endregion

    #region singleton

    /// <summary>
    /// Cached single instance; null means the next read of instance rebuilds it from the scene and
    /// the disk.
    /// </summary>
    private static UnityPatternManager p_instance;

    /// <summary>
    /// Lazily built on first access. Construction runs GetAllPatterns and then GetAllXMLs, so a
    /// plain read of instance can scan the scene, read level files and create missing ones on disk.
    /// </summary>
    public static UnityPatternManager instance
    {
        get
        {
            if (p_instance == null)
            {
                p_instance = new UnityPatternManager();
                p_instance.GetAllPatterns();
                p_instance.GetAllXMLs();
            }

            return UnityPatternManager.p_instance;
        }
        private set
        {
            UnityPatternManager.p_instance = value;
        }
    }

    /// <summary>
    /// Clears the cache and reads instance again, forcing a new scene scan and level reload. It
    /// returns true whenever that rebuild does not throw, because the getter never leaves the field
    /// null.
    /// </summary>
    public static bool Refresh()
    {
        UnityPatternManager.p_instance = null;
        return instance != null;
    }

    /// <summary>
    /// Replaces the list with the UnityPattern objects that FindObjectsOfType returns, which are
    /// the active ones, and sorts them left to right.
    /// </summary>
    private void GetAllPatterns()
    {
        allPatterns = new List<UnityPattern>();
        allPatterns.AddRange(Object.FindObjectsOfType<UnityPattern>());
        allPatterns.Sort(new PatternPositionComparer());
    }

    private void GetAllXMLs()
    {
        allXmls = new List<string>();

        // Only the top level of the pattern folder is searched, and a missing folder makes
        // GetFiles throw before any level is loaded.
        DirectoryInfo info = new DirectoryInfo(Application.dataPath + pathToPatterns);
        FileInfo[] filesInfo = info.GetFiles("*.xml");
        foreach (FileInfo fileInfo in filesInfo)
        {
            // The match ignores case. For example, MyPattern_A.xml is listed as MyPattern_A, while
            // Level_1.xml is skipped because its name lacks "pattern".
            if (fileInfo.Name.ToLower().Contains("pattern"))
            {
                allXmls.Add(fileInfo.Name.Replace(".xml", string.Empty));
            }
        }

        // Level numbers run from 1 to numOfLevels and map to slots 0 to numOfLevels - 1.
        for (int lvl = 1; lvl <= numOfLevels; lvl++)
        {
            string path = Application.dataPath + pathToLevel.Replace("*", lvl.ToString());

            // A missing level file is created holding a serialized empty LevelNode, so after this
            // loop each level number has a file on disk.
            if (File.Exists(path))
            {
                StreamReader reader = new StreamReader(path);
                try
                {
                    // If parsing fails the slot is set to null and the file on disk is left as it
                    // is, so SaveLevel refuses to overwrite it with an empty level.
                    levelNode[lvl - 1] = XML.Deserialize<GameNode.LevelNode>(reader.ReadToEnd());
                }
                catch (System.Exception)
                {
                    Debug.Log("Document cannot be deserialized : " + path);
                    levelNode[lvl - 1] = null;
                }
                reader.Close();
            }
            else
            {
                StreamWriter writer = new StreamWriter(path);
                levelNode[lvl-1] = new GameNode.LevelNode();
                writer.Write(XML.Serialize<GameNode.LevelNode>(levelNode[lvl - 1]));
                writer.Close();
            }
        }
    }

    #endregion

    #region save

    /// <summary>
    /// levelNum is 1-based. A value of 0 or above numOfLevels throws on the array index. The level
    /// file is overwritten with the in-memory node; a level whose file could not be read throws.
    /// </summary>
    public void SaveLevel(int levelNum)
    {
        Debug.Log("Save level");
        if (levelNode[levelNum - 1] == null)
        {
            throw new InvalidDataException("Level " + levelNum + " could not be read, so its file is not overwritten");
        }
        // Builds the path the same way GetAllXMLs does, so level 2 is written to Level_2.xml in
        // the pattern folder.
        StreamWriter writer = new StreamWriter(Application.dataPath + pathToLevel.Replace("*", levelNum.ToString()));
        writer.Write(XML.Serialize<GameNode.LevelNode>(levelNode[levelNum - 1]));
        writer.Close();
    }

    /// <summary>
    /// Builds a PatternNode from the pattern's child objects and writes it to PatternName.xml in
    /// the pattern folder, replacing any file of that name. It returns PatternName.
    /// </summary>
    public string SavePattern(UnityPattern pattern)
    {
        GameNode.PatternNode savingPattern = new GameNode.PatternNode();
        savingPattern.name = pattern.PatternName;

        //if random ---> check if empty
        if (pattern.isRandom)
        {
            // An empty random list is only logged; the pattern is still saved, with an empty name
            // list and isRandom set.
            if (pattern.RandomPatternNames.Count == 0)
            {
                Debug.Log("Random pattern " + pattern.gameObject.name + " list is empty.");
            }

            savingPattern.isRandom = true;
            savingPattern.randomNames = new List<string>();
            savingPattern.randomNames.AddRange(pattern.RandomPatternNames);
        }
        else
        {
            // A random pattern saves only its list of pattern names. Any other pattern saves every
            // child hill whose groundCollider is set as a ground node.
            EasyHill2DNode[] allHills = pattern.gameObject.GetComponentsInChildren<EasyHill2DNode>();
            savingPattern.grounds = new List<GameNode.GroundNode>();

            foreach (EasyHill2DNode node in allHills)
            {
                if (node.groundCollider)
                {
                    GameNode.GroundNode gNode = new GameNode.GroundNode(node);
                    // Ground positions are made relative to the pattern transform using only its x
                    // and y.
                    gNode.position -= new Vector2(pattern.transform.position.x, pattern.transform.position.y);

                    savingPattern.grounds.Add(gNode);
                }
            }
            savingPattern.grounds.Sort(new GameNode.PositionComparer());

            //move nodes to first pos (0,0)
            Vector2 diff = Vector2.zero;
            // diff is the first ground's relative position after sorting. Example: a pattern at
            // (10,0) whose first ground is at (13,2) gives diff (3,2). Every saved node, ground or
            // not, is shifted by diff, so that ground lands at (0,0). With no grounds, diff stays
            // zero and positions stay relative to the pattern.
            if (savingPattern.grounds.Count > 0)
            {
                diff = savingPattern.grounds[0].position;
                savingPattern.grounds.ForEach(delegate(GameNode.GroundNode node)
                {
                    node.position -= diff;
                });
            }

            //Decors
            List<ObjectType> components = new List<ObjectType>();
            // Every ObjectType on the pattern or its children is split into one list per type.
            // Each filter tests a single type value, so no component lands in two lists.
            components.AddRange(pattern.gameObject.GetComponentsInChildren<ObjectType>());

            List<ObjectType> objectObjects = new List<ObjectType>();
            objectObjects.AddRange(components.FindAll(delegate(ObjectType obj) 
                { 
                    return obj.objectType == ObjectType.Type.Object; 
                }));

            List<ObjectType> spriteObjects = new List<ObjectType>();
            spriteObjects.AddRange(components.FindAll(delegate(ObjectType obj)
            {
                return obj.objectType == ObjectType.Type.Sprite;
            }));

            List<ObjectType> collectibleObjects = new List<ObjectType>();
            collectibleObjects.AddRange(components.FindAll(delegate(ObjectType obj)
            {
                return obj.objectType == ObjectType.Type.Collectible;
            }));

            List<ObjectType> enemyObjects = new List<ObjectType>();
            enemyObjects.AddRange(components.FindAll(delegate(ObjectType obj)
            {
                return obj.objectType == ObjectType.Type.Enemy;
            }));

            List<ObjectType> triggerObjects = new List<ObjectType>();
            triggerObjects.AddRange(components.FindAll(delegate(ObjectType obj)
            {
                return obj.objectType == ObjectType.Type.Trigger;
            }));

            List<ObjectType> otherObjects = new List<ObjectType>();
            otherObjects.AddRange(components.FindAll(delegate(ObjectType obj)
            {
                return obj.objectType == ObjectType.Type.OtherPrefab;
            }));

            // After these removals, components holds only children whose type is none of the six
            // handled here.
            components.RemoveAll(delegate(ObjectType obj)
            {
                return obj.objectType == ObjectType.Type.Object;
            });
            components.RemoveAll(delegate(ObjectType obj)
            {
                return obj.objectType == ObjectType.Type.Sprite;
            });
            components.RemoveAll(delegate(ObjectType obj)
            {
                return obj.objectType == ObjectType.Type.Collectible;
            });
            components.RemoveAll(delegate(ObjectType obj)
            {
                return obj.objectType == ObjectType.Type.Enemy;
            });
            components.RemoveAll(delegate(ObjectType obj)
            {
                return obj.objectType == ObjectType.Type.Trigger;
            });
            components.RemoveAll(delegate(ObjectType obj)
            {
                return obj.objectType == ObjectType.Type.OtherPrefab;
            });

            savingPattern.decors = new List<GameNode.DecorNode>();
            // Each Sprite-type child contributes every tk2dSprite in its own subtree, so nested
            // sprites are saved as separate decors. A sprite under two Sprite-type children in one
            // chain is collected once for each.
            foreach (ObjectType component in spriteObjects)
            {
                savingPattern.decors.AddRange(getAllDecors(component.gameObject, pattern.gameObject));
            }
            // Sorting before the diff shift is fine: subtracting the same vector from every
            // position keeps the order.
            savingPattern.decors.Sort(new DecorPositionComparer());
            savingPattern.decors.ForEach(delegate(GameNode.DecorNode node)
            {
                node.position -= diff;
            });

            //Objects
            savingPattern.objects = new List<GameNode.ObjectNode>();
            foreach (ObjectType component in objectObjects)
            {
                savingPattern.objects.Add(getObject(component.gameObject, pattern.gameObject));
            }
            savingPattern.objects.Sort(new ObjectPositionComparer());
            savingPattern.objects.ForEach(delegate(GameNode.ObjectNode node)
            {
                node.position -= diff;
                // An object's own decors were measured from the pattern, not from the object, so
                // they need the same diff shift as everything else.
                node.decors.ForEach(delegate(GameNode.DecorNode deco)
                {
                    deco.position -= diff;
                });
            });

            //Collectible
            savingPattern.collectibles = new List<GameNode.CollectibleNode>();
            foreach (ObjectType component in collectibleObjects)
            {
                savingPattern.collectibles.Add(getCollectible(component.gameObject, pattern.gameObject));
            }
            savingPattern.collectibles.Sort(new CollectiblePositionComparer());
            savingPattern.collectibles.ForEach(delegate(GameNode.CollectibleNode node)
            {
                node.position -= diff;
            });

            //Enemies
            savingPattern.enemies = new List<GameNode.EnemyNode>();
            foreach (ObjectType component in enemyObjects)
            {
                savingPattern.enemies.Add(getEnemy(component.gameObject, pattern.gameObject));
            }
            savingPattern.enemies.Sort(new EnemyPositionComparer());
            savingPattern.enemies.ForEach(delegate(GameNode.EnemyNode node)
            {
                node.position -= diff;
            });

            //Triggers
            savingPattern.triggers = new List<GameNode.TriggerNode>();
            foreach (ObjectType component in triggerObjects)
            {
                savingPattern.triggers.Add(getTrigger(component.gameObject, pattern.gameObject));
            }
            savingPattern.triggers.Sort(new TriggerPositionComparer());
            savingPattern.triggers.ForEach(delegate(GameNode.TriggerNode node)
            {
                node.position -= diff;
            });

            //OtherPefabs
            savingPattern.otherPrefabs = new List<GameNode.OtherPrefabNode>();
            foreach (ObjectType component in otherObjects)
            {
                savingPattern.otherPrefabs.Add(getOtherPrefabs(component.gameObject, pattern.gameObject));
            }
            savingPattern.otherPrefabs.Sort(new OtherPrefabPositionComparer());
            savingPattern.otherPrefabs.ForEach(delegate(GameNode.OtherPrefabNode node)
            {
                node.position -= diff;
            });
        }

        // PatternName is both the file name and the saved name. Saving two patterns with the same
        // name therefore leaves only the later one on disk.
        StreamWriter writer = new StreamWriter(Application.dataPath + pathToPatterns + pattern.PatternName + ".xml");
        writer.Write(XML.Serialize<GameNode.PatternNode>(savingPattern));
        writer.Close();

        return pattern.PatternName;
    }

    public void LoadPattern(string name)
    {
    }

    #region node getters

    /// <summary>
    /// Collects every tk2dSprite on goParent and below it, goParent included. Each has its position
    /// relative to goPattern and its z rotation in degrees, from 0 up to 360.
    /// </summary>
    private List<GameNode.DecorNode> getAllDecors(GameObject goParent, GameObject goPattern)
    {
        List<GameNode.DecorNode> decors = new List<GameNode.DecorNode>();

        tk2dSprite[] comps = goParent.GetComponentsInChildren<tk2dSprite>();

        foreach (tk2dSprite comp in comps)
        {
            GameNode.DecorNode node = new GameNode.DecorNode();
            node.sprite = new GameNode.Sprite(comp);
            // The cast to Vector2 drops the z depth of the offset.
            node.position = (Vector2)(comp.transform.position - goPattern.transform.position);
            node.rotation = comp.transform.eulerAngles.z;
            
            decors.Add(node);
        }

        return decors;
    }

    /// <summary>
    /// Reads mass and isKinematic straight from goParent's Rigidbody2D, so goParent must carry one.
    /// Its decors come from getAllDecors and are relative to the pattern, not to this object.
    /// </summary>
    private GameNode.ObjectNode getObject(GameObject goParent, GameObject goPattern)
    {
        GameNode.ObjectNode node = new GameNode.ObjectNode();
        node.collider = new GameNode.Collider(goParent.GetComponent<Collider2D>());
        node.decors = getAllDecors(goParent, goPattern);
        node.position = (Vector2)(goParent.transform.position - goPattern.transform.position);
        node.rotation = goParent.transform.eulerAngles.z;
        node.rigidBodyMass = goParent.GetComponent<Rigidbody2D>().mass;
        node.isKinematic = goParent.GetComponent<Rigidbody2D>().isKinematic;
        node.tag = goParent.tag;
        // The layer is stored by name rather than by number.
        node.layer = LayerMask.LayerToName(goParent.layer);

        ObjectActor script = goParent.GetComponent<ObjectActor>();

        // Without an ObjectActor, the node is marked immortal, and scraps, health, damage and the
        // explosion fields are not set here.
        if (script != null)
        {
            node.scraps = new List<string>();
            // The scrap names are added to a new list, so the saved node does not hold the actor's
            // own list.
            node.scraps.AddRange(script.scraps.ToArray());
            node.immortal = script.immortal;
            node.health = script.Health;
            node.damage = script.Damage;
            node.destroySound = script.onDestroySound;
            node.particle = script._Particles;
            node.explosionForce = script.ExplosionForce;
            node.explosionRadius = script.ExplosionRadius;
        }
        else
        {
            node.immortal = true;
        }

        return node;
    }

    /// <summary>
    /// Sprite, collectible type and amount, and clip name are each optional. When the matching
    /// component is missing, those fields are simply left unset.
    /// </summary>
    private GameNode.CollectibleNode getCollectible(GameObject goParent, GameObject goPattern)
    {
        GameNode.CollectibleNode node = new GameNode.CollectibleNode();
        node.collider = new GameNode.Collider(goParent.GetComponent<Collider2D>());
        tk2dSprite sprite = goParent.GetComponent<tk2dSprite>();
        if (sprite != null)
        {
            node.sprite = new GameNode.Sprite(sprite);
        }
        node.position = (Vector2)(goParent.transform.position - goPattern.transform.position);
        node.rotation = goParent.transform.eulerAngles.z;

        CollectibleItem script = goParent.GetComponent<CollectibleItem>();
        if (script != null)
        {
            node.collectibleType = script.objectType;
            node.amount = script.amount;
        }

        tk2dSpriteAnimator animator = goParent.GetComponent<tk2dSpriteAnimator>();
        if (animator)
        {
            // Stores only the default clip name, so the clip the animator is playing at save time
            // is not recorded.
            node.clipName = animator.DefaultClip.name;
        }

        return node;
    }

    /// <summary>
    /// Enemies are saved by GameObject name and placement only, with no collider, sprite or stats.
    /// </summary>
    private GameNode.EnemyNode getEnemy(GameObject goParent, GameObject goPattern)
    {
        GameNode.EnemyNode node = new GameNode.EnemyNode();
        node.name = goParent.name;

        node.position = (Vector2)(goParent.transform.position - goPattern.transform.position);
        node.rotation = goParent.transform.eulerAngles.z;

        return node;
    }

    /// <summary>
    /// Reads its method name and parameters from goParent's GameTrigger, so goParent must carry
    /// one. They are stored with the trigger's name, tag, collider and relative position, but not
    /// its rotation.
    /// </summary>
    private GameNode.TriggerNode getTrigger(GameObject goParent, GameObject goPattern)
    {
        GameNode.TriggerNode node = new GameNode.TriggerNode();
        node.position = (Vector2)(goParent.transform.position - goPattern.transform.position);
        node.prefabName = goParent.gameObject.name;
        node.tag = goParent.tag;

        node.collider = new GameNode.Collider(goParent.GetComponent<Collider2D>());

        node.method = goParent.GetComponent<GameTrigger>().methodName;
        node.parameters = goParent.GetComponent<GameTrigger>().parameters;

        return node;
    }

    /// <summary>
    /// Other prefabs keep only their GameObject name and relative position, with no rotation.
    /// </summary>
    private GameNode.OtherPrefabNode getOtherPrefabs(GameObject goParent, GameObject goPattern)
    {
        GameNode.OtherPrefabNode node = new GameNode.OtherPrefabNode();
        node.position = (Vector2)(goParent.transform.position - goPattern.transform.position);
        node.name = goParent.name;
        return node;
    }

    #endregion

    #endregion
}
