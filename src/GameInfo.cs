/*
 * Bundles a game's three data records, its icon sprite and the folder location taken from a game
 * path. The three Create overloads fill these same fields from a GameData, from records passed in
 * directly, or by reading files from a local folder; each derives filePath and fileName through
 * SetPathInfo. IsError then reports whether any record is still missing, which the direct and
 * folder overloads can leave so.
 */
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class GameInfo
{
    public Sprite icon;

    //ローカルへ保存する
    public GameInfoData gid;
    public ExtendedGameInfoData egid;
    public GameAttributeData gad;

    //以下サーバーへの保存は行わない予定（どちらもないと使えません

    public bool autoUpdate;//自動としてつねにアップデートするか、アップデート時に最新に変更し続けるか

    //--------------------
    public string filePath;
    public string fileName;

    #region A

    //gidデータからパスを設定するのが使いやすいので、自動で行う
    public void SetPathInfo(string gamePath)
    {
        // Splits the path into the parent folder and the last segment, e.g. "C:/Games/Foo" gives
        // filePath "C:/Games" and fileName "Foo"; a root path has no Parent, so the next line
        // would throw.
        DirectoryInfo GameDirInfo = new DirectoryInfo(gamePath);
        filePath = GameDirInfo.Parent.FullName;
        fileName = GameDirInfo.Name;
    }

    public bool IsError()
    {
        // Icon and path fields are not checked; only the three records decide.
        if (gid == null || egid == null || gad == null)
        {
            return true;
        }
        return false;
    }


    //サーバーへデータを送信する場合はこちらを使用する
    public static void Create_Server(string id, ClientControl.D_Callback_JTI callback)
    {
        // Only the id travels as content, and the reply comes back through callback rather than a
        // return value.
        var jti = new JsonTI();
        jti.content = id;
        ClientControl.Send(jti, callback);
    }

    //GameDataからセットアップする
    public static GameInfo Create(GameData gd)
    {
        GameInfo ret = new GameInfo();
        ret.SetPathInfo(gd.gid.GetFileFullPath());

        ret.gid = gd.gid;
        ret.egid = gd.egid;
        ret.gad = gd.gatd;

        ret.icon = gd.egid.GetIconSprite();

        return ret;
    }

    //直接データを入力
    public static GameInfo Create(GameInfoData gid, ExtendedGameInfoData egid, GameAttributeData gatd = null)
    {
        if (gid == null ||
            egid == null)
        {
            return null;
        }

        GameInfo ret = new GameInfo();
        // Path sources are tried in order LocalPath, server path, file path; if all are null,
        // filePath and fileName stay null.
        if (gid.LocalPath != null)
        {
            ret.SetPathInfo(gid.LocalPath);
        }
        else if (gid.GetServerFullPath() != null)
        {
            ret.SetPathInfo(gid.GetServerFullPath());
        }
        else if (gid.GetFileFullPath() != null)
        {
            ret.SetPathInfo(gid.GetFileFullPath());
        }

        ret.gid = gid;
        ret.egid = egid;
        ret.gad = gatd;

        ret.icon = egid.GetIconSprite();

        return ret;
    }


    //ローカル専用処理！
    //パスが正しくないと読み込めないのでフルパスを入力すること
    public static GameInfo Create(string gamePath)
    {
        GameInfo ret = new GameInfo();

        ret.SetPathInfo(gamePath);

        // The same folder is read three times, once per data type; a folder without a readable
        // GameInfoData is no game, so null is returned as the direct-data Create does.
        ret.gid = GameEditor.GameFileToData<GameInfoData>(gamePath, null);
        if (ret.gid == null)
        {
            return null;
        }
        // Stores the folder path on the loaded record so later GetFileFullPath calls can find it.
        ret.gid.SetFileFullPath_New(gamePath);
        ret.egid = GameEditor.GameFileToData<ExtendedGameInfoData>(gamePath, null);
        ret.gad = GameEditor.GameFileToData<GameAttributeData>(gamePath, null);

        if (ret.egid != null)
        {
            ret.icon = ret.egid.GetIconSprite();
        }

        return ret;
    }

    #endregion
}
