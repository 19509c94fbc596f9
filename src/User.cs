using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The account logged in on this machine; GetUserInfo is null while logged out.
/// Login sends "[LOGIN]" to the game's server with the login key kept from the last login (content), or, when there
/// is none and the player may be asked, with an account name the player types (label; a new name makes a new
/// account). The reply gives the account (userInfo) and its login key (content), which is kept in PlayerPrefs so
/// that later runs log in by themselves. Clear logs out and forgets the key.
/// </summary>
public static class User
{
    public delegate void D_OnLoginEnd(UserInfo ui);

    const string USER_KEY = "[UserKey]";
    const string TYPE_LOGIN = "[LOGIN]";
    const string TYPE_SAVE = "<SaveUser>";
    const string TYPE_REPORT = "<Report>";

    static UserInfo userInfo;
    static bool isLogin;
    static bool showLoginError;
    static int loginGeneration;
    static readonly List<D_OnLoginEnd> loginCallbacks = new List<D_OnLoginEnd>();

    public static UserInfo GetUserInfo()
    {
        return userInfo;
    }

    public static string GetUserID()
    {
        if (userInfo == null)
        {
            return null;
        }
        return userInfo.id;
    }

    public static string GetUserName()
    {
        if (userInfo == null)
        {
            return null;
        }
        return userInfo.name;
    }

    /// <summary>
    /// How many users the logged-in account follows; 0 when logged out.
    /// </summary>
    public static int GetLikeUserCount()
    {
        if (userInfo == null)
        {
            return 0;
        }
        return userInfo.likeUserCount;
    }

    /// <summary>
    /// A login key from an earlier login is kept.
    /// </summary>
    public static bool IsHasUserKey()
    {
        return PlayerPrefs.GetString(USER_KEY, string.Empty).Length > 0;
    }

    /// <summary>
    /// Logs in with the kept key; without one, asks the player for an account name when showUI, else does
    /// nothing. callback gets the account once the server accepted it, and is not called when the login fails
    /// (showUI shows why).
    /// </summary>
    public static void Login(D_OnLoginEnd callback, bool showUI)
    {
        string key = PlayerPrefs.GetString(USER_KEY, string.Empty);
        if (key.Length > 0)
        {
            SendLogin(new JsonTI() { type = TYPE_LOGIN, content = key }, callback, showUI);
            return;
        }
        if (!showUI)
        {
            return;
        }
        UI_TextInputBox.Create((name) =>
        {
            if (name == null || name.Trim().Length <= 0)
            {
                return;
            }
            SendLogin(new JsonTI() { type = TYPE_LOGIN, label = name.Trim() }, callback, true);
        }, "登录 - 请输入账号名字");
    }

    static void SendLogin(JsonTI jti, D_OnLoginEnd callback, bool showUI)
    {
        if (callback != null && !loginCallbacks.Contains(callback))
        {
            loginCallbacks.Add(callback);
        }
        if (showUI)
        {
            showLoginError = true;
        }
        if (isLogin)
        {
            return;
        }
        isLogin = true;
        int generation = loginGeneration;
        ClientControl.Send(jti, (reply) =>
        {
            if (generation != loginGeneration)
            {
                return;
            }
            OnLoginEnd(reply);
        });
    }

    static void OnLoginEnd(JsonTI jti)
    {
        isLogin = false;
        bool showError = showLoginError;
        showLoginError = false;
        D_OnLoginEnd[] callbacks = loginCallbacks.ToArray();
        loginCallbacks.Clear();

        if (jti.IsError() || jti.userInfo == null)
        {
            string error = jti.IsError() ? jti.GetErrorText() : "服务器没有返回账号信息";
            Debug.Log("登录失败：" + error);
            if (showError)
            {
                UI_InfoBox.Create("登录失败", error);
            }
            return;
        }

        userInfo = jti.userInfo;
        // The account's achievements (their level unlocks skins) load once it is logged in.
        AchievementSystem.GetInstance().InitLoadAchievement(null);
        if (jti.content != null && jti.content.Length > 0)
        {
            PlayerPrefs.SetString(USER_KEY, jti.content);
            PlayerPrefs.Save();
        }
        for (int i = 0; i < callbacks.Length; i++)
        {
            callbacks[i](userInfo);
        }
    }

    /// <summary>
    /// Sends the logged-in account (name, icon, save key) to the server. callback (may be null) gets the reply once
    /// it is saved; a failure is shown instead.
    /// </summary>
    public static void Save(ClientControl.D_Callback_JTI callback)
    {
        if (userInfo == null)
        {
            UI_InfoBox.Create("保存失败", "当前账号未登录");
            return;
        }
        ClientControl.Send(new JsonTI() { type = TYPE_SAVE, userInfo = userInfo }, (jti) =>
        {
            if (jti.IsError())
            {
                UI_InfoBox.Create("保存失败", jti.GetErrorText());
                return;
            }
            if (callback != null)
            {
                callback(jti);
            }
        });
    }

    /// <summary>
    /// Logs out and forgets the login key; a login still on its way is dropped.
    /// </summary>
    public static void Clear()
    {
        userInfo = null;
        isLogin = false;
        showLoginError = false;
        loginCallbacks.Clear();
        loginGeneration++;
        PlayerPrefs.DeleteKey(USER_KEY);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Reports a user to the server: type says what about ("GI" a level, "CI" a ranking entry, "OI" online chat),
    /// text is the player's reason, userID the reported user, gid the level and info the reported entry.
    /// </summary>
    public static void Report(string type, string text, string userID, GameInfoData gid, object info)
    {
        if (userInfo == null)
        {
            UI_InfoBox.Create("举报失败", "请先登录！");
            return;
        }
        JsonTI jti = new JsonTI();
        jti.type = TYPE_REPORT;
        jti.label = type;
        jti.content = text;
        jti.userInfo = userInfo;
        jti.infoData = new InfoData();
        jti.infoData.user = userID;
        jti.infoData.gid = gid;
        jti.infoData.data = info;
        ClientControl.Send(jti, (reply) =>
        {
            if (reply.IsError())
            {
                UI_InfoBox.Create("举报失败", reply.GetErrorText());
            }
            else
            {
                UI_InfoBox.Create("举报成功", "已将举报发送给管理员");
            }
        });
    }
}
