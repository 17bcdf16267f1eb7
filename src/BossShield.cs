/*
 * Attaches a shield to an owner enemy and cycles it through closed, opening, open and collapsing
 * states. Init records the full scale and offset and starts the shield at zero size. Update
 * follows the owner. After each _delay seconds closed, it plays a looping open sound and grows the
 * shield. Damage counts only while fully open, and breaking the shield shrinks it back so the
 * cycle repeats. If the owner dies or is deactivated, the sound stops and the shield turns off.
 */
using UnityEngine;
using System.Collections;


public class BossShield : MonoBehaviour {

    [SerializeField]
    private float _baseHealth = 0f;
    [SerializeField]
    private float _delay = 0f;

    Vector3 _originalScale;
    Vector3 _originalOffset;

    EnemyController _owner;

    float _health = 0f;
    Vector3 _offset;

    bool _isEnabled = false;

    /// <summary>
    /// Stores the delegate passed to Init, with OnOwnerDeath added to it.
    /// </summary>
    private event EnemyController.OnDeathDelegate _onDeathEvent;
    AudioAction snd;

    private void OnEnable()
    {
        // Stops the looping shield sound when the player dies.
        RaceLogic.playerOnDie += SoundOff;
        _health = _baseHealth;
        _isEnabled = false;
        _isMoving = false;
        timeCounter = 0f;
    }

    private void OnDisable()
    {
        RaceLogic.playerOnDie -= SoundOff;
        if (_onDeathEvent != null)
        {
            _onDeathEvent -= OnOwnerDeath;
        }
       
    }

    void SoundOff()
    {
       if (snd != null)
        {
            snd.Stop();
        }
    }


    public void Init(EnemyController enemyController, Vector3 offset, EnemyController.OnDeathDelegate onDeath)
    {
        _originalScale = transform.localScale;
        _originalOffset = offset;
        _onDeathEvent = onDeath;
        _onDeathEvent += OnOwnerDeath;
        _owner = enemyController;
        _offset = offset;
        // The shield starts closed, and Update later grows it to _originalScale.
        transform.localScale = Vector3.zero;



    }

    void OnOwnerDeath()
    {
        StartCoroutine(Scale(true, true));
        if (snd != null)
        {
            snd.Stop();
        }
        gameObject.SetActive(false);
    }


    public void AddDamage(DamageInfo info) {
        TakeDamage(info.dmg);
    }


    private void OnCollisionEnter2D(Collision2D collision)
    {
      
    }


    void TakeDamage(float damage)
    {
        // Hits are ignored while the shield is closed or still scaling.
        if (!_isEnabled)
        {
            return;
        }
        _health -= damage;
        // The check is strictly below zero. For example, with base 10, two hits of 5 leave 0, and
        // a third hit is needed to break it.
        if (_health < 0)
        {
            StartCoroutine(Scale(false));
            snd.Stop();
        }
    }

    /// <summary>
    /// Over one second, grows the shield to its original scale and offset (fromBoss true) or
    /// shrinks it to zero. The death option leaves the offset alone and deactivates the object at
    /// the end. _isEnabled becomes fromBoss only after the animation finishes.
    /// </summary>
    IEnumerator Scale(bool fromBoss = false, bool death = false)
    {
        _isMoving = true;

        Vector3 start = transform.localScale;
        Vector3 startOffset = _offset;

        // This local shadows the field, so scaling does not disturb the reopen delay.
        float timeCounter = 0f;
        float speed = 1f;
        float lerp;

        while (timeCounter < speed)
        {
            timeCounter += Time.deltaTime;
            lerp = timeCounter / speed;

            transform.localScale = Vector3.Lerp(start, fromBoss ? _originalScale : Vector3.zero, lerp);
            if (!death)
            {
                _offset = Vector3.Lerp(startOffset, fromBoss ? _originalOffset : Vector3.zero, lerp);
            }
            yield return 0;
        }

        _isMoving = false;
        _isEnabled = fromBoss;
        if (death)
        {
            gameObject.SetActive(false);
        }
    }


    float timeCounter = 0f;
    bool _isMoving = false;
    // Update is called once per frame
    void Update() {

        // Checked every frame, so deactivating the owner removes the shield even without a death
        // event.
        if (!_owner.gameObject.activeSelf)
        {
            OnOwnerDeath();
        }


        // The delay counter advances only while the shield is fully closed.
        if (!_isEnabled && !_isMoving)
        {
          
            timeCounter += Time.deltaTime;
            if (timeCounter >= _delay)
            {
                snd = Audio.GetAction(Audio.Action.OnShieldOpen);
                snd.clips[0].loop = true;
                snd.InvokeAction();
                timeCounter = 0f;
                _health = _baseHealth;
                StartCoroutine(Scale(true));
            }
        }
        // _offset is animated by Scale, so the shield slides in and out relative to its owner.
        transform.position = _owner.transform.position + _offset;
    }
}
