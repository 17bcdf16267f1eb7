using UnityEngine;

/// <summary>
/// Base of the follow cameras. Their parts (Zoom here, Offset, Shake) are plain objects that the
/// camera updates every frame.
/// </summary>
public class FollowSystem : MonoBehaviour
{
    /// <summary>Eases the camera's size toward ZoomOnSpeed.</summary>
    [System.Serializable]
    public class Zoom
    {
        public bool Enabled = true;
        public float ZoomOnSpeed = 30f;

        private Camera _camera;

        public void Start(Transform target, Camera camera)
        {
            _camera = camera;
            Enabled = true;
        }

        public void ZoomTool()
        {
            if (!Enabled || _camera == null)
                return;
            _camera.orthographicSize = Mathf.Lerp(_camera.orthographicSize, ZoomOnSpeed, Time.deltaTime);
        }
    }
}
