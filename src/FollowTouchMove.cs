/*
 * Keeps this object under the pointer in grid world space each frame. On phones with at least one
 * touch it follows touch 0, otherwise the mouse. While the pointer is over a UI element it moves
 * to Data.NullVector3 instead.
 */
using UnityEngine;
using UnityEngine.EventSystems;
/// <summary>
/// 跟随触摸或者鼠标的实体移动
/// </summary>
public class FollowTouchMove : MonoBehaviour
{
    Vector2 lastGridSize;
    Vector2 posOffset;

    private void Update()
    {
        // Rescales only when the grid size changes; scale is current size over initial size, so a
        // grid twice the initial size gives scale 2.
        if (GridData.GridSize != lastGridSize)
        {
            //缩放
            transform.localScale = new Vector2(GridData.GridSize.x / GridData.InitGridSize.x, GridData.GridSize.y / GridData.InitGridSize.y);
            posOffset = new Vector2(GridData.GridSize.x - GridData.InitGridSize.x, GridData.GridSize.y - GridData.InitGridSize.y) * 0.5f;
            lastGridSize = GridData.GridSize;
        }

        if (XTouch.GetTouchCount() >= 1 && Data.GamePlatform == GamePlatform.Phone)
        {
            if (EventSystem.current.IsPointerOverGameObject(0))
            {
                transform.position = Data.NullVector3;
            }
            else
            {
                transform.position = (Vector2)XTouch.GetTouchInfo_Index(0).WorldPos_Grid_New;
            }
        }
        else
        {
            if (EventSystem.current.IsPointerOverGameObject())
            {
                transform.position = Data.NullVector3;
            }
            else
            {
                transform.position = Tool.ScreenPosToGridWorldPos_New(Input.mousePosition);
            }
        }
    }
}
