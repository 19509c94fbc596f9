using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A player's card, opened from a level's author, a ranking entry or the user panel: the player's
/// id (and name and icon for the logged-in player), their uploaded levels, follow and unfollow.
/// Opened from the user panel for the logged-in player, it also leads to the profile editor there.
/// </summary>
public class UI_UserPanel_New : MonoBehaviour
{
    public Text nameText;
    public Text idText;
    public Image iconImage;
    public Button gameButton;
    public Button likeUserButton;
    public Button disLikeUserButton;
    public Button editButton;
    public Button closeButton;
    public Text infoText;

    private string userID;
    private UI_UserPanel parent;

    /// <summary>
    /// Opens the card of userID; parent is the user panel it was opened from.
    /// </summary>
    public static UI_UserPanel_New Creator(string userID, UI_UserPanel parent = null)
    {
        UI_UserPanel_New up = OBJ.CreateUI("UI/UI_UserPanel_New").GetComponent<UI_UserPanel_New>();
        up.Set(userID, parent);
        return up;
    }

    private void Awake()
    {
        gameButton.onClick.AddListener(OnClickGameButton);
        likeUserButton.onClick.AddListener(OnClickLikeUser);
        disLikeUserButton.onClick.AddListener(OnClickDisLikeUser);
        editButton.onClick.AddListener(OnClickEditButton);
        closeButton.onClick.AddListener(Close);
    }

    private void OnEnable()
    {
        UIManager.AddUI(gameObject);
    }

    private void OnDisable()
    {
        UIManager.RemoveUI(gameObject);
    }

    private void Update()
    {
        if (UIManager.CurrentUI == gameObject && XInput.IsPressReturnKey())
        {
            Close();
        }
    }

    bool IsSelf
    {
        get { return userID != null && User.GetUserInfo() != null && User.GetUserID() == userID; }
    }

    void Set(string userID, UI_UserPanel parent)
    {
        this.userID = userID;
        this.parent = parent;
        infoText.text = string.Empty;

        idText.text = "ID: " + (userID ?? "-");
        if (IsSelf)
        {
            UserInfo ui = User.GetUserInfo();
            nameText.text = ui.name;
            if (ui.AdministratorName() != null)
            {
                nameText.text += " - (" + ui.AdministratorName() + ")";
            }
            iconImage.sprite = SpriteManager.GetSprite(ui.iconID);
        }
        else
        {
            nameText.text = "玩家";
            iconImage.sprite = SpriteManager.GetNullSprite();
        }

        gameButton.interactable = userID != null;
        // Following needs an account and another player.
        bool canLike = userID != null && User.GetUserInfo() != null && !IsSelf;
        likeUserButton.gameObject.SetActive(canLike);
        disLikeUserButton.gameObject.SetActive(canLike);
        editButton.gameObject.SetActive(IsSelf && parent != null && parent.infoPanel != null);
    }

    /// <summary>
    /// Lists the player's levels; a chosen level goes to the game hall of the main menu, or is
    /// started at once elsewhere.
    /// </summary>
    void OnClickGameButton()
    {
        if (userID == null)
        {
            return;
        }
        UI_GameFielSelectPanel.CreateFind(new GameFileFindInfo() { user = userID }, OnSelectGameEnd);
    }

    void OnSelectGameEnd(GameInfo gi)
    {
        if (gi == null)
        {
            return;
        }
        if (UI_MainMenu.GetMainMenu() != null)
        {
            UI_MainMenu.OnSelectLevel(gi);
        }
        else
        {
            Game.LoadGameCallback(gi);
        }
        Close();
    }

    void OnClickLikeUser()
    {
        ClientControl.Send(new JsonTI() { type = "<LU>", userInfo = User.GetUserInfo(), content = userID }, OnLikeUserEnd);
    }

    void OnLikeUserEnd(JsonTI jti)
    {
        if (jti.IsError())
        {
            infoText.text = jti.error;
            return;
        }
        infoText.text = "已关注";
    }

    void OnClickDisLikeUser()
    {
        ClientControl.Send(new JsonTI() { type = "<DLU>", userID = User.GetUserID(), content = userID }, OnDisLikeUserEnd);
    }

    void OnDisLikeUserEnd(JsonTI jti)
    {
        if (jti.IsError())
        {
            infoText.text = jti.error;
            return;
        }
        infoText.text = "已取消关注";
    }

    /// <summary>
    /// The profile editor (name, icon, save, log out) is the user panel's info panel.
    /// </summary>
    void OnClickEditButton()
    {
        if (parent != null && parent.infoPanel != null)
        {
            parent.infoPanel.SetActive(true);
        }
        Close();
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
