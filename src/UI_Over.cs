using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 失败面板
/// Shown when the game is lost: the game stops, and the player restarts or leaves the level.
/// While it is open isOver is set (no revive).
/// </summary>
public class UI_Over : MonoBehaviour
{
    /// <summary>
    /// Whether the panel is open.
    /// </summary>
    public static bool isOver;

    public Button restartButton;

    private static UI_Over instance;

    /// <summary>
    /// Opens the panel; a second call keeps the one that is open.
    /// </summary>
    public static UI_Over Create()
    {
        if (instance == null)
        {
            instance = OBJ.CreateUI("UI/Game/UI_Over").GetComponent<UI_Over>();
            UI_Panel.Create(instance.transform);
        }
        return instance;
    }

    private void Awake()
    {
        UI_NodeManager nm = GetComponent<UI_NodeManager>();
        if (nm != null)
        {
            nm.SetCurrentNode(restartButton.GetComponent<UI_Node>(), false);
        }
    }

    private void OnEnable()
    {
        isOver = true;
        Game.Pause_Force();
    }

    private void OnDisable()
    {
        isOver = false;
        Game.Recovery();
    }

    public void Restart()
    {
        Game.Restart();
    }

    /// <summary>
    /// Leaves as the win panel does, without saving a clearance: back to the editor from a test,
    /// to the world from a world level, else to the main menu. In a room only the panel closes.
    /// </summary>
    public void Return()
    {
        if (Game.IsMultiplayerModeRun())
        {
            Destroy(gameObject);
        }
        else if (Game.gli.loadMode == GameLoadInfo.GameLoadMode.Test)
        {
            GameEditor.useLevelId = LevelManager.CurrentLevel.ld.id;
            GameEditor.usePos = Camera.main.transform.position;
            Scene.LoadScene("GameEditor_", 0.01f);
        }
        else if (GameWorld.gameWorldData != null && GameWorld.gameWorldData != GameData.GetInstance())
        {
            GameWorld.ToGameWorld();
        }
        else
        {
            Game.Quit();
        }
    }
}
