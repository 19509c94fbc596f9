/// <summary>
/// Changes to a level's data on the game's server that the level panels offer.
/// </summary>
public static class ServerData
{
    /// <summary>
    /// Lets an administrator edit the tags of a server level (separated by ","), starting from its current tags,
    /// and sends them ("&lt;SLT&gt;": content the level id, label the tags).
    /// </summary>
    public static void SetLevelTag(string id, string tag)
    {
        if (id == null)
        {
            return;
        }
        UI_TextInputBox.Create((text) =>
        {
            JsonTI jti = new JsonTI();
            jti.type = "<SLT>";
            jti.content = id;
            jti.label = text;
            jti.userInfo = User.GetUserInfo();
            ClientControl.Send(jti, (reply) =>
            {
                if (reply.IsError())
                {
                    UI_InfoBox.Create("设置标签失败", reply.GetErrorText());
                }
                else
                {
                    UI_InfoBox.Create("设置标签成功", "重新载入后刷新");
                }
            });
        }, "设置标签（用,分隔）", tag);
    }
}
