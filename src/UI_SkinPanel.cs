/*
 * Paged grid of skin cards, six per page, with left and right buttons that appear only when
 * another page exists. Start builds the cards. OpenOrClose toggles the panel and moves the widget
 * inside it while open, returning it to its earlier parent on close. Choosing a skin makes it
 * current and copies its colour and sprite onto the widget.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_SkinPanel : MonoBehaviour {

    public UI_Widget widget;
    public GridLayoutGroup grid;

    public Button leftButton;
    public Button rightButton;

    private int cn;
    /// <summary>
    /// Index of the last page.
    /// </summary>
    private int mn;
    
    public void OpenOrClose() {
        if (gameObject.activeSelf) {
            // Restores the parent saved when the panel was last opened through this method.
            widget.transform.SetParent(initWidgetParent);
            gameObject.SetActive(false);
        }
        else {
            initWidgetParent = widget.transform.parent;
            widget.transform.SetParent(transform);
            gameObject.SetActive(true);
        }
    }

    private void Update() {
        if (XInput.IsPressEscKey()) {
            OpenOrClose();
        }
    }

    private void Load() {
        List<GameSkinManager.GameSkin> gsL = GameSkinManager.GetInstance().GSList;
        for (int i = 0; i < gsL.Count; i++) {
            AddSkinBox(UI_SkinBox.Create(grid.transform, gsL[i], OnSelect));
        }
    }

    private Transform initWidgetParent;

    private List<UI_SkinBox> sbList_All = new List<UI_SkinBox>();
    private List<UI_SkinBox> sbList = new List<UI_SkinBox>();

    private void AddSkinBox(UI_SkinBox sb) {
        // Hidden skins that are not activated go only into sbList_All and are never paged.
        if (!sb.GS.isHide || sb.GS.isActivate) {
            sbList.Add(sb);
        }
        sbList_All.Add(sb);

    }

    private void OnClickLeftButton() {
        SetCN(cn - 1);
    }

    private void OnClickRightButton() {
        SetCN(cn + 1);
    }

    private void SetCN(int cn) {

        this.cn = cn;

        // With 13 visible cards, 13 / 6 - 1 = 1 plus one for the remainder gives pages 0 to 2.
        // With none, mn is -1 and the right button stays hidden.
        mn = sbList.Count / 6 - 1;
        if (sbList.Count % 6 > 0) {
            mn++;
        }

        leftButton.gameObject.SetActive(cn > 0);
        rightButton.gameObject.SetActive(cn < mn);

        int start = cn * 6;
        int end = start + 6;

        for (int i = 0; i < sbList.Count; i++) {
            // Cards that exist only in sbList_All are left untouched here.
            sbList[i].gameObject.SetActive(i >= start && i < end);
        }
    }

    private void OnSelect(UI_SkinBox sb) {
        GameSkinManager.GetInstance().SetCurrentGameSkin(sb.GS);
        widget.SetColor(sb.image.color);
        widget.ReplaceSprite(sb.image.sprite);
    }

    private void Start() {
        Load();
        SetCN(0);
        leftButton.onClick.AddListener(OnClickLeftButton);
        rightButton.onClick.AddListener(OnClickRightButton);
    }

    private void OnEnable() {
        if (GameSkinManager.GetInstance().Load_Server()) {
            // A count mismatch means some hidden skins are still excluded. Those activated since
            // then are added and the current page is redrawn.
            if (sbList_All.Count != sbList.Count) {
                for (int i = 0; i < sbList_All.Count; i++) {
                    if (sbList_All[i].GS.isHide && sbList_All[i].GS.isActivate && !sbList.Contains(sbList_All[i])) {
                        sbList.Add(sbList_All[i]);
                    }
                }
                SetCN(cn);
            }
        }
    }

}
