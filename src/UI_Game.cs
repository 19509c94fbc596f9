using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 游戏界面
/// The game screen's own overlay: the countdown of a level with a time limit (from the "Time"
/// resource), the "I Wanna" game-over picture, and the chat line (UI_InfoInputBox), opened with the
/// confirm key while someone listens for chat. Created on first use in the game scene.
/// </summary>
public class UI_Game : MonoBehaviour
{
    /// <summary>
    /// The game's "Time" resource; set when the level starts.
    /// </summary>
    public GameResourceData timeGRD;

    public Text timeText;
    public Image iwGameOverImage;
    public UI_InfoInputBox infoInputBox;

    private static UI_Game instance;

    /// <summary>
    /// The overlay of the game scene; null outside it.
    /// </summary>
    public static UI_Game GetInstance()
    {
        if (instance == null && Scene.IsGameScene)
        {
            instance = OBJ.CreateUI("UI/Game/UI_Game").GetComponent<UI_Game>();
        }
        return instance;
    }

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public void SetIWGameOverImageEnable(bool be)
    {
        iwGameOverImage.gameObject.SetActive(be);
    }

    private void Update()
    {
        if (timeText != null)
        {
            UpdateTimeText();
        }

        // The chat line opens only when no window takes the keys.
        if (infoInputBox != null && !infoInputBox.IsOpen() && UI_InfoInputBox.CanOpen()
            && UI_NodeManager.NMCount <= 0 && XInput.IsPressConfirmKey())
        {
            infoInputBox.Open();
        }
    }

    /// <summary>
    /// Shows the time left, e.g. "剩余时间 1:05", while the level has a time limit.
    /// </summary>
    void UpdateTimeText()
    {
        bool show = timeGRD != null && timeGRD.maxValue > 0;
        if (timeText.gameObject.activeSelf != show)
        {
            timeText.gameObject.SetActive(show);
        }
        if (show)
        {
            int left = Mathf.Max(0, Mathf.CeilToInt(timeGRD.maxValue - timeGRD.value));
            timeText.text = "剩余时间 " + (left / 60) + ":" + (left % 60).ToString("00");
        }
    }
}
