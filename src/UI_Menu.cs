/*
 * Runs the in-game pause menu as one reused instance: Create builds it from a prefab once and
 * reactivates it on later calls. Enabling it pauses the game, adds a backdrop and hides the
 * virtual keys. It also picks which buttons appear for the current scene and load mode, and fills
 * an info box and a list of the game's active attributes. Disabling it resumes the game and brings
 * the virtual keys back after a short delay. Button handlers close the menu before restarting,
 * returning to the editor, world or main menu, or switching mode.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UI_Menu : MonoBehaviour, IPointerClickHandler
{
    public Button restartButton;


    public Text restartButtonText;

    public Button returnToEditorButton;

    public Button mpButton;

    public Button returnButton;

    private Text returnButtonText;

    public Text gatdText;

    /// <summary>
    /// Shared instance; Create reactivates it instead of building a second menu.
    /// </summary>
    static UI_Menu instance;

    private UI_GameInfoBox gi;

    public static UI_Menu Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// A click that reaches this object closes the menu.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        Close();
    }

    private void Awake()
    {
        returnButtonText = returnButton.GetComponentInChildren<Text>();
        restartButtonText = restartButton.GetComponentInChildren<Text>();


    }

    public static UI_Menu Create()
    {
        if (!instance)
        {
            instance = OBJ.CreateUI("UI/UI_Menu").GetComponent<UI_Menu>();
        }
        else
        {
            instance.gameObject.SetActive(true);
        }
        return instance;
    }

    /// <summary>
    /// Countdown that keeps Restart disabled, with the label showing whole seconds left; for
    /// example, 4.7 s shows 4. It uses unscaled time so the countdown keeps running whatever the
    /// time scale is while the game is paused.
    /// </summary>
    float openReButtonTime = 0;

    // Update is called once per frame
    void Update()
    {
        if (openReButtonTime > 0)
        {
            restartButtonText.text = "重新开始(" + ((int)openReButtonTime) + ")";
            openReButtonTime -= Time.unscaledDeltaTime;
            if (openReButtonTime <= 0)
            {
                restartButton.interactable = true;
                restartButtonText.text = "重新开始";
            }
        }
    }

    private void OnEnable()
    {
        UI_Panel p = UI_Panel.Create(transform, UI_Panel.PanelMode.Common);
        p.SetAlpha(0.85f);
        Game.Pause();

        XTween.CreateUIScale(gameObject, 0.5f);

        if (Scene.IsGameScene)
        {
            restartButton.gameObject.SetActive(true);
            mpButton.gameObject.SetActive(true);
        }
        else
        {
            restartButton.gameObject.SetActive(false);
            mpButton.gameObject.SetActive(false);
        }

        if (Game.gli.loadMode == GameLoadInfo.GameLoadMode.Game)
        {
            // When the load mode is Game, Restart is locked for 5 s each time the menu opens.
            openReButtonTime = 5;
            restartButton.interactable = false;
        }

        // Editor levels and test runs offer a way back to the editor in place of the mode button;
        // inside the editor scene that button is hidden again below.
        if (GameData.GetInstance() != null && (GameData.GetInstance().Gatd.ead.isEditorLevel || Game.gli.loadMode == GameLoadInfo.GameLoadMode.Test))
        {
            returnToEditorButton.gameObject.SetActive(true);

            mpButton.gameObject.SetActive(false);
        }
        else
        {
            returnToEditorButton.gameObject.SetActive(false);
            mpButton.gameObject.SetActive(true);
        }


        if (Scene.IsEditorScene)
        {
            returnToEditorButton.gameObject.SetActive(false);
        }

        if (GameWorld.IsGameWorldLevel)
        {
            returnButtonText.text = "返回世界";
        }
        else
        {
            returnButtonText.text = "返回主菜单";
        }


        if (UI_VirtualKeyManager.Instance != null)
        {
            UI_VirtualKeyManager.Instance.Hide();
        }

        // The info box and the attribute list are built on the first opening; later openings only
        // refresh the box.
        if (gi == null)
        {
            gi = UI_GameInfoBox.Create(GameData.GetInstance(), transform);


            gatdText.text = string.Empty;

            //显示属性文字
            // The editor with no game chosen yet has no attributes to list.
            GameAttributeData gatd = GameData.GetInstance() != null ? GameData.GetInstance().Gatd : null;

            // Collects every public bool field of the attribute data that is true and carries an
            // InfoAttribute, writing the heading before the first one.
            System.Reflection.FieldInfo[] fis = gatd != null ? gatd.GetType().GetFields() : null;

            int count = 0;

            if (fis != null)
            {
                for (int i = 0; i < fis.Length; i++)
                {
                    if (fis[i].FieldType == typeof(bool))
                    {
                        bool isAttribute = (bool)fis[i].GetValue(gatd);

                        if (isAttribute)
                        {
                            InfoAttribute ia = Tool.GetInfoAttribute(gatd, fis[i].Name);

                            if (ia != null)
                            {
                                count++;
                                if (gatdText.text.Length <= 0)
                                {
                                    gatdText.text = "    <color=yellow>[游戏属性]</color>\n\n";
                                }

                                gatdText.text += "★ " + ia.Name + "\n";
                            }


                        }
                    }
                }
            }
        }
        else
        {
            gi.Set(GameData.GetInstance());
        }



    }

    /// <summary>
    /// Resumes the game. Virtual keys return after 0.5 s, and on phone game scenes without a key
    /// manager a new one is created instead.
    /// </summary>
    private void OnDisable()
    {
        Game.Recovery();

        if (UI_VirtualKeyManager.Instance != null)
        {
            Timer.Create(UI_VirtualKeyManager.Instance.Show, 0.5f);//恢复虚拟按键显示；
        }
        else
        {
            //说明是没有虚拟按键的场景
            if (Scene.IsGameScene && Data.GamePlatform == GamePlatform.Phone)
            {
                Timer.Create(CreateVirtualKeyManager, 0.5f);//恢复虚拟按键显示；
            }
        }
    }

    void CreateVirtualKeyManager()
    {
        UI_VirtualKeyManager.Create(false);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
    public void Set()
    {
        UI_SetMenu.Create();
    }



    public void Restart()
    {

        // Clicks during the countdown are ignored; otherwise the restart needs confirmation.
        if (!restartButton.interactable)
        {
            return;
        }

        UI_Confirmed.Create("确定要重新开始吗？", "<color=red>重新开始会清除当前存档数据！</color>"
            , Restart_);
    }

    private void Restart_()
    {
        if (Scene.IsGameScene)
        {
            Game.Restart();

        }
    }

    /// <summary>
    /// Stores the level id, the camera position, the cached archive data and the player's position
    /// and level for the editor scene to read, then loads that scene.
    /// </summary>
    public void ReturnToEditor()
    {
        Close();

        GameEditor.useLevelId = LevelManager.CurrentLevel.ld.id;
        GameEditor.usePos = Camera.main.transform.position;

        UI_GameEditor.CTGAD = Game.CacheGameArchiveData;

        Unit u = Unit.GetPlayerUnit();

        if (u)
        {
            UI_GameEditor.CTPos = u.GetPos();
            UI_GameEditor.CTLevelID = u.GetLevel().ld.id;
        }

        Scene.LoadScene("GameEditor_", 0.01f);
    }


    public void ReturnToWorld()
    {
        GameWorld.ToGameWorld();
        Close();
    }




    public void ReturnMainMenu()
    {
        // World levels return to the world; any other level closes the menu and quits the game.
        if (GameWorld.IsGameWorldLevel)
        {
            ReturnToWorld();
        }
        else
        {
            Close();

            Game.Quit();
        }
    }

    public void MP()
    {
        Close();
        if (Game.GetInstance() != null)
        {
            Game.GetInstance().OpenMPMode();
        }
    }
}
