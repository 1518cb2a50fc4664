// Stand-in for the Unity engine: keyboard and mouse, read from one device state that the host sets each frame.
using System.Collections.Generic;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    /// <summary>
    /// Fewer keys than Unity's KeyCode, with other numbers: there Space is 32 and A is 97, here 1
    /// and 5.
    /// </summary>
    public enum KeyCode { None, Space, Alpha1, Alpha2, Alpha3, A, D, E, F, Q, S, T, W, X, LeftShift, LeftControl }

    public static class Input
    {
        // the device state: set by the host before a frame, kept until it changes
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> heldLastFrame = new HashSet<KeyCode>();
        internal static bool leftButton, leftButtonLastFrame;
        internal static Vector2 mouseDelta;
        internal static float scroll;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !heldLastFrame.Contains(key);

        /// <summary>
        /// Horizontal and Vertical give an instant -1, 0 or 1 from WASD only, and an unknown name
        /// gives 0; Unity smooths these axes, also reads the arrows, and throws on an unknown name.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal": return (GetKey(KeyCode.D) ? 1 : 0) - (GetKey(KeyCode.A) ? 1 : 0);
                case "Vertical": return (GetKey(KeyCode.W) ? 1 : 0) - (GetKey(KeyCode.S) ? 1 : 0);
                case "Mouse X": return mouseDelta.x;
                case "Mouse Y": return mouseDelta.y;
                default: return 0;
            }
        }

        // the mouse's movement and the wheel count once; the held keys and buttons stay
        internal static void EndFrame()
        {
            heldLastFrame = new HashSet<KeyCode>(held);
            leftButtonLastFrame = leftButton;
            mouseDelta = Vector2.zero;
            scroll = 0;
        }
    }
}

namespace UnityEngine.InputSystem
{
    public class ButtonControl
    {
        readonly KeyCode key;
        internal ButtonControl(KeyCode key) { this.key = key; }
        public bool isPressed => key == KeyCode.None ? Input.leftButton : Input.GetKey(key);
        public bool wasPressedThisFrame => key == KeyCode.None ? Input.leftButton && !Input.leftButtonLastFrame : Input.GetKeyDown(key);
    }

    public class KeyControl : ButtonControl
    {
        internal KeyControl(KeyCode key) : base(key) { }
    }

    public class AxisControl
    {
        readonly float sign;
        internal AxisControl(float sign) { this.sign = sign; }
        public float value => Mathf.Max(0, sign * Input.scroll);
    }

    public class DeltaControl
    {
        public AxisControl up { get; } = new AxisControl(1);
        public AxisControl down { get; } = new AxisControl(-1);
    }

    public class Keyboard
    {
        public static Keyboard current { get; } = new Keyboard();
        public KeyControl spaceKey { get; } = new KeyControl(KeyCode.Space);
        public KeyControl fKey { get; } = new KeyControl(KeyCode.F);
        public KeyControl tKey { get; } = new KeyControl(KeyCode.T);
        public KeyControl xKey { get; } = new KeyControl(KeyCode.X);
        public KeyControl digit1Key { get; } = new KeyControl(KeyCode.Alpha1);
        public KeyControl digit2Key { get; } = new KeyControl(KeyCode.Alpha2);
        public KeyControl digit3Key { get; } = new KeyControl(KeyCode.Alpha3);
    }

    public class Mouse
    {
        public static Mouse current { get; } = new Mouse();
        public ButtonControl leftButton { get; } = new ButtonControl(KeyCode.None);
        public DeltaControl scroll { get; } = new DeltaControl();
    }
}
