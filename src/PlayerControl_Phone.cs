/*
 * The touch version of the controls. The left and right buttons set a horizontal direction on each
 * stay event, and the jump button raises Jump(0) then Jump(1) on press. Update raises Move
 * whenever the direction differs from the last frame.
 */
using UnityEngine;

public class PlayerControl_Phone : PlayerControl {

    public UI_Button leftButton;
    public UI_Button rightButton;
    public UI_Button jumpButton;

    Vector2 moveValue;

    static PlayerControl_Phone instance;
    Vector2 lastMoveValue = Vector2.one;
    public static PlayerControl_Phone GetInstance()
    {
        if (instance == null) {
            // The button handlers are subscribed once, when the prefab instance is first created.
            instance = OBJ.Create("UI/PlayerControl_Phone", null).GetComponent<PlayerControl_Phone>();

            instance.leftButton.E_OnButtonStay += instance.LeftMove;
            instance.rightButton.E_OnButtonStay += instance.RightMove;
            instance.jumpButton.E_OnButtonDown += instance.Jump_;

        } return instance;
    }
    public void Jump_(UI_Button button)
    {
        Jump(0);
        Jump(1);
    }

    public void LeftMove(UI_Button button)
    {
        moveValue = new Vector2(-1, 0);
    }
    public void RightMove(UI_Button button)
    {
        moveValue = new Vector2(1, 0);
    }

    private void Update()
    {
        
        if (lastMoveValue != moveValue) {
            Move(moveValue);
        }
		lastMoveValue = moveValue;
		// Clearing the direction after every frame means it lasts only while a stay event keeps
		// setting it; releasing the button gives one Move with zero.
		moveValue = Vector2.zero;
	}
}
