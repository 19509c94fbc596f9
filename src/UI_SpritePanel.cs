/*
 * Create builds the panel from its view, stores the callback and fills the list through Load.
 * While enabled, the panel stands in UIManager's list. Choosing an entry hands its SpriteData to
 * the callback and destroys the panel. The close button and the return key destroy it without
 * calling back.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Picks a picture from the sprites SpriteManager knows (SpriteManager.Spda): each is shown by its
/// icon and name, and choosing one hands its SpriteData to the callback and closes the panel.
/// </summary>
public class UI_SpritePanel : MonoBehaviour
{
    public UI_SelectPanel sp;
    public Text infoText;
    public Button closeButton;

    public delegate void D_OnSelectSprite(SpriteData sd);

    private D_OnSelectSprite callback;

    public static UI_SpritePanel Create(D_OnSelectSprite callback)
    {
        UI_SpritePanel spritePanel = OBJ.CreateUI("UI/UI_SpritePanel").GetComponent<UI_SpritePanel>();
        spritePanel.callback = callback;
        spritePanel.Load();
        return spritePanel;
    }

    private void Awake()
    {
        sp.E_OnSelect += OnSelect;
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
        // Only the window in front answers the return key, so each press closes one window.
        if (UIManager.CurrentUI == gameObject && XInput.IsPressReturnKey())
        {
            Close();
        }
    }

    /// <summary>
    /// Lists every sprite that has a picture.
    /// </summary>
    void Load()
    {
        sp.Clear();
        SpriteDataArray spda = SpriteManager.Spda;
        SpriteData[] sds = spda != null ? spda.GetAllDataArray<SpriteData>() : null;
        if (sds != null)
        {
            for (int i = 0; i < sds.Length; i++)
            {
                // Sprites with no id, or with an id SpriteManager gives no picture for, are left
                // out, so infoText counts only listed pictures.
                if (sds[i] == null || sds[i].id == null)
                {
                    continue;
                }
                Sprite sprite = SpriteManager.GetSprite(sds[i].id);
                if (sprite == null)
                {
                    continue;
                }
                UI_SelectFrame sf = sp.Add(sds[i].name);
                sf.SetObject(sprite, sds[i].name);
                // Add(string) made the name the value, so the id replaces it here, and
                // Select(string) finds entries by id.
                sf.value = sds[i].id;
                sf.obj = sds[i];
            }
        }
        infoText.text = sp.GetSelectFrameCount() > 0 ? "选择一张图片" : "没有可用的图片";
    }

    void OnSelect(UI_SelectFrame sf)
    {
        // Entries without a SpriteData in obj are ignored and the panel stays open.
        SpriteData sd = sf.obj as SpriteData;
        if (sd == null)
        {
            return;
        }
        if (callback != null)
        {
            callback(sd);
        }
        Close();
    }

    public void Close()
    {
        // Destroying an enabled panel runs OnDisable first, which takes it out of UIManager's
        // list.
        Destroy(gameObject);
    }
}
