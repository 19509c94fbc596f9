using System;
using System.Net.Sockets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// What NetManager hands its callbacks: a message read from the connection (type, data, the sender's userInfo,
/// error), or the result of connecting, opening a server or losing a connection (be, error).
/// </summary>
public class NetCallbackInfo
{
    public string type;
    /// <summary>
    /// Connecting or opening succeeded; for a message, it came without error.
    /// </summary>
    public bool be;
    /// <summary>
    /// Why it failed; null when it did not.
    /// </summary>
    public string error;
    /// <summary>
    /// The sender of a message, as its NetMessage or the server gave it.
    /// </summary>
    public UserInfo userInfo;
    /// <summary>
    /// On a LAN host, the client's connection that the message came from or that was lost
    /// (NetManager.GetSocketID gives its id).
    /// </summary>
    [JsonIgnore]
    public Socket sk;

    JToken data;

    /// <summary>
    /// The message data as T; default(T) when there is none or it does not fit T.
    /// </summary>
    public T GetData<T>()
    {
        if (data == null || data.Type == JTokenType.Null)
        {
            return default(T);
        }
        try
        {
            return data.ToObject<T>();
        }
        catch (Exception e)
        {
            Debug.Log("读取网络数据错误（" + type + "）：" + e.Message);
            return default(T);
        }
    }

    /// <summary>
    /// Reads one line of the connection: {"type", "data", "userInfo", "error"}. Null when it is no such object.
    /// </summary>
    public static NetCallbackInfo Parse(string line)
    {
        try
        {
            JObject jo = JObject.Parse(line);
            NetCallbackInfo nci = new NetCallbackInfo();
            nci.type = (string)jo["type"];
            nci.error = (string)jo["error"];
            nci.be = nci.error == null;
            nci.data = jo["data"];
            JToken ui = jo["userInfo"];
            if (ui != null && ui.Type == JTokenType.Object)
            {
                nci.userInfo = ui.ToObject<UserInfo>();
            }
            return nci;
        }
        catch (Exception e)
        {
            Debug.Log("网络消息格式错误：" + e.Message);
            return null;
        }
    }
}
