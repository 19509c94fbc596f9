/// <summary>
/// 编辑器属性数据 (GameAttributeData.ead)
/// </summary>
public class EditorAttributeData
{
    /// <summary>
    /// A game-world level that the player may edit (GameAttributeData.IsEditorLevel).
    /// </summary>
    [Info(Name = "编辑器关卡")]
    public bool isEditorLevel = false;

    public EditorAttributeData() { }
}
