using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// LAN play on loopback. The game's LAN classes share one connection (NetManager.GetInstance), so one process holds
/// one machine; the test plays the other machine with a NetManager of its own (Create) and the messages its
/// counterpart sends.
/// </summary>
public class LanTests : IDisposable
{
    readonly List<NetCallbackInfo> got = new List<NetCallbackInfo>();

    /// <summary>The LAN players stay the game's players until the program ends (UI_GameHall.LoadNetGame).</summary>
    public void Dispose()
    {
        PlayerInfoManager.instance = null;
    }

    /// <summary>A NetManager of the test, kept across the game's scene loads, recording what it reads.</summary>
    NetManager Other()
    {
        NetManager nm = NetManager.Create();
        UnityEngine.Object.DontDestroyOnLoad(nm.gameObject);
        nm.De_Read = got.Add;
        return nm;
    }

    static UI_MainMenu Menu()
    {
        Scene.LoadScene("MainMenu", 0);
        Engine.Run(2);
        UI_MainMenu mm = UI_MainMenu.GetMainMenu();
        mm.OnClickNetButton();
        Engine.Step();
        return mm;
    }

    static void Until(Func<bool> done)
    {
        for (int i = 0; i < 500 && !done(); i++)
        {
            Engine.Step();
            Thread.Sleep(5);
        }
        Assert.True(done());
    }

    /// <summary>A socket where UI_Net listens for answers, once the LAN screen's own listener (closed as the hall
    /// opened) has let go of the port.</summary>
    static UdpClient Listen(string ip)
    {
        UdpClient u = null;
        Until(() =>
        {
            try { u = new UdpClient(new IPEndPoint(IPAddress.Parse(ip), UI_GameHall.DISCOVERY_REPLY_PORT)); }
            catch (SocketException) { }
            return u != null;
        });
        return u;
    }

    /// <summary>The first message of that type read since the last call; the ones before it are dropped.</summary>
    NetCallbackInfo Read(string type)
    {
        Until(() => got.Exists(m => m.type == type));
        NetCallbackInfo nci = got.Find(m => m.type == type);
        got.RemoveRange(0, got.IndexOf(nci) + 1);
        return nci;
    }

    [Fact]
    public void TheHostsHallAnswersTheLanScreensAskAndTakesInTheJoiningPlayer()
    {
        Harness.Fresh();
        UI_MainMenu mm = Menu();
        mm.net.createButton.onClick.Invoke();
        Until(() => mm.gh.gameObject.activeSelf);

        // The other machine's UI_Net asks at the LanBroadcast address.
        using UdpClient asker = Listen("127.0.0.1");
        IPEndPoint to = new IPEndPoint(IPAddress.Parse(ServerInfo.GetSetting("LanBroadcast").ip), UI_GameHall.NET_PORT);
        asker.Send(Encoding.UTF8.GetBytes("host:127.0.0.1"), to);
        asker.Client.ReceiveTimeout = 2000;
        IPEndPoint from = null;
        UI_GameHall.GameHallInfo ghi = XJson.ToObject<UI_GameHall.GameHallInfo>(Encoding.UTF8.GetString(asker.Receive(ref from)));
        Assert.Equal(("127.0.0.1", "主机"), (ghi.ip, ghi.name));

        // It joins as UI_Net and UI_GameHall.Join_Net do.
        NetManager other = Other();
        other.ConnectServer(ghi.ip, UI_GameHall.NET_PORT);
        Until(other.IsConnectServerEnd);
        other.SendToServer(NetMessage.Create("[Join]", new PlayerInfo() { name = "玩家", isNet = true, soketID = other.GetNetID() }));
        Read("[OKJoin]");
        PlayerInfo[] pis = Read("[PlayerList]").GetData<PlayerInfo[]>();
        Assert.Equal(new[] { (0, "主机"), (1, "玩家") }, Array.ConvertAll(pis, p => (p.playerID, p.name)));
        Assert.Equal("玩家(2)： 主机[主机]，玩家", mm.gh.playerText.text);
        other.Close();
    }

    /// <summary>
    /// This machine joins a host (the test) by the LAN screen, the host starts AG_LanPlay with both players, and the
    /// level starts once this machine has loaded it. Returns the host.
    /// </summary>
    NetManager PlayAsClient()
    {
        Harness.Fresh();
        string level = Harness.Data("AG_LanPlay");
        Directory.CreateDirectory(Data.ServerDownloadPath + "/AG_lan-play");
        foreach (string f in Directory.GetFiles(level))
            File.Copy(f, Data.ServerDownloadPath + "/AG_lan-play/" + Path.GetFileName(f));
        NetManager host = Other();
        host.OpenServer("127.0.0.1", UI_GameHall.NET_PORT);
        UI_MainMenu mm = Menu();
        mm.net.ipIF.text = "127.0.0.1";
        mm.net.joinButton.onClick.Invoke();

        PlayerInfo me = Read("[Join]").GetData<PlayerInfo>();
        me.playerID = 1;
        PlayerInfo hostPlayer = new PlayerInfo() { name = "主机", isHost = true, isNet = true, soketID = host.GetNetID() };
        host.SendAll(NetMessage.Create("[LoadGame]", new { gid = GameInfo.Create(level).gid, pis = new[] { hostPlayer, me } }));
        Read("[LoadEnd]");
        host.SendAll(NetMessage.Create("[StartGame]"));
        Until(() => Unit.GetPlayerUnit() != null);
        return host;
    }

    /// <summary>What NetGame sends of where a player's unit is.</summary>
    class UnitPos
    {
        public int id;
        public VectorData pos;
    }

    [Fact]
    public void AClientMovesItsOwnPlayerAndShowsTheHostsUnitWhereTheHostSays()
    {
        NetManager host = PlayAsClient();
        Unit mine = Player.GetLocalPlayer().uc.GetUnit(0);
        Unit hosts = PlayerManager.GetPlayer_ID(0).uc.GetUnit(0);

        host.SendAll(NetMessage.Create("[UnitPos]", new UnitPos() { id = 0, pos = new VectorData(5f, 0.79f) }));
        Until(() => hosts.transform.position.x == 5f);
        Input.SetKey(KeyCode.A, true);
        Engine.Run(20);
        Input.SetKey(KeyCode.A, false);
        Until(() => got.FindLast(m => m.type == "[UnitPos]")?.GetData<UnitPos>() is UnitPos p && p.id == 1
            && p.pos.x == mine.transform.position.x && mine.transform.position.x < 2.5f);
        Assert.Equal(5f, hosts.transform.position.x);
        host.Close();
    }

    [Fact]
    public void RestartReloadWinAndQuitReachTheClientWhichThenJoinsTheHostsHallAgain()
    {
        NetManager host = PlayAsClient();
        Game game = Game.GetInstance();
        // A client only asks for a restart; the host restarts every machine, and so on.
        Game.Restart();
        Read("[RestartGame]");
        Assert.Same(game, Game.GetInstance());
        foreach (string type in new[] { "[RestartGame]", "[ReGame]" })
        {
            host.SendAll(NetMessage.Create(type));
            Until(() => Game.GetInstance() != game);
            game = Game.GetInstance();
            Read("[LoadEnd]");
            host.SendAll(NetMessage.Create("[StartGame]"));
            Until(() => Unit.GetPlayerUnit() != null);
        }
        host.SendAll(NetMessage.Create("[Win]", 0));
        Until(() => UnityEngine.Object.FindObjectOfType<UI_WinPanel>() != null);

        // Having won, the client asks the host to quit; the host's quit takes it back to the menu, and it joins again.
        Game.Quit();
        Read("[QuitGame]");
        Assert.True(Scene.IsGameScene);
        host.SendAll(NetMessage.Create("[QuitGame]"));
        Read("[Join]");
        host.SendAll(NetMessage.Create("[OKJoin]"));
        Until(() => UI_MainMenu.GetMainMenu() != null && UI_MainMenu.GetMainMenu().gh.labelText.text == "游戏大厅 - 局域网");
        host.Close();
    }
}
