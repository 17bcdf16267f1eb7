/*
 * Camera follow behind a lazily found singleton. StartFollow binds the offset and zoom helpers to
 * the target and the main camera. LateUpdate runs zoom, offset and shake after movement each
 * frame. Stop disables offset and zoom but leaves shake running.
 */
using UnityEngine;

public class CarFollow : FollowSystem {
    public static CarFollow p_instance;
    public static CarFollow instance {
        get { 
            // The result is found on first access and cached; a null or destroyed cache triggers a
            // new scene search.
            if (p_instance == null) {
                p_instance = FindObjectOfType<CarFollow>();
            }
            return p_instance;
        }
    }

    public Transform car;
    public Offset offset = new Offset();
    public Zoom zoom = new Zoom();
    public Shake shake = new Shake();

    public void StartFollow(Transform car) {
        offset.Start (car, Camera.main);
        zoom.Start (car, Camera.main);
    }

    public void LateUpdate() {
        zoom.ZoomTool();
        offset.OffsetTool();
        shake.ShakeTool();
    }

    public void Stop() {
        offset.Enabled = false;
        zoom.Enabled = false;
    }
}
