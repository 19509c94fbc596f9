using System;
using System.Threading;
using UnityEngine;
using Xunit;

public class NetTests
{
    [Fact]
    public void LanHostGetsWhatAClientSendsAndTheClientWhatTheHostSendsToAll()
    {
        Harness.Fresh();
        NetCallbackInfo atHost = null, atClient = null;
        NetManager host = NetManager.GetInstance();
        host.De_Read = nci => atHost = nci;
        host.OpenServer(null, 0);
        Engine.Step();
        Assert.True(host.IsServer);
        Assert.StartsWith("127.0.0.1:", host.GetNetID());

        NetManager client = NetManager.Create();
        client.De_Read = nci => atClient = nci;
        client.ConnectServer("127.0.0.1", int.Parse(host.GetNetID().Split(':')[1]));
        Until(() => client.IsConnectServerEnd());
        client.SendToServer(NetMessage.Create("[Win]", 3));
        Until(() => atHost != null);
        Assert.Equal("[Win]", atHost.type);
        Assert.Equal(3, atHost.GetData<int>());

        host.SendAll(NetMessage.Create("[RestartGame]"));
        Until(() => atClient != null);
        Assert.Equal("[RestartGame]", atClient.type);
        host.Close();
        client.Close();
    }

    static void Until(Func<bool> done)
    {
        for (int i = 0; i < 300 && !done(); i++)
        {
            Engine.Step();
            Thread.Sleep(10);
        }
        Assert.True(done());
    }
}
