/*
 * Base for input sources that raise E_Move with a direction and E_Jump with a state code.
 * Subclasses call Move and Jump, which do nothing when no handler is attached.
 */
using UnityEngine;

public abstract class PlayerControl : MonoBehaviour {
    
    public delegate void D_Move (Vector2 v);
    public event D_Move E_Move;

    public delegate void D_Jump (int type);
    public event D_Jump E_Jump;

    protected void Move(Vector2 v)
    {
        if (E_Move != null) {
            E_Move(v);
        }
    }
    protected void Jump(int type)
    {
        if (E_Jump != null)
        {
            E_Jump(type);
        }
    }

}
