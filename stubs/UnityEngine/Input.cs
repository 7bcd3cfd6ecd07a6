// Stand-in for Unity's Input (mouse, keys, touches set by the host each frame).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    public static class Input
    {
        private static Vector3 _mousePosition;
        private static bool _mouseDown;
        private static bool _mouseUp;
        private static readonly List<KeyCode> _keysDown = new List<KeyCode>();
        private static readonly List<Touch> _touches = new List<Touch>();

        // The setter is stand-in only.
        public static Vector3 mousePosition
        {
            get => _mousePosition;
            set => _mousePosition = value;
        }

        public static int touchCount => _touches.Count;

        public static Touch GetTouch(int index) => _touches[index];

        // Only button 0 (the touch/left button) is played by the host.
        public static bool GetMouseButtonDown(int button) => button == 0 && _mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && _mouseUp;
        public static bool GetKeyDown(KeyCode key) => _keysDown.Contains(key);

        // Stand-in only: the host's side. Down/up flags, keys and touches last until the end of the frame.
        public static void PressMouse(Vector3 pos)
        {
            _mousePosition = pos;
            _mouseDown = true;
        }

        public static void PressKey(KeyCode key) => _keysDown.Add(key);

        public static void SetTouches(params Touch[] touches)
        {
            _touches.Clear();
            _touches.AddRange(touches);
        }

        internal static void EndFrame()
        {
            _mouseDown = false;
            _mouseUp = false;
            _keysDown.Clear();
            _touches.Clear();
        }
    }
}
