/*
 * A lightning bolt deals its skill damage to the target at once in Init, then follows the cloud's
 * spawn point each frame and deactivates after its animator's first layer passes 90% of the
 * current state.
 */
using UnityEngine;

public class StormLighting : MonoBehaviour
{

    [SerializeField] private float _damage;

    [SerializeField] private Animator _animator;

    private StormCloud _owner;
    private Transform _target;
    private Transform _anchorPoint;
    private DamageInfo _info = new DamageInfo();
    bool isInited = false;


    private void OnEnable()
    {
        _info._type = DamageInfo.Type.skill;
    }

    void Update()
    {
        // Until Init supplies the anchor, Update does nothing, so no null anchor is read.
        if (!isInited)
            return;

        transform.position = _anchorPoint.position;
        if (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.9f)
        {
            gameObject.SetActive(false);
        }
    }

    public void Init(StormCloud stormCloud, GameObject target, Transform lightingSpawnPoint)
    {
        isInited = true;
        _owner = stormCloud;
        _anchorPoint = lightingSpawnPoint;
        // The damage value is copied at each strike, just before the message is sent.
        _info.dmg = _damage;
        target.transform.SendMessageUpwards("AddDamage", _info, SendMessageOptions.DontRequireReceiver);
    }
}
