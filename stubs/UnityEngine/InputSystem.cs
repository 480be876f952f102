// Stand-in for the Unity Input System package (not Unity's code): the keys and the mouse button
// read the same state as Input (Player.Keys).
namespace UnityEngine.InputSystem
{
    public class ButtonControl
    {
        private readonly KeyCode key;

        internal ButtonControl(KeyCode key)
        {
            this.key = key;
        }

        public bool wasPressedThisFrame => Input.GetKeyDown(key);
    }

    public class Keyboard
    {
        public static Keyboard current { get; } = new Keyboard();

        public ButtonControl spaceKey { get; } = new ButtonControl(KeyCode.Space);
        public ButtonControl aKey { get; } = new ButtonControl(KeyCode.A);
        public ButtonControl escapeKey { get; } = new ButtonControl(KeyCode.Escape);
    }

    public class Mouse
    {
        public static Mouse current { get; } = new Mouse();

        public ButtonControl leftButton { get; } = new ButtonControl(KeyCode.Mouse0);
    }
}
