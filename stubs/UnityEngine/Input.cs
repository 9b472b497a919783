// Stand-in for Unity: keyboard, mouse and wheel input, set by Play's action reader before each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Period, Comma, Minus,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0, Mouse1, Mouse2
    }

    public static partial class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> heldBefore = new HashSet<KeyCode>();
        static HashSet<KeyCode> heldThisFrame = new HashSet<KeyCode>();
        static Vector3? mouseWorld;
        static float scroll, scrollThisFrame;

        public static void SetKey(KeyCode key, bool down) { if (down) held.Add(key); else held.Remove(key); }
        public static void SetMouseButton(int button, bool down) { SetKey(KeyCode.Mouse0 + button, down); }
        public static void SetMouseWorld(Vector3? point) { mouseWorld = point; }
        public static void SetScroll(float delta) { scroll = delta; }

        internal static void Reset() { held.Clear(); heldBefore.Clear(); heldThisFrame.Clear(); mouseWorld = null; scroll = scrollThisFrame = 0; }

        internal static void BeginFrame()
        {
            heldThisFrame = new HashSet<KeyCode>(held);
            scrollThisFrame = scroll;
            scroll = 0;
        }

        internal static void EndFrame() { heldBefore = heldThisFrame; }

        public static bool GetKey(KeyCode key) { return heldThisFrame.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return heldThisFrame.Contains(key) && !heldBefore.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !heldThisFrame.Contains(key) && heldBefore.Contains(key); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
        public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }

        /// <summary>
        /// Names match KeyCode members ignoring case, and single digits map to Alpha keys; an
        /// unknown name gives None and so false, while Unity throws ArgumentException and uses
        /// names such as "left shift".
        /// </summary>
        static KeyCode KeyFromName(string name)
        {
            if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
            return System.Enum.TryParse(name, true, out KeyCode k) ? k : KeyCode.None;
        }

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        public static bool anyKeyDown
        {
            get
            {
                foreach (var k in heldThisFrame) if (!heldBefore.Contains(k)) return true;
                return false;
            }
        }

        public static bool anyKey { get { return heldThisFrame.Count > 0; } }

        public static Vector2 mouseScrollDelta { get { return new Vector2(0, scrollThisFrame); } }

        /// <summary> Screen pixels of the world point set by the action reader, seen through the main camera. </summary>
        public static Vector3 mousePosition
        {
            get
            {
                var cam = Camera.main;
                if (cam == null) return new Vector3(Camera.ScreenWidth / 2f, Camera.ScreenHeight / 2f, 0);
                if (mouseWorld == null) return new Vector3(cam.pixelWidth / 2f, cam.pixelHeight / 2f, 0);
                var screen = cam.WorldToScreenPoint(mouseWorld.Value);
                return new Vector3(screen.x, screen.y, 0);
            }
        }

        public static float GetAxisRaw(string axis)
        {
            switch (axis)
            {
                case "Horizontal": return (GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow) ? 1 : 0) - (GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow) ? 1 : 0);
                case "Vertical": return (GetKey(KeyCode.W) || GetKey(KeyCode.UpArrow) ? 1 : 0) - (GetKey(KeyCode.S) || GetKey(KeyCode.DownArrow) ? 1 : 0);
                case "Mouse ScrollWheel": return scrollThisFrame * 0.1f;
            }
            // An axis name not listed gives 0 here; Unity throws for an axis that is not set up.
            return 0;
        }

        /// <summary>
        /// Returns the unsmoothed value, unlike Unity's GetAxis, which eases toward it.
        /// </summary>
        public static float GetAxis(string axis) { return GetAxisRaw(axis); }
    }
}
