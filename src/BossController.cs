/*
 * Runs a multi-stage boss whose stage index comes from saved progress and selects which child
 * enemy from Steps is active. On enable it resets health, blocks revives and boosters, and starts
 * SetSkin, which freezes a skin animation on the stage's frame, shows that stage's enemy and hooks
 * its death to Leave. Leave ends the encounter by raising the saved boss level and flying the boss
 * away, while Death ends the whole game after a kill. Every exit path calls OnRevive to undo
 * OnEnable's OffRevive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BossController : EnemyController {

    public GameObject Shield;
    public bool isTest;
    public Animation Anim;
    /// <summary>
    /// Cached by the SkinChanging property on first access.
    /// </summary>
    Animation skinChanging;
    bool isLeaving;
    /// <summary>
    /// Index into Steps; read from Progress.game.bossLevel, which is clamped to 0..3.
    /// </summary>
    public int Step;
    public List<EnemyController> Steps = new List<EnemyController>(); 

    Animation SkinChanging {
        get {
            if (skinChanging == null) {
                skinChanging = gameObject.GetComponent<Animation>();
            }
            return skinChanging;
        }
    }

    public delegate void OnDeathDelegate();
    public event OnDeathDelegate OnDeath;


    public void OnEnable() {
        // Test bosses keep the Step set in the inspector.
        if (!isTest) { 
            Step = Progress.game.bossLevel;
        }
        Health = maxHealth;
        isLeaving = false;
        LevelGenerator.SetLoopPattern(true);
        StartCoroutine(SetSkin(Step));
        RaceLogic.instance.isMainBoss = true;
        OffRevive();
    }


    public void OnDisable() {
        // Unsubscribes only when Step is a valid index into Steps, mirroring the Leave hook added
        // in SetSkin.
        if (Steps.Count >= Step + 1) {
            Steps[Step].OnDeath -= Leave;
        }
    }

    IEnumerator SetSkin(int stage) {
        if (SkinChanging != null) {
            // Setting time to the stage number and then speed to 0 freezes the skin animation at
            // that second. For example, stage 2 shows the frame at 2 seconds.
            SkinChanging.GetComponent<Animation>()["mainBossSkiner"].speed = 1f;
            SkinChanging.GetComponent<Animation>()["mainBossSkiner"].time = stage;
            SkinChanging.Play("mainBossSkiner");
            SkinChanging.GetComponent<Animation>()["mainBossSkiner"].speed = 0;
            for (int i = 0; i < Steps.Count; i++) {
                // Only the stage enemy is shown and subscribed, so its death alone triggers Leave.
                if (i == stage)
                {
                    if (Steps[i] != null)
                    {
                        Steps[i].gameObject.SetActive(true);
                        Steps[i].OnDeath += Leave;
                    }
                }
                else{
                    Steps[i].gameObject.SetActive(false);
                }
                EnemyGun[] gun = Steps[i].GetComponentsInChildren<EnemyGun>();
                foreach (EnemyGun g in gun)
                {
                    g.enabled = false;
                }
            }
            // All guns stay disabled for 5 seconds so the newly shown stage cannot fire at once.
            yield return new WaitForSeconds(5);
            for (int i = 0; i < Steps.Count; i++)
            {
                EnemyGun[] gun = Steps[i].GetComponentsInChildren<EnemyGun>();
                foreach (EnemyGun g in gun)
                {
                    g.enabled = true;
                }
            }

            Anim.Play("MainBosIdle_" + Step);
        }
    }

    void Update() {
        Move();
    }


    public void Move() {
        if (Body == null || isLeaving || Target == null) {
            return;
        }
        // Keeps the boss 65 units ahead of the target on x and keeps its own y. The two-argument
        // Vector3 sets z to 0.
        transform.position = new Vector3(Target.transform.position.x + 65f, transform.position.y);
    }


    public void Leave() {
        RaceLogic.instance.player.ShowShout(BobShouts.ShoutEvent.KillSentinel);
        // Hides the current stage enemy, then raises the saved level. For example, 1 becomes 2,
        // and 3 stays 3 because of the clamp.
        Steps[Step].gameObject.SetActive(false);
        LevelGenerator.SetLoopPattern(false);
        Progress.game.bossLevel = Mathf.Clamp(Progress.game.bossLevel + 1, 0, 3);
        StartCoroutine(Disable(2f));
        // Stops Move so the Disable drift is not overwritten.
        isLeaving = true;
        RaceLogic.instance.isMainBoss = false;
        Audio.PlayAction(Audio.Action.OnBobKillBoss);
        OnRevive();
    }


    public IEnumerator Disable(float time) {
        while(time > 0) {
            time -= Time.deltaTime;
            // Lerping toward a point 25 units above by deltaTime moves the boss about 25 units per
            // second. For example, at deltaTime 0.02 it rises 0.5 units per frame.
            transform.position = Vector3.Lerp(transform.position, transform.position + new Vector3(0,25), Time.deltaTime);
            yield return null;
        }
        gameObject.SetActive(false);
    }

    public void AddDamage(DamageInfo info) {
        // Direct damage counts only on the final stage (Step 3) and only while the shield object
        // is inactive.
        if ((Step < 3)||(Shield.activeSelf)) {
            return;
        }
        Health -= info.dmg;
        if (HealthBar != null) {
            HealthBar.Value = Health / maxHealth;
        }
        if (Health <= 0) {
            Death();
        }
    }


    public void OffRevive() {
        RaceLogic.instance.canRevive = false;
        RaceLogic.instance.canSpawnBoosters = false;
        RaceLogic.instance.CheckRevive();
    }

    public void OnRevive() {
        RaceLogic.instance.canRevive = true;
        RaceLogic.instance.canSpawnBoosters = true;
        RaceLogic.instance.CheckRevive();
    }

    public void Death() {
        RaceLogic.instance.player.ShowShout(BobShouts.ShoutEvent.KillSentinel);
        Pool.Animate(Pool.Name(Pool.Objects.Flaffy), transform.position);
        RaceLogic.Collect(CollectibleItem.Type.EnemyCoins, Price);
        Audio.PlayAction(DestroySound);
        Progress.game.bossLevel = Mathf.Clamp(Progress.game.bossLevel + 1, 0, 3);
        Audio.PlayAction(Audio.Action.OnBobKillBoss);
        LevelGenerator.SetLoopPattern(false);
        // OnDeath listeners run before EndGame and before deactivation.
        if (OnDeath != null) {
            OnDeath();
        }
        RaceLogic.instance.isMainBoss = false;
        RaceLogic.instance.EndGame();
        OnRevive();
        gameObject.SetActive(false);
    }
}
