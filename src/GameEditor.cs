using System;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// 游戏编辑器: reads game files, and holds what the level editor shares with the rest of the game.
///
/// A game file is a folder "AG_&lt;name&gt;" holding one JSON file per part of GameData, named after the part's
/// class ("GameInfoData.json", "LevelDataArray.json", ...), plus the game's pictures in Sprite/ and sounds in
/// Audio/. A part file holds XJson.ToJson of the part, scrambled with XJson.XEncrypt unless the game's
/// GameAttributeData.noEncryption is set; reading takes either form.
/// </summary>
public static class GameEditor
{
    /// <summary>
    /// 编辑器进入信息: where the editor camera starts when the editor is entered from a game (SK_ToEditor).
    /// </summary>
    public class EditorData
    {
        public float cameraOrthographicSize;
        public Vector3 cameraPos;
        public Rect levelDisplayArea;
        public string editorTutorial;
    }

    public static EditorData ed = new EditorData();

    /// <summary>
    /// The game folder the editor scene loads.
    /// </summary>
    public static string loadFilePath;

    /// <summary>
    /// The level and position a game started from the editor (or returning to it) begins at; null and
    /// Data.NullVector2 when unset.
    /// </summary>
    public static string useLevelId;
    public static Vector2 usePos = Data.NullVector2;

    /// <summary>
    /// The editor's current placing layer and depth.
    /// </summary>
    public static string Layer = "Unit";
    public static float Depth;

    /// <summary>
    /// Runs when the editor has loaded a game.
    /// </summary>
    public static Data.D_Void E_OnLoadGameEnd;

    /// <summary>
    /// The file extension of the part files.
    /// </summary>
    public const string FileExtension = ".json";

    /// <summary>
    /// Reads a whole game from its folder (path, or path/AG_name): every part present in the file, and a new one
    /// for each part missing, except GameInfoData (no game without it: null) and ExtendedGameInfoData (stays
    /// null). gid's path is the folder that holds the game and its name the game folder (GetFileFullPath() is the
    /// game folder).
    /// </summary>
    public static GameData GameFileToGameData(string path, string name = null)
    {
        string dir = GetGameDirectory(path, name);
        if (dir == null || !Directory.Exists(dir))
        {
            Debug.LogError("游戏文件不存在:" + dir);
            return null;
        }
        GameInfoData gid = GameFileToData<GameInfoData>(path, name);
        if (gid == null)
        {
            Debug.LogError("游戏文件不完整(缺少GameInfoData):" + dir);
            return null;
        }
        GameData gd = new GameData();
        gd.gid = gid;
        gd.egid = GameFileToData<ExtendedGameInfoData>(path, name);
        gd.idd = ReadPart<IDData>(dir) ?? new IDData();
        gd.od = ReadPart<OriginData>(dir) ?? new OriginData();
        gd.gatd = ReadPart<GameAttributeData>(dir) ?? new GameAttributeData();
        gd.aada = ReadPart<AttributeAssociationDataArray>(dir) ?? new AttributeAssociationDataArray();
        gd.uda = ReadPart<UnitDataArray>(dir) ?? new UnitDataArray();
        gd.ada = ReadPart<AnimationDataArray>(dir) ?? new AnimationDataArray();
        gd.lda = ReadPart<LevelDataArray>(dir) ?? new LevelDataArray();
        gd.spda = ReadPart<SpriteDataArray>(dir) ?? new SpriteDataArray();
        gd.sda = ReadPart<SkillDataArray>(dir) ?? new SkillDataArray();
        gd.ida = ReadPart<ItemDataArray>(dir) ?? new ItemDataArray();
        gd.gbda = ReadPart<GameBackgroundDataArray>(dir) ?? new GameBackgroundDataArray();
        gd.tda = ReadPart<TriggerDataArray>(dir) ?? new TriggerDataArray();
        gd.auda = ReadPart<AudioDataArray>(dir) ?? new AudioDataArray();
        gd.spda.SetGameData(gd);
        gd.auda.SetGameData(gd);
        return gd;
    }

    /// <summary>
    /// Reads one part (the file "&lt;class name of T&gt;.json") of the game in path, or path/AG_name; default when
    /// the game or the part is missing. A GameInfoData gets the folder that holds the game as its path and the
    /// game folder as its name.
    /// </summary>
    public static T GameFileToData<T>(string path, string name = null)
    {
        string dir = GetGameDirectory(path, name);
        T t = ReadPart<T>(dir);
        if (t is GameInfoData)
        {
            GameInfoData gid = (GameInfoData)(object)t;
            gid.SetFilePath(name == null ? Path.GetDirectoryName(dir.TrimEnd('/')) : path);
            gid.SetFileName(name ?? IO.GetPathLastName(dir));
        }
        else if (t is ExtendedGameInfoData)
        {
            ((ExtendedGameInfoData)(object)t).SetGamePath(dir);
        }
        return t;
    }

    /// <summary>
    /// One part from the text of its file (plain or scrambled JSON); default when it cannot be read.
    /// </summary>
    public static T JsonToData<T>(string json)
    {
        if (string.IsNullOrEmpty(json))
        {
            return default(T);
        }
        if (LooksLikeJson(json))
        {
            try
            {
                return XJson.ToObject<T>(json);
            }
            catch (Exception)
            {
                // Scrambled text can happen to start and end like JSON; it is unscrambled below.
            }
        }
        try
        {
            return XJson.ToObject<T>(XJson.XDecrypt(json));
        }
        catch (Exception e)
        {
            Debug.LogError("数据读取失败(" + typeof(T).Name + "):" + e.Message);
            return default(T);
        }
    }

    /// <summary>
    /// The game folder: path itself, or path/name with the game file prefix added to name when it lacks it.
    /// </summary>
    private static string GetGameDirectory(string path, string name)
    {
        if (path == null)
        {
            return null;
        }
        path = path.Replace("\\", "/");
        if (name == null)
        {
            return path;
        }
        if (name.IndexOf(Data.GameFilePrefix) < 0)
        {
            name = Data.GameFilePrefix + name;
        }
        return path + "/" + name;
    }

    private static T ReadPart<T>(string dir)
    {
        if (dir == null)
        {
            return default(T);
        }
        string file = dir + "/" + typeof(T).Name + FileExtension;
        if (!File.Exists(file))
        {
            return default(T);
        }
        return JsonToData<T>(File.ReadAllText(file, Encoding.UTF8));
    }

    private static bool LooksLikeJson(string s)
    {
        int a = 0;
        int b = s.Length - 1;
        while (a <= b && char.IsWhiteSpace(s[a]))
        {
            a++;
        }
        while (b >= a && char.IsWhiteSpace(s[b]))
        {
            b--;
        }
        if (a >= b)
        {
            return false;
        }
        return (s[a] == '{' && s[b] == '}') || (s[a] == '[' && s[b] == ']');
    }
}
