// Stand-in for Unity's UnityEngine.Input: no device; keys and touches read as untouched unless the host presses/touches through EngineLoop.
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Answers key and touch queries from EngineLoop; GetKeyDown checks the same set as GetKey, not
    /// just the press frame as Unity does, and GetAxis always returns 0.
    /// </summary>
    public enum TouchPhase { Began = 0, Moved = 1 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        Escape = 27,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7,
        I = 105, J, K, L, M, N, O, R = 114, T = 116, Y = 121,
        F1 = 282, F2, F3, F4, F5, F6, F7,
    }

    public static class Input
    {
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;

        public static bool GetKey(KeyCode key) { return EngineLoop.keysDown.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return EngineLoop.keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return EngineLoop.keysUp.Contains(key); }

        public static bool GetMouseButton(int button) { return button == 0 && touchCount > 0; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && touchCount > 0; }
        public static Vector3 mousePosition { get { return EngineLoop.mousePosition; } }

        public static float GetAxis(string axisName) { return 0f; }
        public static float GetAxisRaw(string axisName) { return 0f; }

        public static int touchCount { get { return EngineLoop.touches.Length; } }
        public static Touch[] touches { get { return EngineLoop.touches.ToArray(); } }
        public static Touch GetTouch(int index) { return EngineLoop.touches[index]; }
    }
}
