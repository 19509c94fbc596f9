/*
 * Holds the global virtual key settings and the per-key list as one shared, lazily loaded instance
 * stored in InternalData. Get loads or creates it on first use, Set swaps it without saving, and
 * Save writes it and raises E_OnSave.
 */
using System.Collections.Generic;
using UnityEngine;

public class VirtualKeyInfo
{
    const string VKI = "[VirtualKeyInfo_New]";
    static VirtualKeyInfo vki;

    static public Data.D_Void E_OnSave;

    [Info(Name = "使用十字按键")]
    public bool useDK;
    public bool useOldMoveKey;
    [Info(Name = "控制按键大小比例")]
    public float controlVKSizeRatio = 1;
    [Info(Name = "移动按键大小比例")]
    public float moveVKSizeRatio = 1;
    public float moveVRSizeRatio = 1;
    public float defVKAlpha = 0.5f;
    public float clickVKAlpha = 1;
    [Info(Name = "默认按键透明度")]
    public float defVKAlphaScale = 1;
    [Info(Name = "按下按键透明度")]
    public float clickVKAlphaScale = 1;
    public bool useVR = false;

    public List<VirtualKeyInfo_Single> vkiList;

    public bool UseDirectionKey()
    {
        // The local flag wins; otherwise GameData's Gatd.useDK decides, and it is false when there
        // is no GameData.
        if (useDK) return true;
        if (GameData.GetInstance() != null)
            return GameData.GetInstance().Gatd.useDK;
        return false;
    }

    static public void Set(VirtualKeyInfo vki)
    {
        VirtualKeyInfo.vki = vki;
    }
    static public VirtualKeyInfo Get()
    {
        if (vki != null) return vki;
        if (!InternalData.IsExists(VKI))
        {
            vki = new VirtualKeyInfo();
        }
        else
        {
            vki = InternalData.Load<VirtualKeyInfo>(VKI);
        }
        return vki;
    }

    static public void Save()
    {
        // E_OnSave is raised even when there was nothing to write.
        if (vki != null) InternalData.Save(VKI, vki);
        if(E_OnSave != null)
        {
            E_OnSave();
        }
    }
}
