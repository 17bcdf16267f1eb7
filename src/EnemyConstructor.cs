/*
 * Picks one enemy variant among its children by GameObject name. On enable it activates the child
 * named Name, resets that child's local position, stores it as controller, and hides the other
 * children. Awake initialises every EnemyGun below it, including inactive ones. Start hooks the
 * revive event so a revive calls Death(false) on the chosen enemy.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class EnemyConstructor : MonoBehaviour {

    public EnemyController controller;

    List<EnemyController> _childs = new List<EnemyController>();
    List<EnemyController> Childs {
        get {
            // The list is filled on first use from direct children. Children without an
            // EnemyController add null entries, which OnEnable skips.
            if (_childs.Count == 0)
            {
                for (int i = 0; i < transform.childCount; i++)
                {
                    _childs.Add(transform.GetChild(i).gameObject.GetComponent<EnemyController>());

                }
            }
            return _childs;
        }
    }


    public string Name = "Dcr_Enemy_01";

    private void Awake()
    {
        Init();
    }

    public void Start()
    {
       RaceLogic.instance.reviveEvent += DestroyEnemy;
    }

    public void DestroyEnemy()
    {
        if (controller!= null)
        {
            controller.Death(false);
        }
    }


    void Init() {
        List<EnemyGun> guns = new List<EnemyGun>();

        // Passing true includes guns on inactive children, so hidden variants are initialised too.
        guns = gameObject.GetComponentsInChildren<EnemyGun>(true).ToList();


        for (int i = 0; i < guns.Count; i++)
        {
            guns[i].Init();
        }
    }

    private void OnEnable()
    {
        for (int i = 0; i < Childs.Count; i++) {
            if (Childs[i] == null) continue;
            if (Childs[i].name == Name)
            {
                Childs[i].gameObject.SetActive(true);
                Childs[i].transform.localPosition = Vector2.zero;
                controller = Childs[i];
            } else {
                Childs[i].gameObject.SetActive(false); 
            }
        }
    }
}
