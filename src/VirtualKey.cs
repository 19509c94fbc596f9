using UnityEngine;

/// <summary>
/// An on-screen key that XInput reads like a keyboard key. state: 0 pressed this frame, 1 held, 2 released this
/// frame, -1 up; XInput.LateUpdate moves 0 to 1 and 2 to -1.
/// </summary>
public class VirtualKey
{
    public KeyCode kc;
    public int state = -1;

    public KeyCode GetKeyCode()
    {
        return kc;
    }

    public int GetState()
    {
        return state;
    }

    /// <summary>
    /// Presses the key unless it is already down.
    /// </summary>
    public void OnDown()
    {
        if (state != 0 && state != 1)
        {
            state = 0;
        }
    }

    /// <summary>
    /// Releases the key if it is down.
    /// </summary>
    public void OnUp()
    {
        if (state == 0 || state == 1)
        {
            state = 2;
        }
    }
}
