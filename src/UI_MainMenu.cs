/*
 * Runs the main menu screen. Start resets per-session static data, applies the saved resolution,
 * shows the version label, and uses the load mode left by the previous scene to pick which panel
 * to reopen. It also compares the stored version with the current one. Update runs several frame
 * timers: it adds official level folders to a game info panel one per interval, unlocks key
 * control after a short delay, fades in a purchase button and resends join requests while
 * rejoining a host. Before opening official levels or the challenge level, LoadGameFile checks
 * that the extracted game files are present. If they are not, it starts a coroutine that unpacks a
 * bundled zip and then re-runs the original action. Static helpers let other code find this menu
 * by tag and open the game hall with a chosen level.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System;

//本类用于控制主菜单；
public class UI_MainMenu : MonoBehaviour
{
    public UI_GameHall gh;

    public UI_Net net;

    public UI_MultiplayerPanel mp;

    /// <summary>
    /// Countdown in seconds until Update checks once whether to show the purchase panel; after it
    /// passes zero the check is not repeated.
    /// </summary>
    private float steamBuyPanelOpenTime = 2;

    public GameObject steamBuyPanel;

    private string steamBuyTextContent;

    private Text steamBuyText;

    private Text steamBuyButtonText;

    private Button steamBuyButton;

    /// <summary>
    /// Remaining fade time for the purchase button; as it falls from 1 to 0, Update moves the
    /// button colour from transparent to opaque white.
    /// </summary>
    private float steamBuyPanelCGT;

    /// <summary>
    /// PlayerPrefs key holding the game version recorded after the bundled files were last unpacked
    /// successfully.
    /// </summary>
    private string verKey = "[LUVER]";

    public Text verText;

    private Button verUpdateButton;

    public GameObject maskPanel;

    static bool verUpdate = false;

    UI_NodeManager nm;
    //是否已打开控制
    float openControlTime;
    //记录上一次的游戏版本
    float luVer;

    private static bool isEnterMainMenuEnd = false;

    string url;

    /// <summary>
    /// Static so it survives reloading the menu scene; once true, LoadGameFile skips its file
    /// checks for the rest of the process.
    /// </summary>
    private static bool loadGameFileEnd = false;

    //重新加入游戏
    float reJoinGameTime_ = 0, reJoinGameTime = 0.2f;

    /// <summary>
    /// Together with the pacing timer above it bounds a rejoin attempt: join messages are resent
    /// every 0.2 s, and the attempt ends after 5 s spent connected.
    /// </summary>
    float reJoinGameMaxTime_ = 0, reJoinGameMaxTime = 5;
    //是否在加入游戏
    bool reJoinGame;

    /// <summary>
    /// Info box shown while rejoining a host; closing it cancels the rejoin, and OnRead closes it
    /// after a successful join.
    /// </summary>
    UI_InfoBox reJoinIB;

    public Sprite worldGISprite,cpGISprite;


    GameInfo worldGI,worldGI_New, CPGI;


    UI_SelectBoxPanel sbp;



    /// <summary>
    /// Folder-name suffixes that set the display order of the official levels; ToGameWorld moves
    /// matching folders to the front in this order.
    /// </summary>
    string[] sortID = { "fa5a825e562d44e48a064a78973ad70f", "571a91418e054439afc6f42247d601b8", "96e7ab1a30fb4ec09dcff27a967cb18e", "71a796de210e4bc290faeb0097055fd0"
            , "54de57527794424d8ed85a1d5c28e667", "0819c8d54e8145cfb8216e4e47ca411a", "4c3e373dfb2e465a85614ded2b719947", "e3fc355c520e4b28a0c8b58213fca275", "de3ef954a44f4b5fa30086b4640d8cc8", "b8c613f831bc4ede90f9a8e94ff9953d"
            , "22b99dd7332c4e3799cce9f63296531b" };

    UI_GameInfoPanel gip;





    /// <summary>
    /// Queue of level folders that Update turns into panel entries one at a time; it is set to null
    /// once every folder has been processed.
    /// </summary>
    DirectoryInfo[] dis;

    int levelLoadIndex;

    /// <summary>
    /// Time since the last entry was added. It is reset only when an entry is actually created, so
    /// folders that yield no entry are skipped without waiting.
    /// </summary>
    float levelLoadTime_;

    float levelLoadTime = 0.1f;

    public static string ETName = "AG_EditorTutorial";


    // Use this for initialization
    void Start()
    {
        SpriteManager.ClearGameData();
        PlayerManager.gamePlayerInfoArray = null;

        nm = GetComponent<UI_NodeManager>();
        if (nm != null)
        {
            // Key control stays off until openControlTime runs out in Update, which then calls
            // OpenControl to hide the mask and re-enable it.
            nm.CloseKeyControl = true;
        }
        openControlTime = 0.125f;
        //初始化分辨率
        Data.ResolutionData rd = Data.GetResolutionData();
        Data.SetResolution(rd);

        verText.rectTransform.sizeDelta = new Vector2(verText.rectTransform.sizeDelta.x, 100);
        verText.text = "当前版本：" + Data.GetGameVer();
        //绑定按钮控件
        verUpdateButton = verText.GetComponent<Button>();
        // Clicking the version label opens the update link only after SetUpdateUrl or
        // Callback_VerUpdate has stored one.
        verUpdateButton.onClick.AddListener(Callback_VerUpdateOK);

        isEnterMainMenuEnd = true;

        GameManager gm = GameManager.GetInstance();

        MusicManager.AddBGMusic(MusicManager.GetInstance().musicAudioClipList[6], true);


        // The load mode left by the previous scene chooses what reopens: the multiplayer panel if
        // it was running, the game hall for custom levels, or the network hall for networked
        // custom play. The mode is then reset to None so a later return starts plain.
        if (UI_MultiplayerPanel.isMultiplayerRun)
        {
            UI_MultiplayerPanel.isMultiplayerRun = false;
            mp.Open();
        }
        else if (Game.gli.loadMode == GameLoadInfo.GameLoadMode.Custom)
        {
            OnClickStartGameButton_();
        }
        else if (Game.gli.loadMode == GameLoadInfo.GameLoadMode.Custom_Net)
        {
            ReOpenGameHall();
        }

        Game.gli.loadMode = GameLoadInfo.GameLoadMode.None;

        //重置相应数据
        GameData.SetInstance(null);
        //这句极为重要，不要忘了
        GameWorld.gameWorldData = null;

        // Without a stored key, luVer equals the current version, so a first run is not treated as
        // an upgrade. Example: a stored 1.2 with a current 1.3 sets the new-version flags, and
        // LoadGameFile then unpacks the files again.
        if (PlayerPrefs.HasKey(verKey))
        {
            luVer = PlayerPrefs.GetFloat(verKey);
        }
        else
        {
            luVer = Data.GetGameVer();
        }
        Debug.Log(luVer + "------");

        if (luVer < Data.GetGameVer())
        {
            Data.isNewVer = true;
            UI_GameFielSelectPanel.isClearSaveData = true;
        }
    }

    // Update is called once per frame
    void Update()
    {


        // Adds at most one official level per frame, and only once levelLoadTime seconds have
        // passed since the last entry, so entries appear one after another with a scale tween.
        if (gip != null && dis != null && dis.Length > 0)
        {
            levelLoadTime_ += Time.deltaTime;

            if (levelLoadTime_ > levelLoadTime)
            {


                if (dis[levelLoadIndex].Name.StartsWith(Data.GameFilePrefix))
                {
                    GameInfo gi = GameInfo.Create(dis[levelLoadIndex].FullName);
                    if (gi != null)
                    {
                        // Indices 0 and 1 hold the two world folders that ToGameWorld puts in
                        // front, so they receive the fixed world icons.
                        if (levelLoadIndex == 0)
                        {
                            gi.icon = worldGISprite;
                        }
                        else if (levelLoadIndex == 1)
                        {
                            gi.icon = cpGISprite;
                        }
                        XTween.CreateUIScale(gip.Add(gi).gameObject, 0.5f);
                        levelLoadTime_ = 0;
                    }
                }




                levelLoadIndex++;

                // After the last folder, node scaling is switched back on; ToGameWorld turned it
                // off while entries were being added.
                if (levelLoadIndex >= dis.Length)
                {
                    dis = null;
                    levelLoadIndex = 0;
                    gip.nm.useNodeScale = true;
                }
            }
        }

        if (openControlTime > 0)
        {

            openControlTime -= Time.deltaTime;
            if (openControlTime <= 0)
            {
                OpenControl();
            }
        }

        // Runs once when the countdown expires. If the panel is shown, the button image starts
        // fully transparent and steamBuyPanelCGT = 1 starts the fade below.
        if (steamBuyPanelOpenTime > 0)
        {
            steamBuyPanelOpenTime -= Time.deltaTime;
            if (steamBuyPanelOpenTime <= 0)
            {
                bool isSteam = false;
           

                if (isSteam || Data.GamePlatform == GamePlatform.Phone)
                {

                    steamBuyPanel.SetActive(true);

                    steamBuyButton = steamBuyPanel.GetComponentInChildren<Button>();

                    steamBuyButtonText = steamBuyButton.GetComponentInChildren<Text>();

                    if (isSteam)
                    {
                        steamBuyButtonText.text = "Steam正版";
                        steamBuyButtonText.color = Color.green;
                    }
                    else
                    {
                        steamBuyButtonText.color = new Color(1, 1, 1, 0);
                    }

                    steamBuyButton.image.color = new Color(1, 1, 1, 0);

                    steamBuyPanelCGT = 1;


                }
            }
        }

        if (steamBuyPanelCGT > 0)
        {
            steamBuyPanelCGT -= Time.deltaTime;

            if (steamBuyPanelCGT <= 0)
            {
                steamBuyPanelCGT = 0;
            }

            // Lerp runs from white at t = 0 to transparent at t = 1. For example, 0.25 s into the
            // fade t is 0.75, which gives an alpha of 0.25.
            Color c = Color.Lerp(Color.white, new Color(1, 1, 1, 0), steamBuyPanelCGT);
            steamBuyButtonText.color = c;
            steamBuyButton.image.color = c;
        }

        //重新连接
        if (reJoinGame && NetManager.GetInstance().IsConnect())
        {
            // These timers advance only while connected, so the 5 s limit counts connected time
            // only.
            reJoinGameTime_ += Time.deltaTime;
            if (reJoinGameTime_ > reJoinGameTime)
            {
                reJoinGameTime_ = 0;
                gh.SendJoinMessage();
            }
            reJoinGameMaxTime_ += Time.deltaTime;
            // On timeout the rejoin stops, and the existing info box is reused to show the failure
            // rather than opening a new one.
            if (reJoinGameMaxTime_ > reJoinGameMaxTime)
            {
                reJoinGameMaxTime_ = 0;
                reJoinGame = false;

                if (reJoinIB != null)
                {
                    reJoinIB.SetLabel("无法加入主机游戏");
                    reJoinIB.SetContent("加入主机游戏超时！");
                }
            }
        }


        // Holding both Control keys and pressing F12 asks for confirmation before wiping every
        // PlayerPrefs entry, including the stored version key.
        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.RightControl) && Input.GetKeyDown(KeyCode.F12))
        {
            UI_Confirmed.Create("你确定要这么做吗？", "点击确定后将清除所有存档！", DeletePlayerPrefs);
        }

    }

    void DeletePlayerPrefs()
    {
        Debug.Log("清除所有存档");
        PlayerPrefs.DeleteAll();
    }
    void OpenControl()
    {
        maskPanel.gameObject.SetActive(false);
        if (nm != null)
        {
            nm.CloseKeyControl = false;
        }
    }

    public void SetUpdateUrl(string url)
    {
        // A null argument is ignored, so any URL stored earlier is kept.
        if (url != null)
        {
            this.url = url;
        }

    }

    /// <summary>
    /// Content of one character or less shows nothing. A missing label falls back to a default
    /// title, and if the reply carries a URL, closing the box leads to a download prompt.
    /// </summary>
    void Callback_VerUpdate(JsonTI jti)
    {
        verUpdate = true;
        if (jti.content.Length > 1)
        {

            if (jti.label == null)
            {
                jti.label = "通知";
            }
            UI_InfoBox ib = UI_InfoBox.Create(jti.label, jti.content);

            url = jti.url;
            if (url != null)
            {
                ib.E_OnClose += Callback_VerUpdateNext;
            }
        }
    }

    void Callback_VerUpdateNext()
    {
        UI_Confirmed.Create("下载新版本？", "是否要下载新版本？", Callback_VerUpdateOK);
    }

    /// <summary>
    /// Shared by the download prompt's OK button and the version label; it does nothing until a URL
    /// has been stored.
    /// </summary>
    void Callback_VerUpdateOK()
    {
        if (url != null)
        {
            Application.OpenURL(url);
        }
    }






    /// <summary>
    /// Unzip callback whose hooks only defer to the base behaviour; LoadGameFileX passes an
    /// instance of it to ZipTool.UnzipFile.
    /// </summary>
    public class UnzipCallback : ZipTool.UnzipCallback
    {
        public override void OnFinished(bool _result)
        {
            base.OnFinished(_result);
        }

        public override void OnPostUnzip(ICSharpCode.SharpZipLib.Zip.ZipEntry _entry)
        {
            base.OnPostUnzip(_entry);
        }

        public override bool OnPreUnzip(ICSharpCode.SharpZipLib.Zip.ZipEntry _entry)
        {
            return base.OnPreUnzip(_entry);
        }

    }

    /// <summary>
    /// Moves each top-level folder of the bundled assets directory into the game file path,
    /// deleting a folder of the same name there first. It throws when no folders are found.
    /// </summary>
    void LoadGameFile_New()
    {



        string pathX;

        if (Data.GamePlatform == GamePlatform.Phone)
        {
            pathX = Application.dataPath + "/assets";
        }
        else
        {
            pathX = Application.dataPath + "/StreamingAssets";
        }

        DirectoryInfo diX = new DirectoryInfo(pathX);

        DirectoryInfo[] disX = diX.GetDirectories();

        if (disX == null || disX.Length <= 0)
        {
            throw new Exception("缺少官方游戏文件！");
        }
        else
        {
            for (int i = 0; i < disX.Length; i++)
            {
                diX = new DirectoryInfo(disX[i].FullName);

                if (diX.Exists)
                {
                    string name = diX.Name;

                    if (name.Equals("Official"))
                    {
                        name = "官方";
                    }
                    else if(name.Equals("CC"))
                    {
                        name = "自定义挑战";
                    }

                    string pathDesX = Data.GameFilePath + "/" + diX.Name;
                    if (Directory.Exists(pathDesX))
                    {
                        Directory.Delete(pathDesX);
                    }
                    diX.MoveTo(pathDesX);

                }
            }
        }



    }

    /// <summary>
    /// Coroutine that reads the bundled GameFile.zip and unpacks it into the game file path. On
    /// success it records the current version under verKey and runs the callback stored by
    /// LoadGameFile.
    /// </summary>
    IEnumerator LoadGameFileX()
    {

        WWW www = null;

        // On phone the archive is read through a jar URL inside the package; other platforms use a
        // plain file URL into StreamingAssets.
        if (Data.GamePlatform == GamePlatform.Phone)
        {
            www = new WWW("jar:file://" + Application.dataPath + "!/assets/GameFile.zip");
        }
        else
        {
            www = new WWW("file://" + Application.dataPath + "/StreamingAssets/GameFile.zip");
        }
        // Yields one frame at a time until the read completes.
        while (!www.isDone)
        {
            yield return null;
        }

        Debug.Log(www.bytes.Length);

        try
        {
            UnzipCallback callback = new UnzipCallback();
            // The unzip result becomes loadGameFileEnd, so after a failed unpack LoadGameFile runs
            // its checks again on the next request.
            loadGameFileEnd = ZipTool.UnzipFile(www.bytes, Data.GameFilePath, null,
                  callback
              );

            Debug.Log("End");

            if (loadGameFileEnd)
            {
                PlayerPrefs.SetFloat(verKey, Data.GetGameVer());

                if (loadGameFileEndCallback != null)
                {
                    loadGameFileEndCallback();
                }

            }
        }
        catch (Exception e)
        {
            // An error reuses the progress box when one exists, replacing its text and letting it
            // close at once; otherwise a new box reports the error.
            if (ZipTool.unzipIB != null)
            {
                ZipTool.unzipIB.SetLabel("解压游戏发生错误！");
                ZipTool.unzipIB.SetContent(e.Message);
                ZipTool.unzipIB.SetMinShowTime(0);

            }
            else
            {
                UI_InfoBox.Create("解压游戏发生错误！", e.Message);
            }
        }
    }

    public void OnClickNetButton()
    {
        net.Open();
    }

    /// <summary>
    /// Closing the rejoin box stops the attempt and closes the network connection.
    /// </summary>
    void CancelReJoin()
    {
        reJoinGame = false;
        NetManager.GetInstance().Close();

    }

    /// <summary>
    /// Only the join acknowledgement is handled. Its handler is detached from the info box before
    /// the box is closed, so closing it does not cancel the join that just succeeded; the hall then
    /// opens in network mode.
    /// </summary>
    void OnRead(NetCallbackInfo nci)
    {
        if (nci.type == "[OKJoin]")
        {
            NetManager.GetInstance().InitCallback();
            if (reJoinIB != null)
            {
                reJoinIB.E_OnClose -= CancelReJoin;
                reJoinIB.Close();
            }
            gh.Join_Net();
        }
    }

    //重新刷新联机界面
    void ReOpenGameHall()
    {
        // Nothing happens when not connected. A server reopens the network hall directly. A client
        // must rejoin, so it sets reJoinGame for Update to resend join messages and routes network
        // reads to OnRead.
        if (NetManager.GetInstance().IsConnect())
        {
            if (NetManager.GetInstance().IsServer)
            { //如果是服务器；
                gh.Open_Net();
            }
            else if (NetManager.GetInstance().IsClient)
            { //如果是客户端；
                reJoinGame = true;
                NetManager.GetInstance().InitCallback();
                NetManager.GetInstance().De_Read = OnRead;

                if (reJoinIB == null)
                {
                    reJoinIB = UI_InfoBox.Create("加入主机游戏中", "正在尝试加入主机游戏...\n\n点击确定取消加入");
                    reJoinIB.E_OnClose += CancelReJoin;
                }
            }
        }
    }

    public void OnClickGDPButton()
    {
        UI_GameHall.defOpenValue = "gdp";
        OnClickStartGameButton_();
    }

    public void OnClickStartGameButton()
    {
        // OK opens the hall in the newer view through OnClickGDPButton; No opens it with the usual
        // file selection.
        UI_Confirmed c = UI_Confirmed.Create("提示", "这个功能已经比较旧了\n是否使用新的界面来浏览玩家自制关卡");
        c.E_OnClickOKButton += OnClickGDPButton;
        c.E_OnClickNoButton += OnClickStartGameButton_;
    }

    void OnClickStartGameButton_()
    {
        gh.Open();//打开游戏大厅；
        gh.SelectGameFile();
    }

    public void OnClickGameEditor()
    {
        Scene.LoadScene("GameEditor_", 0.01f);
    }

    public void OnClickSetButton()
    {
        UI_SetMenu.Create();
    }


    public void OnClickQuitButton()
    {
        Application.Quit();
    }

    /// <summary>
    /// Opens the official level list. If files must be unpacked first, LoadGameFile returns false
    /// and this method runs again when unpacking succeeds. The panel is created once, and later
    /// calls only show it.
    /// </summary>
    public void ToGameWorld()
    {
        if (!LoadGameFile(ToGameWorld))
        {
            return;
        }

        if (gip == null)
        {
            gip = UI_GameInfoPanel.Create();
            gip.nm.useNodeScale = false;

            DirectoryInfo di = new DirectoryInfo(Data.GameFilePath + "/官方");
            dis = di.GetDirectories();
            levelLoadIndex = 0;


            // Reordering happens only when there are at least as many folders as sortID entries.
            // For each id i, a folder whose name ends with it is swapped into slot i.
            if (dis.Length >= sortID.Length)
            {
                //重组
                for (int i = 0; i < sortID.Length; i++)
                {
                    for (int j = 0; j < dis.Length; j++)
                    {
                        if (dis[j].Name.EndsWith(sortID[i]))
                        {
                            DirectoryInfo di2 = dis[j];
                            dis[j] = dis[i];
                            dis[i] = di2;
                        }
                    }
                }

            }

            if (dis != null)
            {
                // The two world folders are placed at indices 0 and 1, which Update relies on when
                // assigning the world icons.
                DirectoryInfo[] dis2 = new DirectoryInfo[dis.Length + 2];
                dis2[0] = new DirectoryInfo(Data.GameFilePath + "/官方/世界关卡/AG_World");
                dis2[1] = new DirectoryInfo(Data.GameFilePath + "/官方/新世界/AG_NewWorld");

                dis.CopyTo(dis2, 2);
                dis = dis2;
            }

            gip.E_OnSelect += OnSelectGameInfoBox;
        }
        else
        {
            gip.Show();
        }
    }

    /// <summary>
    /// Returns true when the caller may go on, and always does so in the editor. Otherwise, on the
    /// first check, a stored version older than the current one or a missing required folder
    /// triggers re-extraction. In that case it stores callback, starts LoadGameFileX and returns
    /// false.
    /// </summary>
    bool LoadGameFile(Data.D_Void callback)
    {
        if (!Application.isEditor)
        {
            if (!loadGameFileEnd)
            {
                if (luVer < Data.GetGameVer() || !Directory.Exists(Data.GameFilePath + "/官方/世界关卡/AG_World") || !Directory.Exists(Data.GameFilePath + "/自定义挑战/AG_CP")
                    || !Directory.Exists(Data.GameFilePath + "/官方/新世界/AG_NewWorld"))
                {
                    loadGameFileEnd = false;
                    if (ZipTool.unzipIB == null)
                    {
                        // The progress box is created only if none exists, so repeated clicks
                        // share one box; it stays visible for at least 5 s.
                        ZipTool.unzipIB = UI_InfoBox.Create("解压文件中...", "解压文件中，请稍后...");
                        ZipTool.unzipIB.SetMinShowTime(5);
                    }

                    loadGameFileEndCallback = callback;
                    StartCoroutine(LoadGameFileX());

                    return false;
                }

                loadGameFileEnd = true;
            }
        }
        return true;
    }

    /// <summary>
    /// Action to resume after unpacking; each new extraction request replaces it.
    /// </summary>
    Data.D_Void loadGameFileEndCallback;

    void OnSelectGameInfoBox(UI_GameInfoBox gib)
    {
        StartGame(gib.gi);
    }



    /// <summary>
    /// Set on the first start so that later selections do not begin a second load.
    /// </summary>
    bool isToGameWorld = false;

    void StartGame(GameInfo gi)
    {


        if (gi != null && !isToGameWorld)
        {
            isToGameWorld = true;

            GameWorld.ToGameWorld(gi.filePath, gi.fileName, GameLoadInfo.GameLoadMode.Game);
        }

    }

    void OnSelectBox(UI_SelectBox sb)
    {
        // The box value must be a string array of path and file name; any other value, or an array
        // shorter than two, is ignored.
        if (!(sb.GetValue() is string[]))
        {
            return;
        }

        string[] strs = (string[])sb.GetValue();
        if (strs.Length < 2)
        {
            return;
        }

        GameWorld.ToGameWorld(strs[0], strs[1], GameLoadInfo.GameLoadMode.Game);
    }


    /// <summary>
    /// Starts the custom challenge level, using the same unpack-then-retry flow as ToGameWorld.
    /// </summary>
    public void OnClickCPButton()
    {
        if (!LoadGameFile(OnClickCPButton))
        {
            return;
        }

        string pathX = Data.GameFilePath + "/自定义挑战";

        string name = "AG_CP";

        StartGame(GameInfo.Create(pathX + "/" + name));
    }

    public void OnClickSteamButton()
    {
        SystemFunction.OpenUrl("https://store.steampowered.com/app/913550/I_wanna_be_the_Creator/", "Steam商店界面");
    }

    public void ToEditorTutorial()
    {
        Application.OpenURL("https://www.bilibili.com/video/av27952197");
    }

    /// <summary>
    /// Lets other code open this menu's hall with gi selected and start it at once; nothing happens
    /// when no menu is found.
    /// </summary>
    public static void OnSelectLevelAndStart(GameInfo gi)
    {
        UI_MainMenu mm = GetMainMenu();

        if (mm != null && mm.gh != null)
        {
            mm.gh.Open();//打开游戏大厅；
            mm.gh.SelectGameFileEnd(gi);
            mm.gh.StartGame();
        }
    }



    public static void OnSelectLevel(GameInfo gi)
    {
        UI_MainMenu mm = GetMainMenu();

        if (mm != null && mm.gh != null)
        {
            mm.gh.Open();//打开游戏大厅；
            mm.gh.SelectGameFileEnd(gi);
        }
    }

    /// <summary>
    /// Finds the menu by its tag and returns null when there is no tagged object or it lacks the
    /// component.
    /// </summary>
    public static UI_MainMenu GetMainMenu()
    {
        GameObject go = GameObject.FindWithTag("UI_MainMenu");

        if (go != null)
        {
            UI_MainMenu mm = go.GetComponent<UI_MainMenu>();

            if (mm != null)
            {
                return mm;
            }

        }

        return null;
    }
}
