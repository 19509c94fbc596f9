using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "find a level" form of the level browser: level name, author, level id and user id.
/// Confirm hands a GameFileFindInfo to the callback: a name or author makes it a rule search
/// (gsi), otherwise it looks for the id or the user's levels. Close hides the form, so it can be
/// shown again with its entries.
/// </summary>
public class UI_GameFileFindPanel : MonoBehaviour
{
    /// <summary>
    /// Backdrop, hidden when the form sits inside another panel.
    /// </summary>
    public GameObject bg;
    /// <summary>
    /// Parent of the input rows.
    /// </summary>
    public RectTransform content;
    public Button confirmButton;
    public Button closeButton;
    public Text infoText;

    public delegate void D_OnConfirm(GameFileFindInfo gffi);

    /// <summary>
    /// Raised when the form closes.
    /// </summary>
    public Data.D_Void De_OnClose;

    private D_OnConfirm onConfirm;

    private UI_EditFrame nameEF;
    private UI_EditFrame authorEF;
    private UI_EditFrame idEF;
    private UI_EditFrame userEF;

    public static UI_GameFileFindPanel Create(D_OnConfirm onConfirm, Transform parent)
    {
        UI_GameFileFindPanel gffp = OBJ.CreateUI("UI/UI_GameFileFindPanel", parent).GetComponent<UI_GameFileFindPanel>();
        gffp.onConfirm = onConfirm;
        return gffp;
    }

    private void Awake()
    {
        nameEF = UI_EditFrame.CreateInputField(content, "关卡名");
        authorEF = UI_EditFrame.CreateInputField(content, "作者名");
        idEF = UI_EditFrame.CreateInputField(content, "关卡ID");
        userEF = UI_EditFrame.CreateInputField(content, "用户ID");
        confirmButton.onClick.AddListener(OnClickConfirm);
        closeButton.onClick.AddListener(Close);
        infoText.text = string.Empty;
    }

    /// <summary>
    /// Fills the form from an earlier search.
    /// </summary>
    public void Set(GameFileFindInfo gffi)
    {
        if (gffi == null)
        {
            return;
        }
        idEF.inputField.text = gffi.id ?? string.Empty;
        userEF.inputField.text = gffi.user ?? string.Empty;
        nameEF.inputField.text = string.Empty;
        authorEF.inputField.text = string.Empty;
        if (gffi.gsi != null && gffi.gsi.srList != null)
        {
            for (int i = 0; i < gffi.gsi.srList.Count; i++)
            {
                SearchRules sr = gffi.gsi.srList[i];
                if (sr == null || sr.value == null)
                {
                    continue;
                }
                if (sr.type == "name")
                {
                    nameEF.inputField.text = sr.value;
                }
                else if (sr.type == "author")
                {
                    authorEF.inputField.text = sr.value;
                }
                else if (sr.type == "id")
                {
                    idEF.inputField.text = sr.value;
                }
            }
        }
    }

    public void HideBG()
    {
        if (bg != null)
        {
            bg.SetActive(false);
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
        infoText.text = string.Empty;
    }

    public void Close()
    {
        gameObject.SetActive(false);
        if (De_OnClose != null)
        {
            De_OnClose();
        }
    }

    static string Read(UI_EditFrame ef)
    {
        string s = ef.inputField.text;
        if (s == null)
        {
            return null;
        }
        s = s.Trim();
        return s.Length > 0 ? s : null;
    }

    void OnClickConfirm()
    {
        string name = Read(nameEF);
        string author = Read(authorEF);
        string id = Read(idEF);
        string user = Read(userEF);

        if (name == null && author == null && id == null && user == null)
        {
            infoText.text = "请输入查找条件";
            return;
        }

        GameFileFindInfo gffi = new GameFileFindInfo();
        gffi.id = id;
        gffi.user = user;
        if (name != null || author != null)
        {
            // Names are matched by "contains", ids exactly.
            GameSearchInfo gsi = new GameSearchInfo();
            if (name != null)
            {
                gsi.AddSearchRules(new SearchRules("name", "c", name));
            }
            if (author != null)
            {
                gsi.AddSearchRules(new SearchRules("author", "c", author));
            }
            if (id != null)
            {
                gsi.AddSearchRules(new SearchRules("id", "=", id));
            }
            gsi.userID = User.GetUserID();
            gffi.gsi = gsi;
        }

        Close();
        if (onConfirm != null)
        {
            onConfirm(gffi);
        }
    }
}
