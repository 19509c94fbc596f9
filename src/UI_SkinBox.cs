/*
 * One card per game skin. It shows the skin's name, text and animated preview, and keeps the apply
 * and colour buttons locked until the skin's unlock condition holds. Hidden skins appear only once
 * activated, fading in over about a second. Picking a colour from the fixed palette applies it and
 * reruns SetGameSkin, which also saves the skin data under a per-name key. Clicking apply hands
 * the card to the callback given at creation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_SkinBox : MonoBehaviour {

    public Button button;
    public Button colorButton;
    public Image colorImage;

    public Text label;
    public Text text;
    public Image image;

    private GameSkinManager.GameSkin gs;

    private D_OnSelect callback;

    private float alphaTime;

    public GameSkinManager.GameSkin GS {
        get {
            return gs;
        }
    }

    /// <summary>
    /// Palette offered by the colour button. White is the default entry and hides the swatch in
    /// Unlock.
    /// </summary>
    private Dictionary<string, Color> colorDic = new Dictionary<string, Color>() {
        { "默认", Color.white},
        { "黑", Color.black },
        { "蓝", Color.blue },
        { "青", Color.cyan },
        { "灰", Color.gray },
        { "绿", Color.green },
        { "粉", new Color(1,0.713f,0.756f) },
        { "橙", new Color(1, 0.647f, 0) },
        { "紫", Color.magenta },
        { "红", Color.red },
        { "黄", Color.yellow }
    };

    public static UI_SkinBox Create(Transform parent, GameSkinManager.GameSkin gs, D_OnSelect callback) {
        UI_SkinBox sb = (UI_SkinBox)OBJ.CreateUI("UI/UI_SkinBox", parent).GetComponent(typeof(UI_SkinBox));
        sb.SetGameSkin(gs);
        sb.callback = callback;
        // Called after SetGameSkin because Unlock needs the skin. The OnEnable call made during
        // instantiation returns early while no skin is set.
        sb.Unlock();
        return sb;
    }

    private void OnEnable() {
        Unlock();
    }

    private void SetAlpha(float a) {
        Color c = image.color;
        c.a = a;
        image.color = c;
        c = label.color;
        c.a = a;
        label.color = c;
    }

    private void Update() {
        if (alphaTime > 0) {
            alphaTime -= Time.deltaTime;
            // alphaTime counts down from 1, so with 0.25 s left the alpha is 0.75. The final step
            // snaps it to exactly 1.
            SetAlpha(1 - alphaTime);
            if (alphaTime <= 0) {
                SetAlpha(1);
            }
        }
    }

    private void Unlock() {
        if (gs == null) {
            return;
        }
        // A hidden skin that is not activated deactivates its card, but the button state below is
        // still updated.
        if (gs.isHide) {
            if (gs.isActivate) {
                alphaTime = 1;
                SetAlpha(0);
                gameObject.SetActive(true);
            }
            else {
                gameObject.SetActive(false);
            }
        }
        Text bt = button.GetComponentInChildren<Text>(true);

        button.interactable = false;
        colorButton.interactable = false;
        colorImage.gameObject.SetActive(false);

        // A uc condition takes precedence, and the achievement level is checked only when uc is
        // null. When the check fails, the buttons stay disabled and the condition text is shown.
        if (gs.uc != null) {
            if (!gs.uc()) {
                bt.text = gs.ucTest;
                bt.fontSize = 10;
                bt.color = new Color(1, 1, 1, 0.75f);
                return;
            }
        }
        else if (gs.al > 0) {
            int level = AchievementSystem.GetInstance().GetLevel();
            if (level < gs.al) {
                bt.text = "成就等级需到达\nLv " + gs.al + "";
                bt.fontSize = 10;
                bt.color = new Color(1, 1, 1, 0.75f);
                return;
            }
        }
        button.interactable = true;
        colorButton.interactable = true;
        // The swatch is shown only when a non-white colour is set.
        colorImage.gameObject.SetActive(colorImage.color != Color.white);
        bt.text = "应用";
        bt.fontSize = 14;
        bt.color = new Color(1, 1, 1, 1);
    }

    private void Awake() {
        button.onClick.AddListener(OnClick);
        colorButton.onClick.AddListener(OnClickColorButton);
    }

    private void SetGameSkin(GameSkinManager.GameSkin gs) {
        this.gs = gs;
        label.text = gs.name;
        text.text = gs.text;
        UnitAnimation ua = image.gameObject.GetComponent<UnitAnimation>();
        SetGameSkinColor(gs.color);
        if (gs.ad != null) {
            ua.SetAnimationData(gs.ad);
        }
        GameSkinManager.GameSkinData gsd = GameSkinManager.GameSkinData.Create(gs);
        // Saved on every call, including after each colour change.
        InternalData.Save("[GSD_" + gsd.name + "]", gsd);

        colorButton.gameObject.SetActive(gs.useColor);
    }

    private void OnClick() {
        if (callback != null) {
            callback(this);
        }
    }

    private void OnClickColorButton() {
        if (gs != null) {
            UI_SelectBoxPanel sbp = UI_SelectBoxPanel.Create("选择颜色");
            foreach (string k in colorDic.Keys) {
                sbp.Add(k).SetValue(colorDic[k]);
            }
            sbp.E_OnSelect += OnSelectColor;
            sbp.AddCanacel();
        }
    }

    private void OnSelectColor(UI_SelectBox sb) {
        // Ignores selections whose value is not a Color.
        if (sb.GetValue() is Color) {
            gs.SetColor((Color)sb.GetValue());
            SetGameSkin(gs);
        }
    }

    /// <summary>
    /// Does nothing until a skin has been assigned.
    /// </summary>
    public void SetGameSkinColor(Color c) {
        if (gs == null) {
            return;
        }
        gs.SetColor(c);
        colorImage.color = c;
    }

    public delegate void D_OnSelect(UI_SkinBox sb);

}
