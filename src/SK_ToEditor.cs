/*
 * An interactive skill that sends the player to the editor. When a unit passing TargetDetection
 * interacts, it fills GameEditor.ed with camera settings, the optional display area and the
 * tutorial. It then stores the current level and this position as the start point, and switches to
 * the editor scene.
 */
using UnityEngine;

/// <summary>
/// 至编辑器
/// </summary>
[SkillInfo(Name = "跳转到编辑器", TargetType = SkillData.TargetType.PlayerUnit)]
public class SK_ToEditor : InteractiveSkill
{
    [Info(Name = "教程")]
    public string tutorial;
    [Info(Name = "显示区域")]
    public Unit levelDisplayArea;

    public override string GetPromptText()
    {
        return "@<InteractionEditor>";
    }

    public override string GetAikesiPromptText()
    {
        // Returns promptText with "@" in front, or null when it is empty.
        if (promptText != null&&promptText!=string.Empty)
        {
            return "@" + promptText;
        }

        return null;
    }

    public override void OnInteraction(Unit targetUnit)
    {
        base.OnInteraction(targetUnit);

        if (TargetDetection(targetUnit))
        {
            Debug.Log(levelDisplayArea+"====");
            if (levelDisplayArea)
            {
                // Half the area's size plus a margin of 3 on each axis, and the larger axis is
                // used. For example, an area of 20×10 gives (13, 8), so 13.
                Vector2 v = levelDisplayArea.GetSize(true) * 0.5f + new Vector2(3, 3);
                if (v.x > v.y)
                    GameEditor.ed.cameraOrthographicSize = v.x;
                else GameEditor.ed.cameraOrthographicSize = v.y;
                GameEditor.ed.cameraPos = levelDisplayArea.Pos2D;
                GameEditor.ed.levelDisplayArea = levelDisplayArea.GetRect();
            }else
            {
                // With no area set, the main camera's current view is kept.
                GameEditor.ed.cameraPos = Camera.main.transform.position;
                GameEditor.ed.cameraOrthographicSize = Camera.main.orthographicSize;
            }

            if (tutorial != null)
            {
                GameEditor.ed.editorTutorial = tutorial;
            }

            // Stored before the scene switch as the level and point to start from.
            GameData.GetInstance().Gad.InitLevel = LevelManager.CurrentLevel;
            GameData.GetInstance().Gad.InitPoint = transform.position;

            Scene.ToEditorScene();
        }
    }
}
