// Device stand-in: force-touch input; the host puts the current touches, with their force, in InputManager.instance.touches.
using System.Collections.Generic;

public class InputManager
{
    public static InputManager instance = new InputManager();

    public List<NativeTouch> touches = new List<NativeTouch>();
}
