using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// The game's shared settings: the folders of the game files, the platform, the version and the saved resolution.
/// Every folder lies in the run's data folder (Application.persistentDataPath).
/// </summary>
public class Data
{
    public delegate void D_Void();

    [System.AttributeUsage(System.AttributeTargets.All)]
    public class InfoAttribute : global::InfoAttribute { }
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class SkillInfoAttribute : global::SkillInfoAttribute { }

    public static string GameFilePath => Application.persistentDataPath + "/GameFile";
    public static string GameFilePath_Official => GameFilePath + "/官方";
    public static string GameFileSavePath => GameFilePath + "/我的游戏";
    public static string GameFileSavePath_AutoBackup => GameFilePath + "/自动备份";
    public static string ServerDownloadPath => GameFilePath + "/下载";
    public static string ServerDownloadPath_DCF => Application.persistentDataPath + "/DownloadCache";
    public static string MaterialPackagePath => GameFilePath + "/素材包";
    public const string GameFilePrefix = "AG_";

    public static GamePlatform GamePlatform = GamePlatform.PC;
    /// <summary>Set when the stored last-used version is older than this one.</summary>
    public static bool isNewVer;
    public const string QG = "123456789";

    /// <summary>Marks "no position".</summary>
    public static readonly Vector2 NullVector2 = new Vector2(-99999, -99999);
    public static readonly Vector3 NullVector3 = new Vector3(-99999, -99999, -99999);

    public static KeyCode MoveLeft = KeyCode.A;
    public static KeyCode MoveRight = KeyCode.D;
    public static KeyCode MoveUp = KeyCode.W;
    public static KeyCode MoveDown = KeyCode.S;
    public static KeyCode Jump = KeyCode.J;

    public static float GetGameVer()
    {
        return 1.0f;
    }

    public class ResolutionData
    {
        public int width;
        public int height;
        public bool fullScreen;
    }

    const string RESOLUTION_KEY = "[ResolutionData]";

    /// <summary>The saved resolution, or the screen's current one.</summary>
    public static ResolutionData GetResolutionData()
    {
        if (PlayerPrefs.HasKey(RESOLUTION_KEY))
        {
            return JsonConvert.DeserializeObject<ResolutionData>(PlayerPrefs.GetString(RESOLUTION_KEY));
        }
        return new ResolutionData { width = Screen.width, height = Screen.height, fullScreen = Screen.fullScreen };
    }

    public static void SetResolution(ResolutionData rd)
    {
        Screen.SetResolution(rd.width, rd.height, rd.fullScreen);
    }

    public static void SetResolutionData(int width, int height, bool fullScreen)
    {
        PlayerPrefs.SetString(RESOLUTION_KEY, JsonConvert.SerializeObject(new ResolutionData { width = width, height = height, fullScreen = fullScreen }));
    }
}
