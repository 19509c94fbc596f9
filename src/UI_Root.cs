using UnityEngine;

/// <summary>
/// 界面根
/// Base of a window that is shown and hidden again (not destroyed). While shown it stands in
/// UIManager's list, and the return key closes it through RClose when it is the window in front.
/// Subclasses set themselves up in OnAwake.
/// </summary>
public class UI_Root : MonoBehaviour
{
    private int lastUpdateFrame = -2;
    private bool isClosing;

    private void Awake()
    {
        OnAwake();
    }

    /// <summary>
    /// Called once, when the window is created.
    /// </summary>
    public virtual void OnAwake()
    {
    }

    /// <summary>
    /// Closes the window: it leaves UIManager's list, so the return key goes to the window behind
    /// it. Subclasses hide themselves after calling this.
    /// </summary>
    public virtual void RClose()
    {
        isClosing = true;
        UIManager.RemoveUI(gameObject);
    }

    private void Update()
    {
        // A gap in the frames means the window was hidden and has been shown again: it comes to
        // the front.
        if (lastUpdateFrame != Time.frameCount - 1)
        {
            isClosing = false;
            UIManager.AddUI(gameObject);
        }
        lastUpdateFrame = Time.frameCount;

        if (!isClosing && UIManager.CurrentUI == gameObject && XInput.IsPressReturnKey())
        {
            RClose();
        }
    }
}
