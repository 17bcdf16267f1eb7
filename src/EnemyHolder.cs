/*
 * Keeps a public list of enemy controllers that can be edited in the Inspector.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyHolder : MonoBehaviour
{

    public List<EnemyController> allEnemies = new List<EnemyController>();

}
