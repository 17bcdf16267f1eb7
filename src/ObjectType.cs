/*
 * Spawns scraps when the GameObject it sits on dies, and chooses which death event to listen to
 * from objectType. Car objects use CarController.OnDie and also play a red explosion. Enemies use
 * EnemyController.OnDeath, or BossController.OnDeath when no EnemyController is present. Other
 * types subscribe to nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectType : MonoBehaviour
{
    public enum Type
    {
        Default = 0,
        Sprite = 1,
        Object = 2,
        Collectible = 3,
        Enemy = 4,
        Trigger = 5,
        Car = 6,
        OtherPrefab = 7,
    }

    public Type objectType;

    CarController cc;
    EnemyController ec;
    BossController ebc;

    [HideInInspector]
    public List<string> scrapList = new List<string>();
    public List<string> bossScraps = new List<string>();

    /// <summary>
    /// Handlers are subscribed on each enable and removed in OnDisable, so a pooled object that is
    /// toggled on and off keeps a single handler.
    /// </summary>
    void OnEnable()
    {
        if(objectType == Type.Car)
        {
            cc = gameObject.GetComponent<CarController>();
            if(cc != null)
            {
                cc.OnDie += cc_OnDie;
            }
        }
        else if (objectType == Type.Enemy)
        {
            ec = gameObject.GetComponent<EnemyController>();
            if(ec != null)
            {
                ec.OnDeath += ec_OnDeath;
            }
            else
            {
                ebc = gameObject.GetComponent<BossController>();
                if (ebc != null)
                {
                    ebc.OnDeath += ec_OnDeath;
                }
            }
        }
    }

    void OnDisable()
    {
        // Checks every cached reference rather than objectType, and references from earlier
        // enables stay set.
        if (cc != null)
        {
            cc.OnDie -= cc_OnDie;
        }
        if (ec != null)
        {
            ec.OnDeath -= ec_OnDeath;
        }
        if (ebc != null)
        {
            ebc.OnDeath -= ec_OnDeath;
        }
    }

    void cc_OnDie()
    {
        PoolScrapsDynamic.SpawnScrapsWithForce(transform.position, scrapList.ToArray());
        Pool.Animate(Pool.Particles.explosionRed, transform.position, null);
    }

    void ec_OnDeath()
    {
        PoolScrapsDynamic.SpawnScrapsWithForce(transform.position, scrapList.ToArray());
    }
}
