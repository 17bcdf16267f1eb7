/*
 * Drifts its object each frame by a fixed 0.2-unit step along a randomly chosen direction; it
 * stays still until Init sets that direction.
 */
using UnityEngine;

public class HiddenParticleItem : MonoBehaviour
{
    public void Init()
    {
        int directionX = UnityEngine.Random.Range(-1, 1);
        int directionY = UnityEngine.Random.Range(-1, 1);

        _directionVector = new Vector2(directionX, directionY);
        _speed = 0.2f;
    }
    private Vector2 _directionVector;
    private float _speed;
    private void Update()
    {
        transform.Translate(_directionVector * _speed);
    }
}
