/*
 * Builds and runs the virtual key overlay, one live instance at a time. The instance collects its
 * UI_VirtualKey children and shows the node sets chosen by the global VirtualKeyInfo. It gives
 * each key a saved or default VirtualKeyInfo_Single, matched by KeyCode name, which is also how
 * the static T methods find keys to show, hide or rebind. In set mode, double-clicking a key opens
 * an attribute editor, and the save, cancel and reset buttons all end in Close, which raises
 * E_OnClose, saves VirtualKeyInfo and destroys the overlay. Any VirtualKeyInfo save raises
 * E_OnSave, which reapplies layout, scale and alpha here.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[FunctionClassInfo(Name = "虚拟按键")]
public class UI_VirtualKeyManager : MonoBehaviour {

    #region Static

    private static UI_VirtualKeyManager instance;

    #region Switch
    [FunctionInfo(Name = "显示全部", Text = "显示全部虚拟按键", Explain = "不能在游戏开始时使用")]
    public static void TShowAll()
    {
        if (Instance != null) Instance.Show();
    }

    [FunctionInfo(Name = "隐藏全部", Text = "隐藏全部虚拟按键", Explain = "不能在游戏开始时使用")]
    public static void THideAll()
    {
        if (Instance != null) Instance.Hide();
    }

    [FunctionInfo(Name = "隐藏", Text = "隐藏按键为·的虚拟按键", Explain = "不能在游戏开始时使用")]
    public static void THide(string key)
    {
        // Matches the KeyCode name as text, such as "Space"; with no instance or no match it does
        // nothing.
        if (Instance != null)
        {
            var vk = Instance.GetVK(key);
            if (vk)
            {
                vk.gameObject.SetActive(false);
            }
        }
    }

    [FunctionInfo(Name = "显示", Text = "显示按键为·的虚拟按键", Explain = "不能在游戏开始时使用")]
    public static void TShow(string key)
    {
        if (Instance != null)
        {
            var vk = Instance.GetVK(key);
            if (vk)
            {
                vk.gameObject.SetActive(true);
            }
        }
    }

    [FunctionInfo(Name = "设置按键", Text = "设置按键·的虚拟按键为·", Explain = "不能在游戏开始时使用")]
    public static void TSetKey(string key, KeyCode kc)
    {
        if (Instance != null)
        {
            var vk = Instance.GetVK(key);
            if (vk)
                vk.SetKeyCode(kc);
        }
    }
    #endregion 

    public UI_VirtualKey GetVK(string key)
    {
        for (int i = 0; i < vkList.Count; i++)
        {
            // The first key whose KeyCode name equals the text wins; null when none matches.
            if (vkList[i].kc.ToString() == key)
            {
                return vkList[i];
            }
        }
        return null;
    }

    public static UI_VirtualKeyManager Instance { get { return instance; } }

    #endregion 

    public GameObject moveVKNode_Old;
    public GameObject moveVK;
    public GameObject moveVRNode;
    public GameObject moveVKNode;
    public GameObject keyVKNode;
    public Button saveButton;
    public Button cancelButton;
    public Button reButton;
    public Button globalSetButton;
    public GameObject setPanel;

    public List<UI_VirtualKey> vkList = new List<UI_VirtualKey>();

    #region Editor

    private Vector3 initPos;

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public event Data.D_Void E_OnClose;

    /// <summary>
    /// useSet is stored here and reaches every key later, in the delayed SetVirtualKey; set mode
    /// also shows the settings panel.
    /// </summary>
    public static UI_VirtualKeyManager Create(bool useSet = true)
    {
        var uivk = OBJ.CreateUI("UI/Game/UI_VirtualKeyManager").GetComponent<UI_VirtualKeyManager> ();
        uivk.useSet = useSet;
        if (useSet) uivk.setPanel.gameObject.SetActive(true);
        return uivk;
    }

    private void Awake()
    {
        // A newer overlay replaces the old one, whose Close saves the settings and destroys it.
        if (instance) instance.Close();
        instance = this;

        VirtualKeyInfo.E_OnSave += SetVirtualKeyInfo;

        // Keys are gathered from this object and again from moveVKNode and keyVKNode. The Contains
        // test keeps a key found twice to one entry, so it gets one double-click handler.
        var vks = GetComponentsInChildren<UI_VirtualKey>();
        for (int i = 0; i < vks.Length; i++)
        {
            if (!vkList.Contains(vks[i])) vkList.Add(vks[i]);
        }
        vks = moveVKNode.GetComponentsInChildren<UI_VirtualKey>();
        for (int i = 0; i < vks.Length; i++)
        {
            if (!vkList.Contains(vks[i])) vkList.Add(vks[i]);
        }
        vks = keyVKNode.GetComponentsInChildren<UI_VirtualKey>();
        for (int i = 0; i < vks.Length; i++)
        {
            if (!vkList.Contains(vks[i])) vkList.Add(vks[i]);
        }

        for (int i = 0; i < vkList.Count; i++)
        {
            vkList[i].E_OnDoubleClick += OnOpenOAE;
        }

        saveButton.onClick.AddListener(OnSave);
        cancelButton.onClick.AddListener(OnCancel);
        reButton.onClick.AddListener(OnRe);
        globalSetButton.onClick.AddListener(OnClickGlobalSet);
    }

    /// <summary>
    /// 重置全部数据
    /// </summary>
    private void OnRe()
    {
        // Installs a fresh VirtualKeyInfo with its field defaults, and Close saves it, so the
        // saved per-key list is replaced by an empty one.
        VirtualKeyInfo.Set(new VirtualKeyInfo());
        Close();
    }

    private void OnSave()
    {
        // Each key writes its current position into its settings before Close saves them.
        for (int i = 0; i < vkList.Count; i++)
        {
            vkList[i].SaveVKI();
        }
        Close();
    }

    /// <summary>
    /// 取消设置
    /// </summary>
    private void OnCancel()
    {
        // Puts back lastVKI, captured in SetVirtualKey, as the current settings; Close then saves
        // it.
        VirtualKeyInfo.Set(lastVKI);
        Close();
    }

    private void Close()
    {
        // Listeners run before the save and the destroy. Save raises E_OnSave, which still reaches
        // this object's SetVirtualKeyInfo because it is unsubscribed only in OnDestroy.
        if (E_OnClose != null) E_OnClose();
        VirtualKeyInfo.Save();

        Destroy(gameObject);
    }

    UI_ObjectAttributesEditor oae;
    UI_VirtualKey currentSetVK;
    VirtualKeyInfo_Single currentSetVKI;
    bool isSaveVK;

    private void OnOpenOAE(UI_VirtualKey vk)
    {
        // currentSetVKI is one reused object, filled through Copy with the key's settings before
        // editing; OnCloseOAE rolls back to it.
        currentSetVK = vk;
        if (currentSetVKI == null) currentSetVKI = new VirtualKeyInfo_Single();
        currentSetVKI.Copy(currentSetVK.vki);
        // One editor is created and then reused: later double-clicks clear it and load the new
        // key.
        if (oae == null)
        {
            oae = UI_ObjectAttributesEditor.Create(transform);
            oae.E_OnSave += OnSaveOAE;
            oae.E_OnClose += OnCloseOAE;
        }
        else
        {
            oae.Clear();
        }

        oae.Add(vk.vki);
        oae.SetInit(vk.defVKI);
    }
    private void OnSaveOAE()
    {
        isSaveVK = true;
    }

    /// <summary>
    /// Without a save the key is rolled back to the snapshot. Either way Set reapplies position,
    /// scale and alpha, and the flag is cleared for the next edit.
    /// </summary>
    private void OnCloseOAE()
    {
        oae = null;
        if (currentSetVK != null)
        {
            if (!isSaveVK)
                currentSetVK.ReVKI(currentSetVKI);
            currentSetVK.Set();
        }
        isSaveVK = false;
    }

    /// <summary>
    /// Edits the global VirtualKeyInfo. Closing the editor saves it, and through E_OnSave the
    /// overlay reapplies it.
    /// </summary>
    public void OnClickGlobalSet()
    {
        if (oae == null)
            oae = UI_ObjectAttributesEditor.Create(transform);
        oae.Add(VirtualKeyInfo.Get());
        oae.E_OnClose += OnGlobalSetEnd;
    }

    private void UpdateVKAlpha()
    {
        // Keys that have no settings yet, before SetVirtualKey runs, are skipped.
        var vki = VirtualKeyInfo.Get();
        for (int i = 0; i < vkList.Count; i++)
        {
            if (vkList[i].vki == null) continue;
            vkList[i].vki.SetDefAlpha(vki.defVKAlpha);
            vkList[i].vki.SetDefAlphaScale(vki.defVKAlphaScale);
            vkList[i].vki.SetClickAlpha(vki.clickVKAlpha);
            vkList[i].vki.SetClickAlphaScale(vki.clickVKAlphaScale);
            vkList[i].UpdateAlpha();
        }
    }

    private void OnGlobalSetEnd()
    {
        VirtualKeyInfo.Save();
    }

    #endregion 

    void Start()
    {
        SetVirtualKeyInfo();
        initPos = transform.position;
        // Layout and scale are applied now, while per-key setup waits for the call scheduled
        // through Timer.Create_DelayFrame.
        Timer.Create_DelayFrame(Start_, 0);
    }

    void Start_()
    {
        SetVirtualKey();
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
        VirtualKeyInfo.E_OnSave -= SetVirtualKeyInfo;
    }

    private void SetVirtualKeyInfo()
    {
        var vki = VirtualKeyInfo.Get();
        // Two independent switches: UseDirectionKey picks moveVK over moveVKNode_Old, and useVR
        // picks moveVRNode over moveVKNode. Each node is then scaled uniformly by its ratio;
        // controlVKSizeRatio 1.2 gives keyVKNode a scale of (1.2,1.2,1.2).
        if (vki.UseDirectionKey())
        {
            moveVKNode_Old.gameObject.SetActive(false);
            moveVK.gameObject.SetActive(true);
        }
        else
        {
            moveVKNode_Old.gameObject.SetActive(true);
            moveVK.gameObject.SetActive(false);
        }
        if(vki.useVR)
        {
            moveVRNode.gameObject.SetActive(true);
            moveVKNode.gameObject.SetActive(false);
        }
        else
        {
            moveVRNode.gameObject.SetActive(false);
            moveVKNode.gameObject.SetActive(true);
        }

        keyVKNode.transform.localScale = Vector3.one * vki.controlVKSizeRatio;
        moveVKNode.transform.localScale = Vector3.one * vki.moveVKSizeRatio;
        moveVRNode.transform.localScale = Vector3.one * vki.moveVRSizeRatio;

        UpdateVKAlpha();
    }

    VirtualKeyInfo lastVKI;

    private void SetVirtualKey()
    {
        var vki = VirtualKeyInfo.Get();
        if (vki.vkiList == null) vki.vkiList = new List<VirtualKeyInfo_Single>();

        // The result of Tool.CopyOjbect, taken before anything changes, is what OnCancel restores.
        lastVKI = (VirtualKeyInfo)Tool.CopyOjbect(vki);

        var list = vki.vkiList;

        // Null entries are removed so GetVKI can read key. Stepping i back rechecks the slot the
        // next entry shifted into, so [a, null, null, b] becomes [a, b].
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] == null)
            {
                list.RemoveAt(i);
                i--;
            }
        }

        for (int i = 0; i < vkList.Count; i++)
        {
            // A key's default is its placed world position, size 1 and the prefab's alpha values.
            var defVKI = new VirtualKeyInfo_Single();
            defVKI.pos = VectorData.Create(vkList[i].rt.position);
            defVKI.size = 1;
            defVKI.S_ClickAlpha = vkList[i].initClickAlpha;
            defVKI.S_DefAlpha = vkList[i].initDefAlpha;

            vkList[i].SetDefVKI(defVKI);

            // A key with no saved entry gets a copy of its default, tagged with its KeyCode name
            // and added to the list, so every key ends up with an entry.
            var temp = GetVKI(list, vkList[i].GetKeyCode().ToString());
            if (temp == null)
            {
                temp = (VirtualKeyInfo_Single)Tool.CopyOjbect(defVKI);
                temp.key = vkList[i].GetKeyCode().ToString();
                list.Add(temp);
            }
            temp.SetDefAlpha(vki.defVKAlpha);
            temp.SetClickAlpha(vki.clickVKAlpha);
            temp.SetDefAlphaScale(vki.defVKAlphaScale);

            vkList[i].SetVKI(temp);
            vkList[i].Set();
            vkList[i].UseSet = useSet;
        }
    }

    public VirtualKeyInfo_Single GetVKI(List<VirtualKeyInfo_Single> list, string key)
    {
        // Linear search that returns the first entry whose key matches; entries must not be null.
        if (list == null) return null;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].key == key)
                return list[i];
        }
        return null;
    }

    /// <summary>
    /// Sets alpha on every key directly without touching their settings; the next UpdateAlpha on a
    /// key replaces it.
    /// </summary>
    public void SetAlpha(float value)
    {
        for (int i = 0; i < vkList.Count; i++)
        {
            vkList[i].SetAlpha(value);
        }
    }

    bool useSet;
}
