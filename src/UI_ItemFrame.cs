using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 物品框
/// One item of the item panel: icon, name and uses left; clicking it selects it.
/// </summary>
public class UI_ItemFrame : MonoBehaviour
{
    /// <summary>
    /// The item shown.
    /// </summary>
    [System.NonSerialized]
    public ItemData id;

    public Image iconImage;
    public Text nameText;
    public Text countText;
    /// <summary>
    /// Shown while the frame is selected.
    /// </summary>
    public GameObject selectImage;

    private UI_ItemPanel panel;

    public static UI_ItemFrame Create(Transform parent, UI_ItemPanel panel, ItemData id)
    {
        UI_ItemFrame itf = OBJ.CreateUI("UI/Game/UI_ItemFrame", parent).GetComponent<UI_ItemFrame>();
        itf.panel = panel;
        itf.id = id;
        itf.iconImage.sprite = id.GetSprite();
        itf.nameText.text = id.GetName();
        itf.UpdateCount();
        return itf;
    }

    public void SetSelect(bool be)
    {
        selectImage.SetActive(be);
    }

    public void OnClick()
    {
        if (panel != null)
        {
            panel.Select(id);
        }
    }

    void UpdateCount()
    {
        // A negative count (use without limit) shows no number, as on the selected item's resource (SK_ItemControl).
        countText.text = id.GetCanUseCount() < 0 ? string.Empty : "x" + id.GetCanUseCount();
    }

    private void Update()
    {
        if (id != null)
        {
            UpdateCount();
        }
    }
}
