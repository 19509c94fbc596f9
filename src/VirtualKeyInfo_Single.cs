/// <summary>
/// The saved layout of one on-screen key (VirtualKeyInfo.vkiList), found by its key name: where it sits, its size
/// and its alpha. Alpha values below 0 are unset and leave the key's own values (UI_VirtualKey.UpdateAlpha).
/// </summary>
public class VirtualKeyInfo_Single
{
    /// <summary>
    /// The KeyCode name of the key.
    /// </summary>
    public string key;
    /// <summary>
    /// World position of the key; null keeps the position of the view.
    /// </summary>
    public VectorData pos;
    [Info(Name = "按键大小")]
    public float size = 1;
    /// <summary>
    /// This key's own alpha, up and pressed; above 0 it wins over the shared alpha.
    /// </summary>
    [Info(Name = "默认透明度")]
    public float S_DefAlpha = -1;
    [Info(Name = "按下透明度")]
    public float S_ClickAlpha = -1;
    /// <summary>
    /// The shared alpha of all keys (VirtualKeyInfo), up and pressed, and their scales.
    /// </summary>
    public float defAlpha = -1;
    public float clickAlpha = -1;
    public float defAlphaScale = -1;
    public float clickAlphaScale = -1;

    public void SetDefAlpha(float value)
    {
        defAlpha = value;
    }

    public void SetClickAlpha(float value)
    {
        clickAlpha = value;
    }

    public void SetDefAlphaScale(float value)
    {
        defAlphaScale = value;
    }

    public void SetClickAlphaScale(float value)
    {
        clickAlphaScale = value;
    }

    /// <summary>
    /// Takes every value of vki (the position as a copy).
    /// </summary>
    public void Copy(VirtualKeyInfo_Single vki)
    {
        if (vki == null)
        {
            return;
        }
        key = vki.key;
        pos = vki.pos == null ? null : new VectorData() { x = vki.pos.x, y = vki.pos.y, z = vki.pos.z };
        size = vki.size;
        S_DefAlpha = vki.S_DefAlpha;
        S_ClickAlpha = vki.S_ClickAlpha;
        defAlpha = vki.defAlpha;
        clickAlpha = vki.clickAlpha;
        defAlphaScale = vki.defAlphaScale;
        clickAlphaScale = vki.clickAlphaScale;
    }
}
