// Stand-in for UnityEngine.Input: the mouse (while fingers are down, the first one plays it), keys and touches as the host sets them, seen by the game frame by frame (the *Down/*Up answers hold for the one frame after a change), and the OnMouse* messages sent each frame to the collider under the mouse through Camera.main.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode { Escape = 27, S = 115 }
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        // What the host has set for one frame; a later change of the same thing starts the next frame's state.
        private class State
        {
            public Vector3 mouse;
            public bool button;
            public HashSet<KeyCode> keys = new HashSet<KeyCode>();
            public Touch[] touches = new Touch[0];
            public bool mouseSet, touchesSet;
            public HashSet<KeyCode> keysSet = new HashSet<KeyCode>();

            public State Next() { return new State { mouse = mouse, button = button, keys = new HashSet<KeyCode>(keys), touches = touches }; }
        }

        private static readonly Queue<State> pending = new Queue<State>();
        private static State host = new State(), frame = new State();
        private static bool buttonDown, buttonUp;
        private static HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        private static Touch[] touches = new Touch[0];
        private static int resetFrame = -1;
        private static GameObject hover, pressed;

        static Input()
        {
            EngineHost.FrameStarting += NextFrame;
            EngineHost.Resetting += () =>
            {
                pending.Clear();
                host = new State(); frame = new State();
                buttonDown = buttonUp = false;
                keysDown.Clear(); keysUp.Clear();
                touches = new Touch[0];
                resetFrame = -1;
                hover = pressed = null;
                multiTouchEnabled = true;
            };
        }

        /// <summary>Stand-in only: the mouse position in pixels and whether the left button is held.</summary>
        public static void SetMouse(Vector3 position, bool down)
        {
            var s = Pending(p => p.mouseSet);
            s.mouse = position; s.button = down; s.mouseSet = true;
        }

        /// <summary>Stand-in only: whether a key is held.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            var s = Pending(p => p.keysSet.Contains(key));
            if (down) s.keys.Add(key); else s.keys.Remove(key);
            s.keysSet.Add(key);
        }

        /// <summary>Stand-in only: the fingers on the screen (fingerId and position); the phases come from the frames before.</summary>
        public static void SetTouches(params Touch[] fingers)
        {
            var s = Pending(p => p.touchesSet);
            s.touches = fingers == null ? new Touch[0] : (Touch[])fingers.Clone();
            s.touchesSet = true;
        }

        private static State Pending(System.Func<State, bool> alreadySet)
        {
            if (pending.Count == 0 || alreadySet(pending.Last())) pending.Enqueue((pending.Count == 0 ? host : pending.Last()).Next());
            return pending.Last();
        }

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get { return frame.mouse; } }
        public static int touchCount { get { return touches.Length; } }

        public static Touch GetTouch(int index) { return touches[index]; }

        // Only the left button is set by the host; the others are never held.
        public static bool GetMouseButton(int button) { return Live() && button == 0 && frame.button; }
        public static bool GetMouseButtonDown(int button) { return Live() && button == 0 && buttonDown; }
        public static bool GetMouseButtonUp(int button) { return Live() && button == 0 && buttonUp; }
        public static bool GetKeyDown(KeyCode key) { return Live() && keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return Live() && keysUp.Contains(key); }

        // Until the next frame every button and key reads as released.
        public static void ResetInputAxes() { resetFrame = Time.frameCount; }

        private static bool Live() { return resetFrame != Time.frameCount; }

        private static void NextFrame()
        {
            var prev = frame;
            if (pending.Count > 0) host = pending.Dequeue();
            frame = host;
            // As Unity's simulateMouseWithTouches on a touch device: the mouse is held at the first finger, and stays where it was lifted.
            if (frame.touches.Length > 0) { frame.mouse = frame.touches[0].position; frame.button = true; }
            else if (prev.touches.Length > 0 && !frame.mouseSet) { frame.mouse = prev.mouse; frame.button = false; }
            buttonDown = frame.button && !prev.button;
            buttonUp = !frame.button && prev.button;
            keysDown = new HashSet<KeyCode>(frame.keys.Except(prev.keys));
            keysUp = new HashSet<KeyCode>(prev.keys.Except(frame.keys));
            var list = new List<Touch>();
            foreach (var f in frame.touches)
            {
                var before = prev.touches.Where(p => p.fingerId == f.fingerId).ToArray();
                var t = f;
                t.phase = before.Length == 0 ? TouchPhase.Began : before[0].position == f.position ? TouchPhase.Stationary : TouchPhase.Moved;
                list.Add(t);
            }
            foreach (var p in prev.touches)
                if (!frame.touches.Any(f => f.fingerId == p.fingerId)) { var t = p; t.phase = TouchPhase.Ended; list.Add(t); }
            touches = multiTouchEnabled ? list.ToArray() : list.Take(1).ToArray();
            SendMouseEvents();
        }

        // As the engine does before Update: press, drag and release go to the object pressed, then enter, over and exit follow the pointer.
        private static void SendMouseEvents()
        {
            var hit = UnderMouse();
            if (buttonDown)
            {
                pressed = hit;
                Send(pressed, "OnMouseDown");
            }
            else if (frame.button) Send(pressed, "OnMouseDrag");
            if (buttonUp)
            {
                Send(pressed, "OnMouseUp");
                if (pressed != null && hit == pressed) Send(pressed, "OnMouseUpAsButton");
                pressed = null;
            }
            if (hit != hover)
            {
                Send(hover, "OnMouseExit");
                hover = hit;
                Send(hover, "OnMouseEnter");
            }
            Send(hover, "OnMouseOver");
        }

        private static void Send(GameObject target, string message)
        {
            if (target != null) target.SendMessage(message, null, SendMessageOptions.DontRequireReceiver);
        }

        // The nearest 3D or 2D collider under the mouse, on the layers the main camera sees (not Ignore Raycast).
        private static GameObject UnderMouse()
        {
            var cam = Camera.main;
            if (cam == null || !cam.pixelRect.Contains(frame.mouse)) return null;
            var ray = cam.ScreenPointToRay(frame.mouse);
            var mask = cam.cullingMask & Physics.DefaultRaycastLayers;
            var distance = cam.farClipPlane - cam.nearClipPlane;
            GameObject found = null;
            var best = float.PositiveInfinity;
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, distance, mask)) { found = hit.collider.gameObject; best = hit.distance; }
            var hit2D = Physics2D.GetRayIntersection(ray, distance, mask);
            if (hit2D.collider != null && hit2D.distance < best) found = hit2D.collider.gameObject;
            return found;
        }
    }
}
