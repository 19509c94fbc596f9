using UnityEngine;

/// <summary>
/// 编辑器界面: the root of the level editor's UI (its object carries the tag "UI_GameEditor", under
/// which OBJ.CreateUI puts the windows it opens in the editor). Its statics carry a test run back
/// into the editor: where the player stood and the archive of the run ("continue test"), and
/// whether the run is the clear run before an upload.
/// </summary>
public class UI_GameEditor : MonoBehaviour
{
    /// <summary>
    /// The tag of the editor's UI root.
    /// </summary>
    public const string TAG = "UI_GameEditor";

    /// <summary>
    /// The test run is the clear run an upload needs, so it starts from the level's own start and
    /// not from the editor's test position.
    /// </summary>
    public static bool isUploadGame = false;

    /// <summary>
    /// 继续测试: the archive of the test run left for the editor.
    /// </summary>
    public static GameArchiveData CTGAD;

    /// <summary>
    /// 继续测试: where the player stood when the test run was left (NullVector2 for none).
    /// </summary>
    public static Vector2 CTPos = Data.NullVector2;

    /// <summary>
    /// 继续测试: the id of the level the player was in.
    /// </summary>
    public static string CTLevelID;

    private void Awake()
    {
        gameObject.tag = TAG;
    }
}
