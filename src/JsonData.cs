/*
 * Envelope storing an object's short type name and its JSON text; Create leaves id unset.
 */
using UnityEngine;
using Newtonsoft.Json;

public class JsonData
{
    public string type;
    public string id;
    public string json;

    public JsonData()
    {

    }

    public static JsonData Create(object data)
    {
        return new JsonData { type = data.GetType().Name, json = XJson.ToJson(data) };
    }
}
