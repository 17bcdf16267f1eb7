using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A parallax layer under the camera: each decor part keeps up with the camera at its own speed,
/// 1 staying in view (far away) and 0 staying with the world.
/// </summary>
public class ParallaxTest : MonoBehaviour
{
    [System.Serializable]
    public class DecorPart
    {
        public Transform decor;
        public float speed;
    }

    public List<DecorPart> parts = new List<DecorPart>();

    private Transform _camera;
    private float _lastX;

    void OnEnable()
    {
        _camera = Camera.main.transform;
        _lastX = _camera.position.x;
    }

    void LateUpdate()
    {
        float dx = _camera.position.x - _lastX;
        _lastX = _camera.position.x;
        foreach (var part in parts)
            part.decor.position -= Vector3.right * dx * (1 - part.speed);
    }
}
