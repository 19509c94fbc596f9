/// <summary>
/// One message that NetManager sends (to the LAN host, to every LAN client, or to a room server): its type, its
/// data and the sender. NetManager writes it as one JSON line at the moment of sending, so the caller may reuse it.
/// </summary>
public class NetMessage
{
    public string type;
    public object data;
    public UserInfo userInfo;

    public static NetMessage Create(string type, object data = null)
    {
        NetMessage m = new NetMessage();
        m.type = type;
        m.data = data;
        return m;
    }
}
