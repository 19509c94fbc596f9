/*
 * Keeps the extended settings in one shared instance, which is created on first use from data that
 * InternalData stores under a fixed key, or from field defaults when nothing is stored. Save
 * writes that instance back, then refreshes the FPS display and, on PC, applies maxFPS as the
 * target frame rate.
 */
using UnityEngine;
using Newtonsoft.Json;

public class ExtendedSetInfoData {

    [Info(Name = "开启多人游戏模式")]
    public bool openOL;

    [Info(Name = "开启多人游戏聊天")]
    public bool openOLI = true;

    [Info(Name = "其他玩家透明度")]
    public float playerOLAlpha = -1;

    [Info(Name = "玩家留言模式")]
    public PMMode pmMode = PMMode.Barrage;

    [Info(Name = "开启玩家留言")]
    public bool openPM = true;

    [Info(Name = "最大玩家留言数量")]
    public int maxPM = -1;

    [Info(Name = "默认弹幕大小")]
    public int defBSize = 14;

    [Info(Name = "默认弹幕行数")]
    public int defBLineNumber = 3;

    [Info(Name = "默认弹幕显示时间")]
    public int defBShowTime = 8;

    [Info(Name = "开启录像功能")]
    public bool openREC = true;

    [Info(Name = "开启回放功能(世界纪录)")]
    public bool openPlayback = true;

    [Info(Name = "显示FPS")]
    public bool showFPS;

    [Info(Name = "最大FPS")]
    public int maxFPS = 120;

    [Info(Name = "自动复活时间")]
    public float autoReviveTime = -1;

    /// <summary>
    /// Json.NET skips this field when serializing, and unlike the other settings it has no Info
    /// name.
    /// </summary>
    [JsonIgnore]
    public RectShowMode rectShowMode = RectShowMode.Frame;

    [Info(Name = "关闭使用物品确认")]
    public bool closeUseItemConfirm;

    [Info(Name = "编辑器自动备份时间")]
    public float autoBackupTime = 300;

    public enum PMMode {
        [Info(Name = "弹幕")]
        Barrage = 0,
        [Info(Name = "文本")]
        Text = 1,
        [Info(Name = "弹幕和文本")]
        All = 2
    }

    public enum RectShowMode {
        [Info(Name = "设置窗口大小")]
        Window = 0,
        [Info(Name = "添加黑框")]
        Frame = 1
    }

    /// <summary>
    /// Stays null until the first GetInstance call, then holds whatever Load returned.
    /// </summary>
    private static ExtendedSetInfoData instance;

    public static ExtendedSetInfoData GetInstance() {
        if (instance == null) {
            instance = Load();
        }
        return instance;
    }

    public static void Save() {
        // A negative maxFPS is replaced before it is saved or applied, so -1 is stored as 60 and
        // the frame rate becomes 60.
        if (GetInstance().maxFPS < 0) {
            GetInstance().maxFPS = 60;
        }
        InternalData.Save(KEY, GetInstance());
        ShowFPS.Run();
        if (Data.GamePlatform == GamePlatform.PC) {
            Application.targetFrameRate = GetInstance().maxFPS;
        }
    }

    /// <summary>
    /// Returns a new object on every call without touching the cached instance, so a direct call
    /// bypasses the shared settings.
    /// </summary>
    public static ExtendedSetInfoData Load() {
        ExtendedSetInfoData esi = InternalData.Load<ExtendedSetInfoData>(KEY);
        if (esi == null) {
            esi = new ExtendedSetInfoData();
        }
        return esi;
    }

    /// <summary>
    /// Shared by Save and Load, so both read and write the same stored entry.
    /// </summary>
    private const string KEY = "[ESID]";

}
