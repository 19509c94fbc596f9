/*
 * Holds descriptions of saved game files and directories. GetData<T> parses a JSON string into a
 * JsonData wrapper and converts the wrapper's payload with GameEditor.JsonToData only when the
 * wrapper's type string equals T's simple type name. On null input, a type mismatch or any
 * exception (which is logged), it returns default(T).
 */
using System;
using System.IO;
using UnityEngine;

public class GameFileInfo
{
    public string path;

    public string updateTime;
    public string createTime;

    public string label;

    public bool isCl;

    public ServerGameInfo sgi;

    public string gidJson;
    public string egidJson;
    public string gadJson;

    public GameFileInfo()
    {

    }

    public T GetData<T>(string jsonData)
    {
        T t = default(T);
        try
        {
            if (jsonData == null) return t;
            JsonData jd = XJson.ToObject<JsonData>(jsonData);

            if (jd != null)
            {
                // The check uses typeof(T).Name, which has no namespace, so two types with the
                // same simple name both pass.
                if(jd.type == typeof(T).Name)
                {
                    t = GameEditor.JsonToData<T>(jd.json);
                
                }
                return t;
            }
            return t;
        }
        catch (Exception e)
        {
            Debug.Log("获取JsonData发生错误！" + e.Message);
        }

        return t;
    }
}

public class GameFileInfoArray
{
    public GameFileInfo[] gfis;

    public int maxCount;

    public int endIndex;

    public string[] RLA;
}

public class GameDirectoryInfo
{
    public string fullPath;

    public GameDirectoryInfo()
    {

    }

    public string GetName()
    {
        if (fullPath == null) return null;
        // Backslashes become '/' so Windows-style paths split on every platform; "a\\b\\save.dat"
        // gives "save".
        return Path.GetFileNameWithoutExtension(fullPath.Replace("\\", "/"));
    }
}

public class GameDirectoryInfoArray
{
    public GameDirectoryInfo[] gdis;
}
