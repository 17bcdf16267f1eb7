/*
 * Spawns a pooled boss shock bullet every delay seconds, alternating between two offsets from this
 * object.
 */
using UnityEngine;

public class ShockBulletsGun : MonoBehaviour
{
    public float delay;
    public Vector3 firstOffset;
    public Vector3 secondOffset;

    private int _currentType;
    private float _timer;

    void OnEnable()
    {
        _currentType = 0;
        _timer = 0;
    }

    void Update()
    {
        _timer += Time.deltaTime;

        if (_timer > delay)
        {
            SpawnBullet();
            // Toggles 0, 1, 0, and so on, so shots alternate between firstOffset and secondOffset.
            _currentType = (_currentType + 1) % 2;
            // Resetting to zero drops any time past delay, so each interval runs slightly longer
            // than delay.
            _timer = 0;
        }
    }

    void SpawnBullet()
    {
        var offset = (_currentType == 0) ? firstOffset : secondOffset;
        var obj = Pool.Animate(Pool.Name(Pool.Objects.BossShockBullet), transform.position + offset);
        obj.transform.position = transform.position + offset;

        var bullet = obj.GetComponent<BossShockBullet>();

        // Throws if the pooled object has no BossShockBullet component.
        if (bullet == null)
        {
            throw new System.Exception("No Shock Bullet");
        }
    }
}
