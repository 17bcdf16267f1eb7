/*
 * Drives an enemy stress-test scene. Buttons add enemies five at a time, clear them, or toggle
 * Player-tagged targets on and off. Delays reported through the static DelayEvent events of
 * EnemyController and EnemyGun are summed over each frame. LateUpdate shows that frame's sum,
 * keeps the largest sum seen, and resets the sum. Enemies are created lazily and reused: lowering
 * the count only deactivates the extras, and raising it reactivates existing ones before creating
 * new ones.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class EnemySceneController : MonoBehaviour
{
    public GameObject Cage;
    private List<GameObject> Cages = new List<GameObject>();

    public Camera MainCam;

    public EnemyHolder holder;

    List<EnemyController> Enemyes = new List<EnemyController>();
    List<GameObject> Targets = new List<GameObject>();
    int enemyNum = 0;

    bool enemyFire = false;

    public Text fire;

    public Text currentDelay;
    float currentDelayNum;
    public Text biggestDelay;
    float biggestDelayNum;


    void Start()
    {
        EnemyController.DelayEvent += AddDelay;
        EnemyGun.DelayEvent += AddDelay;
        FindCages();
        SetEnemyFire(false);
    }

    public void AddEnemyes()
    {
        SetEnemyes(enemyNum + 5);
    }

    public void ClearEnemyes()
    {
        SetEnemyes(0);
        // Clearing also resets the peak reading, so a new test starts from zero.
        biggestDelay.text = "0";
        biggestDelayNum = 0f;
    }

    public void Fire()
    {
        enemyFire = !enemyFire;
        SetEnemyFire(enemyFire);

        if (fire != null)
        {
            fire.text = enemyFire ? "On" : "Off";
        }
    }

    public void FindCages()
    {
        // Object-tagged objects are spawn points; enemy i is placed at Cages[i], so there must be
        // at least as many cages as enemies.
        Cages = GameObject.FindGameObjectsWithTag("Object").ToList();
        Targets = GameObject.FindGameObjectsWithTag("Player").ToList();
    }

    public void SetEnemyes(int count)
    {
        // Example: at enemyNum 5, AddEnemyes asks for 10, so indices 5 to 9 are created or
        // reactivated. After ClearEnemyes, the next AddEnemyes reuses entries 0 to 4.
        count = Mathf.Clamp(count, 0, 159);

        if (count > enemyNum)
        {
            for (int i = enemyNum; i < count; i++)
            {
                // The list grows one entry per step while i rises by one, so Add always lands at
                // index i.
                if (Enemyes.Count < i + 1)
                {
                    GameObject obj = Instantiate(holder.allEnemies[Random.Range(0, holder.allEnemies.Count)].gameObject);
                    Enemyes.Add(obj.GetComponent<EnemyController>());
                    Enemyes[i].transform.position = Cages[i].transform.position;
                    Enemyes[i].gameObject.SetActive(true);
                }
                else
                {
                    Enemyes[i].gameObject.SetActive(true);
                }
            }
        }
        else if (count < enemyNum)
        {
            // Surplus enemies stay in the list, inactive, for later reuse.
            for (int i = count; i < enemyNum; i++)
            {
                Enemyes[i].gameObject.SetActive(false);
            }
        }

        enemyNum = count;
    }

    public void SetEnemyFire(bool enable)
    {
        for (int i = 0; i < Targets.Count; i++)
        {
            Targets[i].SetActive(enable);
        }
    }

    public void LateUpdate()
    {
        // Shows the summed value times 1000 to three decimals; for example, 0.0025 is shown as
        // 2.500.
        currentDelay.text = string.Format("{0:F3}", (currentDelayNum * 1000f));

        if (currentDelayNum > biggestDelayNum)
        {
            biggestDelayNum = currentDelayNum;
            biggestDelay.text = string.Format("{0:F3}", (biggestDelayNum * 1000f));
        }

        // Resetting here means the next frame shows only what is reported during that frame.
        currentDelayNum = 0f;
    }

    public void AddDelay(float ms)
    {
        currentDelayNum += ms;
    }
}
