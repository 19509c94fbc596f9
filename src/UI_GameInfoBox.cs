using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 游戏信息框
/// Shows one level: icon, name, author, description and its server figures (downloads, clearance
/// rate, world record). The data comes in by Set, from the level's folder, or from the server
/// (LoadServerGameFileInfo, LoadServerInfo). Clicking the box raises E_OnSelect; with
/// autoCreateGameInfo the box also builds gi as soon as it knows the level's info and details.
/// </summary>
public class UI_GameInfoBox : MonoBehaviour
{
    public delegate void D_OnSelect(UI_GameInfoBox gib);

    public event D_OnSelect E_OnSelect;

    public Image iconImage;
    public Text nameText;
    public Text authorText;
    public Text describeText;
    public Text infoText;

    /// <summary>
    /// The level as a whole (given by Set(GameInfo), or built when autoCreateGameInfo is set).
    /// </summary>
    [System.NonSerialized]
    public GameInfo gi;
    [System.NonSerialized]
    public GameInfoData gid;
    [System.NonSerialized]
    public ExtendedGameInfoData egid;
    /// <summary>
    /// Builds gi from gid, egid and the attributes once gid and egid are known.
    /// </summary>
    public bool autoCreateGameInfo;

    private GameAttributeData gad;
    /// <summary>
    /// Counts requests, so that a reply to an older one is dropped.
    /// </summary>
    private int loadIndex;

    public static UI_GameInfoBox Create(Transform parent)
    {
        return OBJ.CreateUI("UI/UI_GameInfoBox", parent).GetComponent<UI_GameInfoBox>();
    }

    public static UI_GameInfoBox Create(GameData gd, Transform parent)
    {
        UI_GameInfoBox gib = Create(parent);
        gib.Set(gd);
        return gib;
    }

    public void OnClick()
    {
        if (E_OnSelect != null)
        {
            E_OnSelect(this);
        }
    }

    public void Set(GameInfo gi)
    {
        Set(gi.gid);
        Set(gi.egid);
        gad = gi.gad;
        this.gi = gi;
        if (gi.icon != null)
        {
            iconImage.sprite = gi.icon;
        }
    }

    public void Set(GameData gd)
    {
        if (gd == null)
        {
            return;
        }
        Set(gd.gid);
        Set(gd.egid);
        gad = gd.Gatd;
        Set(gd.GetServerGameInfo());
    }

    /// <summary>
    /// Another level drops the details of the one shown before.
    /// </summary>
    public void Set(GameInfoData gid)
    {
        if (gid != this.gid)
        {
            gi = null;
            gad = null;
            if (egid != null)
            {
                Set((ExtendedGameInfoData)null);
            }
        }
        this.gid = gid;
        nameText.text = gid != null ? gid.name : string.Empty;
        authorText.text = gid != null ? gid.author : string.Empty;
        AutoCreateGameInfo();
    }

    public void Set(ExtendedGameInfoData egid)
    {
        this.egid = egid;
        describeText.text = egid != null && egid.describe != null ? egid.describe : string.Empty;
        iconImage.sprite = egid != null ? egid.GetIconSprite() : null;
        AutoCreateGameInfo();
    }

    /// <summary>
    /// The server figures; null clears them.
    /// </summary>
    public void Set(ServerGameInfo sgi)
    {
        if (sgi == null)
        {
            infoText.text = string.Empty;
            return;
        }
        string info = "下载：" + sgi.downloadTimes + "  通关率：" + sgi.GetCRText() + "  赞：" + sgi.GetLike();
        if (sgi.wri != null)
        {
            info += "\n世界纪录：" + sgi.wri.worldRecordName + " " + sgi.wri.worldRecordTime;
        }
        infoText.text = info;
    }

    public void Clear()
    {
        loadIndex++;
        gi = null;
        gad = null;
        Set((GameInfoData)null);
        Set((ExtendedGameInfoData)null);
        Set((ServerGameInfo)null);
    }

    /// <summary>
    /// Asks the server for the level's figures by id.
    /// </summary>
    public void LoadServerInfo(string id)
    {
        int index = ++loadIndex;
        JsonTI jti = new JsonTI();
        jti.type = "[SGI]";
        jti.content = id;
        if (User.GetUserInfo() != null)
        {
            jti.userID = User.GetUserInfo().id;
        }
        ClientControl.Send(jti, (reply) =>
        {
            if (this && index == loadIndex && reply != null && reply.sgi != null)
            {
                Set(reply.sgi);
            }
        });
    }

    /// <summary>
    /// Asks the server for the level's details (description, attributes, figures) by its server
    /// path, or without one by its id ("[FAGF]"); callback runs when the reply is in.
    /// </summary>
    public void LoadServerGameFileInfo(string serverPath, Data.D_Void callback = null, string id = null)
    {
        int index = ++loadIndex;
        if (serverPath == null && id == null)
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }
        JsonTI jti = new JsonTI();
        jti.type = serverPath != null ? "[GGF]" : "[FAGF]";
        jti.content = serverPath;
        jti.gffi = serverPath != null ? null : new GameFileFindInfo { id = id };
        ClientControl.Send(jti, (reply) =>
        {
            if (!this || index != loadIndex)
            {
                return;
            }
            if (reply != null && reply.gfia != null && reply.gfia.gfis != null && reply.gfia.gfis.Length > 0)
            {
                reply.gfi = reply.gfia.gfis[0];
            }
            if (reply != null && reply.gfi != null)
            {
                gad = reply.gfi.GetData<GameAttributeData>(reply.gfi.gadJson);
                Set(reply.gfi.GetData<ExtendedGameInfoData>(reply.gfi.egidJson));
                if (reply.gfi.sgi != null)
                {
                    Set(reply.gfi.sgi);
                }
            }
            if (callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// Shows gid and fetches its details: from the local copy when there is one, else from the
    /// server; callback runs when they are in (egid stays null when they could not be had).
    /// </summary>
    public void LoadGameInfo(GameInfoData gid, Data.D_Void callback)
    {
        Set(gid);
        if (gid == null)
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }
        gid.LoadLocalPath();
        if (gid.LocalPath != null)
        {
            loadIndex++;
            gad = GameEditor.GameFileToData<GameAttributeData>(gid.LocalPath);
            Set(GameEditor.GameFileToData<ExtendedGameInfoData>(gid.LocalPath));
            LoadServerInfo(gid.id);
            if (callback != null)
            {
                callback();
            }
        }
        else
        {
            string path = gid.GetServerFullPath() != null ? gid.GetServerFullPath() : gid.GetFileFullPath();
            LoadServerGameFileInfo(path, callback, gid.id);
        }
    }

    void AutoCreateGameInfo()
    {
        if (autoCreateGameInfo && gid != null && egid != null)
        {
            gi = GameInfo.Create(gid, egid, gad);
        }
    }
}
