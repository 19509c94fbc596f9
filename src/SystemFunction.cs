/*
 * Provides system actions: creating player units, showing and hiding the game-over image with its
 * own music, and opening a URL after the player confirms in a dialog. OpenIWGameOver and
 * CloseIWGameOver form a pair that shares one static AudioSource.
 */
using UnityEngine;
[FunctionClassInfo(Name = "系统函数", Index = 100)]
public class SystemFunction : FunctionRoot_Action
{
    [FunctionInfoAttribute(Name = "为所有玩家创建角色", Explain = "这是一个系统函数，请不要多次调用！")]
    static public void CreatePlayerUnit()
    {
        Game.GetInstance().CreatePlayerUnit();
    }
    static AudioSource iw_GameOverAS;
    // 打开结束画面
    public static void OpenIWGameOver()
    {
        UI_Game uig = UI_Game.GetInstance();
        if (uig != null) { uig.SetIWGameOverImageEnable(true); }
        // 关掉游戏BGM，换结束图片BGM
        string sound = GameData.GetInstance().Gatd.GetIWAudioID();
        // A null or empty audio ID from the game data falls back to the "IW_GameOver" sound.
        if (sound == null || sound.Length <= 0) { sound = "IW_GameOver"; }
        MusicManager.StopPlaying(MusicManager.GetCurrentBGMusic());
        MusicManager.CreateSound(MusicManager.Get(sound));
        // Kept so CloseIWGameOver can delete this source; opening twice overwrites the reference
        // to the first one.
        iw_GameOverAS = MusicManager.LastCreatedAudioSource();
    }
    // 关掉结束图片
    public static void CloseIWGameOver()
    {
        MusicManager.StartPlaying(MusicManager.GetCurrentBGMusic());
        UI_Game uig = UI_Game.GetInstance();
        if (uig != null) { uig.SetIWGameOverImageEnable(false); }
        // 停止结束图片BGM
        if (iw_GameOverAS != null) { MusicManager.Delete(iw_GameOverAS); iw_GameOverAS = null; }
    }
    /// <summary>
    /// Carries the URL from OpenUrl to the confirm callback, since OpenUrl_ takes no arguments; a
    /// second OpenUrl before confirming replaces it.
    /// </summary>
    static string lastUrl;
    [FunctionInfoAttribute(Name = "打开网站", Text = "打开·网站", Explain = "请不要干坏事哦！")]
    public static void OpenUrl(string url = "https://www.xxxxxx.com/", string label = null)
    {
        // 弹出确认窗口
        lastUrl = url;
        if (label != null && label.Length > 0)
        {
            // 将 名字 作为 URL 显示
            UI_Confirmed.Create("打开网站", "你想打开 [" + label + "] 吗", OpenUrl_);
        }
        else
        {
            // 将 url 作为 URL 显示
            UI_Confirmed.Create("打开网站", "你想打开 [" + url + "] 网站吗", OpenUrl_);
        }
    }
    private static void OpenUrl_()
    {
        Application.OpenURL(lastUrl);
    }
}
