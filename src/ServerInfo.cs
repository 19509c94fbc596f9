using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Address of a server: the room or online server that the game's server hands out (JsonTI.si), or one of the
/// addresses the game itself connects to, read by name from the settings file Resources/NetSettings.json beside the
/// program (read as a plain file, so that the network threads may ask too).
/// </summary>
public class ServerInfo
{
    public string ip;
    public int port;
    /// <summary>
    /// Turns online mode on when the game connects to this server (Game_Online.RunNet).
    /// </summary>
    public bool autoOpen;

    const string SETTINGS_FILE = "Resources/NetSettings.json";
    static readonly object settingsLock = new object();
    static Dictionary<string, ServerInfo> settings;

    /// <summary>
    /// The address the settings file gives under name ("GameServer", "RoomServer", "OLServer", "LanHost",
    /// "LanBroadcast"), as a new object the caller may change; null when the file has no such entry.
    /// </summary>
    public static ServerInfo GetSetting(string name)
    {
        lock (settingsLock)
        {
            LoadSettings();
            ServerInfo si;
            if (name == null || !settings.TryGetValue(name, out si))
            {
                return null;
            }
            return new ServerInfo() { ip = si.ip, port = si.port, autoOpen = si.autoOpen };
        }
    }

    /// <summary>
    /// Reads the settings file once. Entries are objects {ip, port, autoOpen}; other keys (the file's note) are
    /// skipped. A missing or broken file leaves no address, so what asks for one connects nowhere.
    /// </summary>
    static void LoadSettings()
    {
        if (settings != null)
        {
            return;
        }
        settings = new Dictionary<string, ServerInfo>();
        string path = Path.Combine(AppContext.BaseDirectory, SETTINGS_FILE);
        try
        {
            JObject jo = JObject.Parse(File.ReadAllText(path));
            foreach (var p in jo.Properties())
            {
                if (p.Value.Type != JTokenType.Object)
                {
                    continue;
                }
                ServerInfo si = p.Value.ToObject<ServerInfo>();
                settings[p.Name] = si;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("网络地址设置无法读取（" + path + "）：" + e.Message);
        }
    }
}
