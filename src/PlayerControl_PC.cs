/*
 * A lazily created singleton that reads the keyboard keys held in Data each frame. It raises Move
 * only when the direction changes and raises Jump every frame with a state code.
 */
using UnityEngine;

public class PlayerControl_PC : PlayerControl {

    Vector2 moveValue;

    static PlayerControl_PC instance;
    /// <summary>
    /// Starting at Vector2.one means the first frame with no direction held raises Move with zero.
    /// </summary>
    Vector2 lastMoveValue = Vector2.one;
    public static PlayerControl_PC GetInstance()
    {
        if (instance == null) { instance = new GameObject("PlayerControl_PC").AddComponent<PlayerControl_PC>(); }
        return instance;
    }
    private void Update()
    {
        
        // When both keys of an axis are held, right beats left and down beats up, so Left+Right
        // gives x = 1 and Up+Down gives y = -1.
        if (Input.GetKey(Data.MoveLeft) || Input.GetKey(Data.MoveRight)) {
            if (Input.GetKey(Data.MoveRight))
            {
                moveValue.x = 1;
            }
            else
            {
                moveValue.x = -1;
            }
        }
        else {
            moveValue.x = 0;
        }

        if (Input.GetKey(Data.MoveUp) || Input.GetKey(Data.MoveDown)) {
            if (Input.GetKey(Data.MoveDown))
            {
                moveValue.y = -1;
            }
            else
            {
                moveValue.y = 1;
            }
        }
        else {
            moveValue.y = 0;
        }

        //跳跃按钮
        
        if (Input.GetKeyDown(Data.Jump) || Input.GetKey(Data.Jump) || Input.GetKeyUp(Data.Jump))
        {
            if (Input.GetKeyDown(Data.Jump))
            {
                Jump(0);
            }
            if (Input.GetKey(Data.Jump))
            {
                Jump(1);
            }
            if (Input.GetKeyUp(Data.Jump))
            {
                Jump(2);
            }
            
        }
        else
        {
            Jump(-1);
        }
            


        if (lastMoveValue != moveValue){
            Move(moveValue);
        }
		lastMoveValue = moveValue;
	}
}
