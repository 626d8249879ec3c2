// A plain stand-in for Unity's input system, not the input system itself: the F key alone,
// which the host presses by setting it for one frame.
namespace UnityEngine.InputSystem;

public class Keyboard
{
    public static Keyboard current = new Keyboard();

    public readonly KeyControl fKey = new KeyControl();
}

public class KeyControl
{
    public bool wasPressedThisFrame;
}
