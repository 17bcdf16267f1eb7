// Stand-in for Unity's UnityEngine.Input: no device; keys and touches read as untouched unless the host presses/touches through EngineLoop.
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Mouse0 = 323, Mouse1, Mouse2,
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

        public static float GetAxis(string axisName) { return EngineLoop.Axis(axisName); }
        public static float GetAxisRaw(string axisName) { return EngineLoop.Axis(axisName); }

        public static int touchCount { get { return EngineLoop.touches.Length; } }
        public static Touch[] touches { get { return EngineLoop.touches.ToArray(); } }
        public static Touch GetTouch(int index) { return EngineLoop.touches[index]; }
    }
}
