using UnityEngine;

/// <summary>
/// Keeps the camera on the target. Once the target moves at ActivateSpeed or faster, the view
/// slides ahead of it by up to xOffsetMax of half the view width.
/// </summary>
[System.Serializable]
public class Offset
{
    public bool Enabled = true;
    public float xOffsetMax = 0.5f;
    public float ActivateSpeed = 10f;

    private Transform _target;
    private Rigidbody2D _body;
    private Camera _camera;
    private float _offset;

    public void Start(Transform target, Camera camera)
    {
        _target = target;
        _body = target.GetComponentInParent<Rigidbody2D>();
        _camera = camera;
        Enabled = true;
    }

    public void OffsetTool()
    {
        if (!Enabled || _target == null)
            return;

        float speed = _body != null ? _body.velocity.x : 0;
        float aim = speed >= ActivateSpeed ? xOffsetMax * _camera.orthographicSize * _camera.aspect : 0;
        _offset = Mathf.Lerp(_offset, aim, Time.deltaTime);
        var position = _target.position;
        _camera.transform.position = new Vector3(position.x + _offset, position.y, _camera.transform.position.z);
    }
}
