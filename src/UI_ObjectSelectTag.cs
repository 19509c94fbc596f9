/*
 * Groups UI_ObjectSelectFrame items under a clickable header, inside a GridLayoutGroup whose
 * height follows the item count. Add creates a frame and AddOSF adopts one. Both reparent the
 * frame under the grid, point it back at this tag and refresh the header text and height. Header
 * clicks toggle the grid and raise E_OnClickTag, and item clicks are relayed through E_OnClick.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class UI_ObjectSelectTag : MonoBehaviour {

    public bool isFold;
    public Text text;
    public GridLayoutGroup grid;
    public string tag;

    private List<UI_ObjectSelectFrame> list = new List<UI_ObjectSelectFrame>();

    public delegate void D_OnClickTag(UI_ObjectSelectTag ost);
    public event D_OnClickTag E_OnClickTag;

    public delegate void D_OnClick(UI_ObjectSelectFrame osf);
    public event D_OnClick E_OnClick;

    /// <summary>
    /// The grid's designed size becomes the size of one cell, and its height is collapsed to zero
    /// until items arrive. For example, a 200x40 grid gets 200x40 cells and starts at 200x0.
    /// </summary>
    private void Awake() {
        Vector2 size = grid.GetComponent<RectTransform>().sizeDelta;
        grid.cellSize = size;
        grid.GetComponent<RectTransform>().sizeDelta = new Vector2(size.x, 0);
    }

    public Vector2 GetSize() {
        return grid.GetComponent<RectTransform>().sizeDelta + this.GetComponent<RectTransform>().sizeDelta;
    }

    public Vector2 GetGridSize() {
        return grid.GetComponent<RectTransform>().sizeDelta;
    }

    public Vector2 GetGridFrameSize() {
        return grid.cellSize;
    }

    /// <summary>
    /// Matches by reference on each frame's obj. On a miss, index is set to list.Count, the
    /// position a newly added item would take.
    /// </summary>
    public UI_ObjectSelectFrame GetObjectSelectFrame(object obj, out int index) {
        for (int i = 0; i < list.Count; i++) {
            if (list[i].obj == obj) {
                index = i;
                return list[i];
            }
        }
        index = list.Count;
        return null;
    }

    public UI_ObjectSelectFrame Add(object obj) {
        UI_ObjectSelectFrame osf = UI_ObjectSelectFrame.Create(obj, grid.transform);

        osf.E_OnClick += new UI_ObjectSelectFrame.D_OnClick(OnClick);

        AddOSF(osf);

        return osf;
    }

    private void SetText(string str) {
        // The header shows the tag followed by the item count, e.g. tag Trees with three frames
        // reads Trees[3].
        text.text = str + "[" + list.Count + "]";
    }

    public void AddOSF(UI_ObjectSelectFrame osf) {
        if (!list.Contains(osf)) {
            list.Add(osf);
        }
        osf.ost = this;
        osf.transform.SetParent(grid.transform);
        SetText(tag);
        SetGridSize();
    }

    /// <summary>
    /// Only drops the frame from the list and refreshes the header and height. The frame is neither
    /// destroyed nor reparented.
    /// </summary>
    public void RemoveOSF(UI_ObjectSelectFrame osf) {
        if (list.Contains(osf)) {
            list.Remove(osf);
        }
        SetText(tag);
        SetGridSize();
    }

    private void SetGridSize() {
        RectTransform gridRT = grid.GetComponent<RectTransform>();
        if (grid.gameObject.activeSelf) {
            gridRT.sizeDelta = new Vector2(grid.cellSize.x, grid.cellSize.y * list.Count);
        }
        else {
            gridRT.sizeDelta = new Vector2(grid.cellSize.x, 0);
        }
        // The grid is shifted down by half its height, e.g. three 40-unit cells give height 120
        // and y of -60.
        gridRT.anchoredPosition = new Vector2(gridRT.anchoredPosition.x, gridRT.sizeDelta.y * -0.5f);
    }

    public static UI_ObjectSelectTag Create(string name , Transform parent) {
        UI_ObjectSelectTag ost = OBJ.CreateUI("UI/GameEditor/ObjectSelectTag", parent).GetComponent<UI_ObjectSelectTag>();
        ost.tag = name;
        ost.text.text = name;
        return ost;
    }

    public void SetFold(bool be) {
        isFold = be;
        grid.gameObject.SetActive(isFold);
    }

    public void OnClickTag() {
        SetFold(!isFold);
        // Height is recomputed after the toggle because SetGridSize reads the grid's active state.
        SetGridSize();
        if (E_OnClickTag != null) {
            E_OnClickTag(this);
        }
    }

    public void OnClick(UI_ObjectSelectFrame osf) {
        if (E_OnClick != null) {
            E_OnClick(osf);
        }
    }

}
