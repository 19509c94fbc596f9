/*
 * Carries one message or record whose fields are all optional. GetData<T> passes the untyped data
 * field to XJson.JsonObjectToData to get a typed value.
 */
using UnityEngine;

public class InfoData
{
    public string dataType;

    public object data;

    public string label;

    public string type;
    public string content;
    public string user;
    public int count;

    public long length;

    public GameInfoData gid;

    public string path;
    public UserInfo ui;

    public string uriName;
    public string uri;

    public string time;

    public InfoData()
    {

    }

    public T GetData<T>()
    {
        return XJson.JsonObjectToData<T>(data);
    }
}
