/// <summary>
/// 编辑器管理: which kind of editing is going on. The world editor is opened from inside a level of
/// a game world whose attributes mark it as an editor level; it offers only the data that level
/// makes available. Every other editing is common.
/// </summary>
public static class EditorManager
{
    public enum EditorMode
    {
        [Info(Name = "普通")]
        Common = 0,
        [Info(Name = "世界")]
        World = 1,
    }

    public static EditorMode GetEditorMode()
    {
        GameData gd = GameData.GetInstance();
        if (gd != null && gd.Gatd != null && gd.Gatd.IsEditorLevel())
        {
            return EditorMode.World;
        }
        return EditorMode.Common;
    }
}
