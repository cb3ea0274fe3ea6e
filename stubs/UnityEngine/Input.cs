// Stand-in for Unity's Input (touches, mouse, keys, location), fed by the host between frames (engine not available here).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { Escape = 27 }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public float deltaTime;
        public int tapCount;
        public TouchPhase phase;
        public Touch(int fingerId, Vector2 position, TouchPhase phase, int tapCount)
        {
            this.fingerId = fingerId; this.position = position; this.phase = phase; this.tapCount = tapCount;
            deltaPosition = Vector2.zero; deltaTime = 0f;
        }
    }

    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

    public struct LocationInfo
    {
        public float latitude, longitude, altitude, horizontalAccuracy;
        public double timestamp;
    }

    public class LocationService
    {
        public bool isEnabledByUser { get { return false; } }
        public LocationServiceStatus status { get; private set; }
        public LocationInfo lastData { get { return new LocationInfo(); } }
        // Location is not enabled by the user here: starting it fails, as on a phone with location off.
        public void Start() { status = LocationServiceStatus.Failed; }
        public void Stop() { status = LocationServiceStatus.Stopped; }
    }

    public static class Input
    {
        static Touch[] touches_ = new Touch[0];
        static float touch_time_;
        static Vector3 mouse_position_;
        static bool mouse_held_, mouse_down_, mouse_up_;
        static readonly HashSet<KeyCode> keys_down_ = new HashSet<KeyCode>();
        static readonly LocationService location_ = new LocationService();

        public static Touch[] touches { get { return (Touch[])touches_.Clone(); } }
        public static int touchCount { get { return touches_.Length; } }
        public static Touch GetTouch(int index) { return touches_[index]; }
        public static Vector3 mousePosition { get { return mouse_position_; } }
        public static bool GetMouseButton(int button) { return button == 0 && mouse_held_; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouse_down_; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouse_up_; }
        public static bool GetKeyDown(KeyCode key) { return keys_down_.Contains(key); }
        public static LocationService location { get { return location_; } }

        // Host: the touches of the next frame. A Began touch is Began for one frame, then Stationary while held; Ended/Canceled go away after one frame.
        public static void SetTouches(params Touch[] touches)
        {
            var next = new Touch[touches.Length];
            for (int i = 0; i < touches.Length; i++)
            {
                Touch t = touches[i];
                foreach (Touch old in touches_)
                    if (old.fingerId == t.fingerId && t.phase != TouchPhase.Began)
                    {
                        t.deltaPosition = t.position - old.position;
                        t.deltaTime = Time.realtimeSinceStartup - touch_time_;
                    }
                next[i] = t;
            }
            touches_ = next;
            touch_time_ = Time.realtimeSinceStartup;
        }

        // Host: the mouse position and whether the left button is held; presses and releases show for one frame.
        public static void SetMouse(Vector3 position, bool buttonDown)
        {
            mouse_position_ = position;
            if (buttonDown && !mouse_held_) mouse_down_ = true;
            if (!buttonDown && mouse_held_) mouse_up_ = true;
            mouse_held_ = buttonDown;
        }

        // Host: GetKeyDown(key) answers true during the next frame only.
        public static void PressKey(KeyCode key) { keys_down_.Add(key); }

        internal static void EndFrame()
        {
            var held = new List<Touch>();
            foreach (Touch t in touches_)
            {
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) continue;
                Touch h = t;
                h.phase = TouchPhase.Stationary;
                h.deltaPosition = Vector2.zero;
                held.Add(h);
            }
            touches_ = held.ToArray();
            mouse_down_ = mouse_up_ = false;
            keys_down_.Clear();
        }
    }
}
