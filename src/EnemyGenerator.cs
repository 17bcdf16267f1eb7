using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pools enemies by name from the scene's enemy templates (EnemyHolder). It must be set up through
/// InitCustom, because the base Init only logs an error.
/// </summary>
public class EnemyGenerator : GeneratorBase<GameNode.EnemyNode, EnemyGenerator.Enemy>
{
    Dictionary<string, EnemyController> templates = new Dictionary<string, EnemyController>();
    Dictionary<string, Stack<Enemy>> freeEnemies = new Dictionary<string, Stack<Enemy>>();

    public override void Init(Transform parent, Object instance, Camera followCamera, float distance, int stackLength)
    {
        Debug.LogError("Don't use this initialization. Use InitCustom()");
    }

    /// <summary>
    /// Each template gets its own pool, keyed by the template's name; a pool grows when the level
    /// asks for more enemies of its kind than are free.
    /// </summary>
    public void InitCustom(Transform parent, Camera followCamera, float distance, int stackLength, EnemyController[] enemies)
    {
        this.followCamera = followCamera;
        parentTransform = parent;
        this.distance = distance;

        foreach (var enemy in enemies)
        {
            templates[enemy.gameObject.name] = enemy;
            freeEnemies[enemy.gameObject.name] = new Stack<Enemy>();
        }
    }

    /// <summary>
    /// On revive the helicopter clears the way: every active enemy of these kinds dies, and bosses
    /// retreat until the car is back.
    /// </summary>
    public void EnemyesEvents(EnemyController[] enemies)
    {
        var names = new List<string>();
        foreach (var enemy in enemies)
            names.Add(enemy.gameObject.name);

        RaceLogic.instance.reviveEvent += () =>
        {
            foreach (var enemy in activeNodes.ToArray())
            {
                if (names.Contains(enemy.name))
                    enemy.controller.DeathFromHelicopter();
            }
        };
    }

    /// <summary>
    /// Not used by this generator: enemies are taken from the pool of their own name.
    /// </summary>
    protected override Enemy GetFreeObject()
    {
        return null;
    }

    Enemy GetFreeEnemy(string name)
    {
        if (freeEnemies[name].Count == 0)
        {
            GameObject temp = (GameObject)GameObject.Instantiate(templates[name].gameObject);
            temp.SetActive(false);
            temp.transform.parent = parentTransform;
            temp.name = name;
            freeEnemies[name].Push(new Enemy(temp, name));
        }

        return freeEnemies[name].Pop();
    }

    protected override Enemy SpawnNode(GameNode.EnemyNode xml)
    {
        Enemy temp = GetFreeEnemy(xml.name);
        temp.node = xml;
        temp.gameObject.transform.position = new Vector3(xml.position.x, xml.position.y);
        temp.gameObject.transform.eulerAngles = Vector3.forward * xml.rotation;

        // OnEnable applies the multipliers, so they are set before the enemy is switched on.
        temp.controller.HealthMultiplier = xml.healthMultipl;
        temp.controller.DamageMultiplier = xml.damageMultipl;
        // A boss follows the driver once he comes near.
        if (temp.controller.Type == EnemyController.enemyType.bossEnemy && RaceLogic.instance.player != null)
            temp.controller.Target = RaceLogic.instance.player.transform;

        temp.gameObject.SetActive(true);
        return temp;
    }

    public override void Restart(List<GameNode.EnemyNode> list)
    {
        rStack.Clear();
        while (activeNodes.Count > 0)
            RemoveObject(activeNodes[0]);

        for (int i = list.Count - 1; i >= 0; i--)
        {
            rStack.Push(list[i]);
        }
    }

    protected override void RemoveObject(Enemy node)
    {
        node.gameObject.SetActive(false);
        freeEnemies[node.name].Push(node);
        activeNodes.Remove(node);
    }

    protected override void PushToRight(Enemy node)
    {
        node.gameObject.SetActive(false);
        activeNodes.Remove(node);
        freeEnemies[node.name].Push(node);
        rStack.Push(node.node);
    }

    public class Enemy : IANode
    {
        public string name;
        public GameNode.EnemyNode node;
        public EnemyController controller;
        public GameObject gameObject { get; set; }

        public Enemy(GameObject go, string p_name)
        {
            gameObject = go;
            name = p_name;
            controller = go.GetComponent<EnemyController>();
        }
    }
}
