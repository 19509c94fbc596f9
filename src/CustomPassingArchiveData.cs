/// <summary>
/// 自定义关卡存档数据 (GameArchiveData.cpad): the archive part of a custom challenge; nothing in the game fills it
/// yet, so it saves as an empty object.
/// </summary>
public class CustomPassingArchiveData
{
    public CustomPassingArchiveData() { }
}
