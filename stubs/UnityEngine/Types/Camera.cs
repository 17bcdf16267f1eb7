// Stand-in for Unity's UnityEngine.Camera and RectTransformUtility: a plain orthographic screen <-> world mapping; nothing is drawn.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float? aspectSet;

        public float orthographicSize { get; set; } = 5f;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        public float aspect
        {
            get => aspectSet ?? (float)pixelWidth / pixelHeight;
            set => aspectSet = value;
        }

        // The first enabled camera tagged "MainCamera", else the first camera.
        public static Camera main
        {
            get
            {
                var all = FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
                // With no camera tagged MainCamera this falls back to the first enabled one; Unity
                // returns null.
                return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
            }
        }

        Vector3 Eye => transform.position;

        public Vector3 WorldToViewportPoint(Vector3 p) =>
            new Vector3((p.x - Eye.x) / (2f * orthographicSize * aspect) + 0.5f, (p.y - Eye.y) / (2f * orthographicSize) + 0.5f, p.z - Eye.z);

        public Vector3 ViewportToWorldPoint(Vector3 v) =>
            new Vector3(Eye.x + (v.x - 0.5f) * 2f * orthographicSize * aspect, Eye.y + (v.y - 0.5f) * 2f * orthographicSize, Eye.z + v.z);

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = WorldToViewportPoint(p);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s) =>
            ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z));
    }

    public static class RectTransformUtility
    {
        // With no camera (overlay canvas) a world position is a screen position.
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) =>
            cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = screenPoint;
            if (cam != null) world = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z - cam.transform.position.z));
            else world.z = rect.position.z;
            localPoint = rect.InverseTransformPoint(world);
            // Always true here; Unity gives false when the screen ray misses the rectangle's
            // plane.
            return true;
        }
    }
}
