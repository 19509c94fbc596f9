using UnityEngine;

/// <summary>
/// Runs a LAN game over NetManager.GetInstance(). When the game scene is ready (SetGame), a client tells the host
/// "[LoadEnd]" every half second until the host answers "[StartGame]"; the host starts once every player of the
/// other machines has loaded (Player.isLoadEnd), and both call Game.GameStart_. It carries out what the other side
/// sends: "[RestartGame]", "[ReGame]", "[Win]" (player id) and "[QuitGame]" from Game, and the deaths and revivals
/// of each machine's own player ("[PlayerDeath]", "[PlayerRevive]", player id) and where its unit is ("[UnitPos]",
/// sent when it moved), which the host passes on to every client: the units of the other machines' players do not
/// move by themselves (Game.AddPlayerUnit freezes them), they are put where their machine says. A request from a
/// client ("[RestartGame]", "[ReGame]", "[Win]", "[QuitGame]") is carried out by the host for everyone.
/// </summary>
public class NetGame : MonoBehaviour
{
    const string LOAD_END = "[LoadEnd]";
    const string START_GAME = "[StartGame]";
    const string RESTART_GAME = "[RestartGame]";
    const string RE_GAME = "[ReGame]";
    const string WIN = "[Win]";
    const string QUIT_GAME = "[QuitGame]";
    const string PLAYER_DEATH = "[PlayerDeath]";
    const string PLAYER_REVIVE = "[PlayerRevive]";
    const string UNIT_POS = "[UnitPos]";

    /// <summary>
    /// Where a player's unit is.
    /// </summary>
    class UnitPos
    {
        public int id;
        public VectorData pos;
    }

    /// <summary>
    /// Seconds between two "[LoadEnd]" of a waiting client.
    /// </summary>
    const float LOAD_END_INTERVAL = 0.5f;

    static NetGame instance;

    Game game;
    bool isStart;
    float loadEndTime;
    Vector3 lastPos;

    public static NetGame GetInstance()
    {
        if (instance == null)
        {
            instance = new GameObject("NetGame").AddComponent<NetGame>();
            DontDestroyOnLoad(instance.gameObject);
        }
        return instance;
    }

    static NetManager NM
    {
        get { return NetManager.GetInstance(); }
    }

    /// <summary>
    /// The game scene has loaded its game: wait for the other machines, then start it.
    /// </summary>
    public void SetGame(Game g)
    {
        game = g;
        isStart = false;
        loadEndTime = 0f;
        Game.isServerQuit = false;

        NM.De_Read = OnRead;
        NM.De_Disconnect = OnDisconnect;

        for (int i = 0; i < PlayerManager.GetInstance().list.Count; i++)
        {
            Player p = PlayerManager.GetInstance().list[i];
            p.isLoadEnd = p.IsLocalPlayer;
        }

        if (NM.IsServer)
        {
            CheckStart();
        }
        else
        {
            SendLoadEnd();
        }
    }

    /// <summary>
    /// This machine's player died.
    /// </summary>
    public void OnPlayerDeath()
    {
        SendPlayerState(PLAYER_DEATH);
    }

    /// <summary>
    /// This machine's player came back to life.
    /// </summary>
    public void OnPlayerRevive()
    {
        SendPlayerState(PLAYER_REVIVE);
    }

    void SendPlayerState(string type)
    {
        Player p = Player.GetLocalPlayer();
        if (p == null)
        {
            return;
        }
        NetMessage m = NetMessage.Create(type, p.GetPlayerID());
        if (NM.IsServer)
        {
            NM.SendAll(m);
        }
        else
        {
            NM.SendToServer(m);
        }
    }

    void SendLoadEnd()
    {
        loadEndTime = LOAD_END_INTERVAL;
        NM.SendToServer(NetMessage.Create(LOAD_END));
    }

    void Update()
    {
        if (game != null && isStart)
        {
            SendUnitPos();
        }
        if (game == null || isStart || !NM.IsClient)
        {
            return;
        }
        loadEndTime -= Time.unscaledDeltaTime;
        if (loadEndTime <= 0f)
        {
            SendLoadEnd();
        }
    }

    /// <summary>
    /// Tells the other machines where this machine's player's unit is, when it moved.
    /// </summary>
    void SendUnitPos()
    {
        Player p = Player.GetLocalPlayer();
        Unit unit = p != null ? p.uc.GetUnit(0) : null;
        if (unit == null || unit.transform.position == lastPos)
        {
            return;
        }
        lastPos = unit.transform.position;
        NetMessage m = NetMessage.Create(UNIT_POS, new UnitPos() { id = p.GetPlayerID(), pos = VectorData.Create(lastPos) });
        if (NM.IsServer)
        {
            NM.SendAll(m);
        }
        else
        {
            NM.SendToServer(m);
        }
    }

    /// <summary>
    /// Host: starts when every player of the other machines has loaded.
    /// </summary>
    void CheckStart()
    {
        if (game == null || isStart)
        {
            return;
        }
        for (int i = 0; i < PlayerManager.GetInstance().list.Count; i++)
        {
            if (!PlayerManager.GetInstance().list[i].isLoadEnd)
            {
                return;
            }
        }
        NM.SendAll(NetMessage.Create(START_GAME));
        StartGame();
    }

    void StartGame()
    {
        isStart = true;
        game.GameStart_();
    }

    void OnRead(NetCallbackInfo nci)
    {
        bool isServer = NM.IsServer;
        if (game == null)
        {
            return;
        }
        switch (nci.type)
        {
            case LOAD_END:
                if (isServer)
                {
                    Player p = PlayerManager.GetPlayer_Net(nci.sk);
                    if (p != null)
                    {
                        p.isLoadEnd = true;
                    }
                    CheckStart();
                }
                break;
            case START_GAME:
                if (!isServer && !isStart)
                {
                    StartGame();
                }
                break;
            case RESTART_GAME:
                if (isServer)
                {
                    Game.Restart();
                }
                else
                {
                    Game.Restart_Run();
                }
                break;
            case RE_GAME:
                if (isServer)
                {
                    Game.ReGame();
                }
                else
                {
                    Game.ReGame_Run();
                }
                break;
            case WIN:
                Player winPlayer = PlayerManager.GetPlayer_ID(nci.GetData<int>());
                if (winPlayer == null)
                {
                    break;
                }
                if (isServer)
                {
                    Game.Win_Net(winPlayer);
                }
                else
                {
                    Game.winPlayer = winPlayer;
                    Game.Win_Run();
                }
                break;
            case QUIT_GAME:
                if (!isServer)
                {
                    Game.isServerQuit = true;
                }
                Game.Quit();
                break;
            case PLAYER_DEATH:
            case PLAYER_REVIVE:
                if (isServer)
                {
                    NM.SendAll(NetMessage.Create(nci.type, nci.GetData<int>()));
                }
                SetRemotePlayerState(nci.GetData<int>(), nci.type == PLAYER_DEATH);
                break;
            case UNIT_POS:
                UnitPos up = nci.GetData<UnitPos>();
                Player posPlayer = up != null ? PlayerManager.GetPlayer_ID(up.id) : null;
                if (posPlayer == null || posPlayer.IsLocalPlayer || posPlayer.uc.GetUnit(0) == null)
                {
                    break;
                }
                if (isServer)
                {
                    NM.SendAll(NetMessage.Create(UNIT_POS, up));
                }
                posPlayer.uc.GetUnit(0).transform.position = up.pos.ToVector3();
                break;
        }
    }

    /// <summary>
    /// Kills or revives the unit of another machine's player.
    /// </summary>
    void SetRemotePlayerState(int playerID, bool isDeath)
    {
        Player p = PlayerManager.GetPlayer_ID(playerID);
        if (p == null || p.IsLocalPlayer)
        {
            return;
        }
        Unit unit = p.uc.GetUnit(0);
        if (unit == null)
        {
            return;
        }
        bool isDead = unit.GetState(UnitStateType.Death) != null;
        if (isDeath && !isDead)
        {
            unit.Kill();
        }
        else if (!isDeath && isDead)
        {
            unit.Revive();
        }
    }

    /// <summary>
    /// A client that lost the host leaves the game; a host that lost a client plays on. Messages and drops are
    /// only handled while the game scene that SetGame gave is alive.
    /// </summary>
    void OnDisconnect(NetCallbackInfo nci)
    {
        if (NM.IsServer || game == null)
        {
            return;
        }
        game = null;
        UI_InfoBox.Create("连接断开", "与主机的连接断开了\n" + nci.error);
        Game.isServerQuit = true;
        Game.Quit();
    }
}
