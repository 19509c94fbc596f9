/*
 * Lists game files from three kinds of source (local folders on disk, server classification
 * directories fetched page by page, and server search results) and shows details, like counts,
 * tags and download controls for the selected game. A type frame in sp_New leads to Load, which
 * saves the current SaveData, switches to the record stored under the new type's key via
 * GetSaveData, and then either reads local directories through LoadLocal or sets isLoad_Server so
 * the next Update calls Load_Server. Every list entry is a select frame, and its obj decides what
 * OnSelect does: navigate, change page, search or open a game. Server replies go through
 * Load_Server_Callback, which builds the frames and caches the reply in SaveData.lastJTI. Choosing
 * a game raises E_OnClickSelectButton with currentGameInfo, and Close then destroys the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using Newtonsoft.Json;

public class UI_GameFielSelectPanel : MonoBehaviour
{
    /// <summary>
    /// Per-type browsing state kept through InternalData under its key. Load and OnDisable write it
    /// back, and GetSaveData reloads it whenever the type changes. It holds the current directory,
    /// the page offset, the sort, the last chosen file name, and the last server reply and search
    /// criteria.
    /// </summary>
    public class SaveData
    {
        /// <summary>
        /// The default equals PLAYKEY. GetSaveData replaces it with the type name on new records,
        /// and LoadEditorKey replaces it with EDITORKEY.
        /// </summary>
        public string key = "[LastSelectedGameData]";
        /// <summary>
        /// Root of the current type. Local paths outside it are reset to it, and Load_Server offers
        /// the "up one level" entry only while serverPath differs from it.
        /// </summary>
        public string initPath;
        public string path;
        public string name;
        /// <summary>
        /// Start offset of the shown page. Local paging reads it through LocalIndex, and server
        /// requests send it as ggfo.index.
        /// </summary>
        public int index;
        public sortType st = sortType.Time;
        /// <summary>
        /// Cached server reply. Load_Server redraws from it without a request only when its path,
        /// index, sort name and count all equal what would be sent.
        /// </summary>
        public JsonTI lastJTI;
        /// <summary>
        /// Last search criteria. Load_Find stores them, and OnSelectFind hands them to a newly
        /// created find panel.
        /// </summary>
        public GameFileFindInfo lastGffi;
    }

    public const string PLAYKEY = "[LastSelectedGameData]";
    public const string EDITORKEY = "[LastSelectedGameData_Editor]";

    /// <summary>
    /// Scroll view whose content GoTo moves to bring a frame into view.
    /// </summary>
    public UnityEngine.UI.ScrollRect sr;
    /// <summary>
    /// First scrollbar under sr, found in Start and nudged off its ends by UpdateScrollbar.
    /// </summary>
    Scrollbar sc;
    /// <summary>
    /// Layout that holds the list frames. Update keeps its cell width equal to leftRt's width.
    /// </summary>
    public UnityEngine.UI.GridLayoutGroup grid;
    public RectTransform leftRt;
    public RectTransform rightRt;
    public UI_SelectPanel sp;
    public UI_SelectPanel sp_New;
    public UI_NodeManager nm;
    public UnityEngine.UI.Text nameText;
    public UnityEngine.UI.Text authorText;
    public UnityEngine.UI.Text describeText;
    public UnityEngine.UI.Image iconImage;
    public GameObject gameInfoPanel;
    public Button editLevelButton;
    public UnityEngine.UI.Button confirmButton;
    public UnityEngine.UI.Button downloadButton;
    public UnityEngine.UI.Button deleteButton;
    public UnityEngine.UI.Text downloadScheduleText;
    public UnityEngine.UI.Text tagText;
    public UnityEngine.UI.Text loadText;
    public UnityEngine.UI.Text loadInfoText;
    public UnityEngine.UI.Text DTText;
    public UnityEngine.UI.Text CCRText;
    public UnityEngine.UI.Text WRText;
    public GameObject infoPanel;
    public UnityEngine.UI.Dropdown sortDD;
    public UnityEngine.UI.Button fileNameButton; 
    public UnityEngine.UI.Button gameNameButton; 
    public UnityEngine.UI.Button authorNameButton; 

    //Like
    public UnityEngine.UI.Button likeButton;
    public UnityEngine.UI.Text likeCountText; //喜欢（赞）的数量
    public UnityEngine.UI.Button likeUserButton;
    public UnityEngine.UI.Text likeUserCountText; //喜欢（赞）用户的数量
    public UnityEngine.UI.Button disLikeButton;
    public UnityEngine.UI.Text disLikeCountText; //不喜欢（踩）的数量

    //Administrator Options
    public UnityEngine.UI.Button aoButton;

    //Level Ranking
    public UnityEngine.UI.Button rankingButton;

    public UnityEngine.UI.Button openFolderButton;
    /// <summary>
    /// 游戏文件大小
    /// </summary>
    public UnityEngine.UI.Text fileSizeText;

    /// <summary>
    /// File name of the last chosen game. Reloads compare each new frame's file name against it to
    /// pick gotoSF, and OnSelectGameFile copies it into sd.name.
    /// </summary>
    private string currentSelectGameFileName;
    public string CurrentSelectGameFileName
    {
        get
        {
            return currentSelectGameFileName;
        }
        set
        {
            currentSelectGameFileName = value;
        }
    }
    /// <summary>
    /// Active state record. Most members read or write through it and fall back to local fields
    /// when it is null.
    /// </summary>
    SaveData sd;

    string path_;
    public string path
    {
        get
        {
            return path_;
        }
        set
        {
            // Writes through to sd.path so the current directory is saved with the record.
            // GetSaveData sets path_ directly because there sd.path is already the source.
            path_ = value;
            if (sd != null)
                sd.path = path;
        }
    }

    /// <summary>
    /// Set by CreateFind. It suppresses type frames, Load, Load_Server and OnClickLoadText, so the
    /// panel only shows find results.
    /// </summary>
    public bool isFixedLookup = false;
    /// <summary>
    /// One-shot type request that Start selects and then clears.
    /// </summary>
    public static string autoSelectType;

    /// <summary>
    /// These names serve both as the display text of type frames and as SaveData keys. Server
    /// classifications add their own names from scis.
    /// </summary>
    public const string TYPE_PLAYERCREATE = "玩家创作";
    public const string TYPE_PLAYERCREATE_N = "最近更新";
    public const string TYPE_PLAYERCREATE_NR = "新作推荐";
    public const string TYPE_PLAYERCREATE_R = "推荐";
    public const string TYPE_OfficialGame = "官方游戏";
    public const string TYPE_LOCALGAME = "本地游戏";
    public const string TYPE_DOWNLOAD = "下载完成";
    public const string TYPE_MYGAME = "我的游戏";
    public const string TYPE_AUTOBACKUP = "自动备份";
    public const string TYPE_SSGAME = "自选";
    public const string TYPE_FIND = "查找";

    /// <summary>
    /// True while a server list request is pending. DropdownCheck returns false during that time,
    /// so both pull gestures stay inactive until Load_Server_Callback clears it.
    /// </summary>
    bool isLoadServerGameList;
    /// <summary>
    /// When set, the pull-down refresh gesture calls this handler instead of OnClickLoadText, and
    /// the gesture is armed even outside server views.
    /// </summary>
    public Data.D_Void De_OnUpdateGameList;
    /// <summary>
    /// Set by GetSaveData for the TYPE_SSGAME type. At the server root, Load_Server then adds a "[
    /// 返回 ]" entry that returns to the local root.
    /// </summary>
    bool openReturnToRootDir;
    /// <summary>
    /// Server classification list, cached under "[SCIS]" and refreshed from the server by
    /// AddServerClassification.
    /// </summary>
    ServerClassificationInfo[] scis;
    ShowMode sm;
    /// <summary>
    /// Deferred request flag. Update calls Load_Server once and clears it, so several requests
    /// within one frame lead to one load.
    /// </summary>
    bool isLoad_Server;
    /// <summary>
    /// True after Load_Find. While it is set, paging entries re-send the search instead of listing
    /// a directory, and OnClickLoadText does nothing.
    /// </summary>
    bool isFind;
    bool isOpenFindSF;
    UI_SelectFrame serverSF;
    /// <summary>
    /// Countdown in seconds. LoadGameFile sets it to 0.01 so that GoTo runs on a later frame, once
    /// the new frames exist.
    /// </summary>
    float gotoDelay;
    /// <summary>
    /// Current server directory. When it is null, Load_Server starts at sd.initPath or
    /// serverDefPath.
    /// </summary>
    string serverPath;
    UI_GameFileFindPanel gffp;
    GameInfoData currentGameInfoData;
    ServerGameInfo currentServerGameInfo;
    static bool administratorOptionsTips;

    /// <summary>
    /// Every GameInfoData that backs a game frame. OnSelect finds the chosen game by matching
    /// sf.obj against this list by reference, and ClearGameFileSF removes entries together with
    /// their frames.
    /// </summary>
    List<GameInfoData> gidList = new List<GameInfoData>();
    /// <summary>
    /// A single instance reused for the shown game. OnSelectGameFile overwrites its gid, egid and
    /// gad, and OnClickSelectButton passes it to subscribers.
    /// </summary>
    GameInfo currentGameInfo = new GameInfo();
    /// <summary>
    /// Fully transparent white. The pull hint texts fade from it to opaque white as the pull timer
    /// rises from 0 to 1.
    /// </summary>
    Color defUpdateServerGameListTextColor = new Color(1, 1, 1, 0);
    /// <summary>
    /// Fallback server root, used only when no SaveData exists.
    /// </summary>
    string serverDefPath = "X:\\DataBase\\GF";
    string serverDefPath_NR = "X:\\DataBase\\GF\\新作推荐";
    string serverDefPath_R = "X:\\DataBase\\GF\\推荐";
    string serverDefPath_N = "X:\\DataBase\\GF\\审核中的游戏";
    /// <summary>
    /// Page size for server and search requests. It is also part of the cache match in Load_Server
    /// and of the previous-page offset arithmetic.
    /// </summary>
    int loadServerGameFileCount = 12;
    /// <summary>
    /// Tint for server entries that arrive with a matching RLA value.
    /// </summary>
    public Color rlaColor = new Color(0.78f, 0.58f, 0.78f);
    Color defServerGameNameColor = Color.white;
    /// <summary>
    /// Remembers the page offset of each local directory visited while this panel exists.
    /// </summary>
    Dictionary<string, int> localIndexDic = new Dictionary<string, int>();

    /// <summary>
    /// Builds a panel that only shows search results. isFixedLookup hides the type frames and
    /// blocks directory loads, and the info panel starts hidden. A null gffi only adds the find
    /// entry without sending a request. gffi is also kept in the static lastGffi, which
    /// OnClickCancelButton clears.
    /// </summary>
    public static UI_GameFielSelectPanel CreateFind(GameFileFindInfo gffi, D_OnClickSelectButton callback)
    {
        var gfsp = Create(callback);
        gfsp.isFixedLookup = true;
        gfsp.gameInfoPanel.gameObject.SetActive(false);

        gfsp.Load_Find(gffi, 0, -1);
        lastGffi = gffi;

        return gfsp;
    }
    public static UI_GameFielSelectPanel CreateSearch(D_OnClickSelectButton callback)
    {
        return UI_GameFielSelectPanel.CreateFind(null, callback);
    }
    /// <summary>
    /// Instantiates the prefab and subscribes the callback. Because Start runs later, settings such
    /// as SetShowMode, SetLockType and OpenConfirmButton can still be applied by the caller before
    /// the first type loads.
    /// </summary>
    public static UI_GameFielSelectPanel Create(D_OnClickSelectButton callback)
    {
        var gfsp = OBJ.CreateUI("UI/UI_GameFileSelectPanel").GetComponent<UI_GameFielSelectPanel>();
        gfsp.E_OnClickSelectButton += callback;
        return gfsp;
    }

    /// <summary>
    /// Lazily creates the pull-to-refresh hint at the top centre, 25 units below the top edge, and
    /// copies size, font and alignment from loadText so the two texts match.
    /// </summary>
    UnityEngine.UI.Text ServerUpdateText
    {
        get
        {
            if (serverUpdateText == null)
            {
                var go = new GameObject("ServerUpdateText", typeof(RectTransform), typeof(UnityEngine.UI.Text));
                go.transform.SetParent(loadText.transform.parent, false);
                serverUpdateText = go.GetComponent<UnityEngine.UI.Text>();

                serverUpdateText.rectTransform.anchorMax = new Vector2(0.5f,1);
                serverUpdateText.rectTransform.anchorMin = new Vector2(0.5f,1);
                serverUpdateText.rectTransform.anchoredPosition = new Vector2(0,-25);
                serverUpdateText.rectTransform.sizeDelta = loadText.rectTransform.sizeDelta;
                serverUpdateText.font = loadText.font;
                serverUpdateText.fontSize = 18;
                serverUpdateText.alignment = loadText.alignment;
                serverUpdateText.text = "即将刷新游戏列表...";
            }

            return serverUpdateText;
        }
    }
    /// <summary>
    /// Lazily creates the jump hint at the bottom centre, 25 units above the bottom edge, styled
    /// like loadText in the same way as ServerUpdateText.
    /// </summary>
    UnityEngine.UI.Text GoToText
    {
        get
        {
            if (gotoText == null)
            {
                var go = new GameObject("gotoText", typeof(RectTransform), typeof(UnityEngine.UI.Text));
                go.transform.SetParent(loadText.transform.parent, false);
                gotoText = go.GetComponent<UnityEngine.UI.Text>();

                gotoText.rectTransform.anchorMax = new Vector2(0.5f, 0);
                gotoText.rectTransform.anchorMin = new Vector2(0.5f, 0);
                gotoText.rectTransform.anchoredPosition = new Vector2(0, 25);
                gotoText.rectTransform.sizeDelta = loadText.rectTransform.sizeDelta;
                gotoText.font = loadText.font;
                gotoText.fontSize = 18;
                gotoText.alignment = loadText.alignment;
                gotoText.text = "即将开启页面跳转...";

            }

            return gotoText;
        }
    }
    UnityEngine.UI.Text serverUpdateText;
    UnityEngine.UI.Text gotoText;
    /// <summary>
    /// Shared progress of both pull gestures. It rises by 4 per second, so a pull held for a
    /// quarter second reaches 1 and arms the action. Leaving the pull zone resets it to 0.
    /// </summary>
    float updateServerGameListTime = 0; //秒
    /// <summary>
    /// Per frame, this matches the grid cell width to leftRt, runs a deferred Load_Server, handles
    /// the pull-past-top refresh and pull-past-bottom jump gestures, and counts down gotoDelay.
    /// </summary>
    private void Update()
    {
        // gridSize holds the last width applied, so the layout is touched only when leftRt's width
        // actually changes.
        if (gridSize.x != leftRt.rect.size.x)
        {
            grid.cellSize = new Vector2(leftRt.rect.size.x, grid.cellSize.y);
            gridSize = grid.cellSize;
        }

        if (isLoad_Server)
        {
            Load_Server();
            isLoad_Server = false;
        }

        //Refresh
        if (De_OnUpdateGameList != null || (sd != null && sd.key != TYPE_FIND) && DropdownCheck())
        {
            // The enclosing condition groups as "handler set OR (non-find record AND
            // DropdownCheck)", so an external refresh handler arms the gesture on its own.
            // Dragging the content more than 50 units down past its top position counts as a pull.
            if (grid.transform.GetComponent<RectTransform>().anchoredPosition.y < -50)
            {
                this.updateServerGameListTime += Time.deltaTime * 4;

                if (updateServerGameListTime >= 1)
                {
                    
                }
                else
                {
                    ServerUpdateText.color = Color.Lerp(this.defUpdateServerGameListTextColor, Color.white, updateServerGameListTime);
                }

                // The action fires only on mouse release after the timer has reached 1. Before
                // that, the hint stays visible while the pull lasts.
                if (Input.GetMouseButtonUp(0) && updateServerGameListTime >= 1)
                {
                    updateServerGameListTime = 0;
                    // Snaps the content back to the top and hides the hint before refreshing, so
                    // the next pull starts from zero.
                    grid.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                    ServerUpdateText.gameObject.SetActive(false);

                    // An external refresh handler takes precedence over the built-in reload.
                    if(De_OnUpdateGameList != null)
                        De_OnUpdateGameList();
                    else OnClickLoadText();
                }
                else
                {
                    ServerUpdateText.gameObject.SetActive(true);
                }
            }
            else if (serverUpdateText != null && serverUpdateText.gameObject.activeSelf)
            {
                serverUpdateText.gameObject.SetActive(false);
                updateServerGameListTime = 0;
            }
        }

        //GoTo
        if (DropdownCheck())
        {
            // The threshold is the content height minus 400, with a floor of 50. Content 1200 tall
            // arms the jump beyond 800; content 300 tall gives -100, which is clamped to 50.
            float aValue = grid.transform.GetComponent<RectTransform>().sizeDelta.y - 400;
            if (aValue < 50)
                aValue = 50;

            if (grid.transform.GetComponent<RectTransform>().anchoredPosition.y > aValue)
            {
                this.updateServerGameListTime += Time.deltaTime * 4;

                if (updateServerGameListTime >= 1)
                {

                }
                else
                {
                    GoToText.color = Color.Lerp(this.defUpdateServerGameListTextColor, Color.white, updateServerGameListTime);
                }

                if (Input.GetMouseButtonUp(0) && updateServerGameListTime >= 1)
                {
                    updateServerGameListTime = 0;
                    // Parks the content 50 units short of the threshold, so the next frame no
                    // longer sees a pull and does not fire again.
                    grid.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, aValue-50);
                    GoToText.gameObject.SetActive(false);

                    // Asks for a start index, which OnGoToIndex turns into a server page request.
                    UI_TextInputBox.Create(OnGoToIndex,"跳转下标","0", InputField.ContentType.IntegerNumber);
                }
                else
                {
                    GoToText.gameObject.SetActive(true);
                }
            }
            else if (gotoText != null && gotoText.gameObject.activeSelf)
            {
                gotoText.gameObject.SetActive(false);
                updateServerGameListTime = 0;
            }
        }

        // GoTo runs in the first frame where the countdown reaches zero or below, and only once
        // per countdown.
        if (gotoDelay > 0)
        {
            gotoDelay -= Time.deltaTime;
            if (gotoDelay <= 0)
            {
                GoTo();
            }
        }
    }

    bool DropdownCheck()
    {
        // True when no list request is pending, the sort dropdown is visible or an external
        // refresh handler exists, and loadText is hidden or still shows "Loading..." rather than
        // the empty-result message. Load hides sortDD for local views, so both gestures stay
        // inactive there without a handler.
        return !isLoadServerGameList && (sortDD.gameObject.activeSelf || De_OnUpdateGameList != null) && (!loadText.gameObject.activeSelf || loadText.text == "Loading...");
    }

    void OnGoToIndex(string text)
    {
        // Empty or non-numeric input leaves index at 0, because TryParse sets it to 0 on failure.
        // For example, "36" requests the page starting at offset 36. continueLoadDir 1 makes the
        // callback focus the top of the new page.
        var sli = new ServerLoadInfo();

        int index = 0;
        int.TryParse(text, out index);
        sli.index = index;
        sli.continueLoadDir = 1;
        Load_Server_New(null, sli);
    }


    public void LoadEditorKey()
    {
        // Loads the editor's own record under EDITORKEY. A missing record starts at
        // GameFileSavePath.
        sd = InternalData.Load<SaveData>(EDITORKEY);
        if (sd == null)
        {
            sd = new SaveData();
            sd.key = EDITORKEY;
            sd.path = Data.GameFileSavePath;
        }
    }

    void ClearSaveData()
    {

    }

    public SaveData GetSaveData(string type)
    {
        // Returns the state for type (null means the local type). It reloads from InternalData
        // only when the current record belongs to another key, so same-key calls keep unsaved
        // changes. It then resets the navigation flags and corrects path and initPath for the
        // type.
        if (type == null)
        {
            type = TYPE_LOCALGAME;
        }

        if (sd == null || (sd != null && sd.key != type))
        {
            sd = InternalData.Load<SaveData>(type);
            if (sd == null)
            {
                sd = new SaveData();
                sd.key = type;
            }
        }
        Debug.Log(sd.key);
        openServerDir = false;
        openReturnDir = true;
        openReturnToRootDir = false;

        // For a server classification, initPath becomes the classification path. A stored path is
        // kept, so reopening resumes in the subfolder visited last.
        if (scis != null)
        {
            for (int a = 0; a < scis.Length; a++)
            {
                if (scis[a].name == type)
                {
                    if (sd.path == null)
                        sd.path = scis[a].path;
                    sd.initPath = scis[a].path;
                }
            }
        }

        //赋值
        if (type == UI_GameFielSelectPanel.TYPE_LOCALGAME)
        {
            sd.initPath = Data.GameFilePath;
            // A stored local path is kept only if it lies inside GameFilePath after backslashes
            // are turned into slashes; otherwise browsing restarts at the root.
            if(sd.path == null || !sd.path.Replace("\\","/").Contains(sd.initPath))
                sd.path = Data.GameFilePath;
        }
        else if (type == UI_GameFielSelectPanel.TYPE_DOWNLOAD)
        {
            // The download, my-game and auto-backup types always restart at their fixed folder, so
            // they never resume a subfolder.
            sd.path = Data.ServerDownloadPath;
            sd.initPath = sd.path;
        }
        else if (type == UI_GameFielSelectPanel.TYPE_OfficialGame)
        {
            if (sd.path == null)
                sd.path = Data.GameFilePath_Official;
            // The official type resumes its stored path but offers no "up one level" entry.
            openReturnDir = false;
        }
        else if (type == UI_GameFielSelectPanel.TYPE_MYGAME)
        {
            sd.path = Data.GameFileSavePath;
            sd.initPath = sd.path;
        }
        else if (type == UI_GameFielSelectPanel.TYPE_AUTOBACKUP)
        {
            sd.path = Data.GameFileSavePath_AutoBackup;
            sd.initPath = sd.path;
        }
        else if (type == UI_GameFielSelectPanel.TYPE_SSGAME)
        {
            if (sd.path == null)
                sd.path = Data.GameFilePath;
            // This type adds the server entry at the local root, and inside server directories a
            // return-to-root entry.
            openServerDir = true;
            openReturnToRootDir = true;
        }

        path_ = sd.path;
        currentSelectGameFileName = sd.name;
        isFind = false;

        //Find
        if(type == UI_GameFielSelectPanel.TYPE_FIND)
        {
            // With a cached reply, Load_Find(null) only rebuilds the find entry and the cached
            // result is redrawn without a request. Without one, the stored search is re-sent, or
            // failing that only the find entry is shown.
            if(sd.lastJTI != null)
            {
                Load_Find(null,0,-1);
                if (sd.lastGffi != null)
                    gffi = sd.lastGffi;
                Load_Server_Callback(sd.lastJTI);
            }
            else if(sd.lastGffi != null)
            {
                Load_Find(sd.lastGffi,0,-1);
            }
            else
            {
                Load_Find(null,0,-1);
            }
        }
        else
        {
            // Leaving the find type closes the find panel if one exists.
            if(gffp)
                gffp.Close();
        }

        return sd;
    }
    /// <summary>
    /// 设置排序下拉菜单的值
    /// </summary>
    /// <param name="value"></param>
    void OnSetSortDD(int value)
    {
        // The dropdown index is cast straight to sortType, so the dropdown options must follow the
        // enum order starting at None. The new sort is stored in sd.st and a server reload is
        // scheduled for the next Update.
        sortType st = sortType.None;
        st = (sortType)value;
        defSort = st;

        isLoad_Server = true;

    }

    void OnSelectType(UI_SelectFrame sf)
    {
        // Only frames whose obj is a string count as types. The chosen type is also written to
        // PlayerPrefs under LAST_TYPE_KEY, which Start reads the next time a panel opens.
        if (sf.obj is string)
        {
            string type = (string)sf.obj;
            Load(type);
            lastType = type;
            PlayerPrefs.SetString(LAST_TYPE_KEY, lastType);
        }
    }

    public void AddTypeSF(string type, string value)
    {
        // A non-empty lockTypes acts as a whitelist, so only the listed types get frames. A null
        // value still adds the frame but makes it non-interactable. In fixed lookup no type frames
        // are added at all.
        bool be = true;

        if(lockTypes != null && lockTypes.Length > 0)
        {
            be = false;
            for(int a = 0;a < lockTypes.Length;a++)
            {
                if(type == lockTypes[a])
                {
                    be = true;
                    break;
                }
            }
        }

        if (!isFixedLookup && be)
        {
            UI_SelectFrame sf = sp_New.Add(type, value);
            if (value == null)
                sf.SetInteractable(false);
            if (sf.text)
            {
                // Insets the label by 5 units on every side inside its frame.
                sf.text.rectTransform.offsetMax = new Vector2(-5, -5);
                sf.text.rectTransform.offsetMin = new Vector2(5, 5);
            }
        }
    }

    string lastType;
    string[] lockTypes = null;
    public static bool isClearSaveData = false;
    static bool isReType = false;

    void ReType()
    {
        // Deletes the PlayerPrefs entry named by TYPE_PLAYERCREATE_NR. The static isReType limits
        // this to once per run of the program.
        if (PlayerPrefs.HasKey(TYPE_PLAYERCREATE_NR))
        {
            PlayerPrefs.DeleteKey(TYPE_PLAYERCREATE_NR);
        }
        isReType = true;
    }

    void OnClickNameButton()
    {
        if(currentGameInfoData  != null)
            UI_UserPanel_New.Creator(currentGameInfoData.user);
    }

    void Awake()
    {
        // OnSelect(null) clears the detail area before the first frame, and autoSelect is off so
        // no list entry is chosen on its own.
        sp.E_OnSelect += OnSelect;
        sp.autoSelect = false;
        OnSelect(null);
    }
    bool openServerDir;

    bool openReturnDir = true;
    string defTag = string.Empty;

    Color returnTextColor = new Color(0, 1, 1);
    Color findTextColor = new Color(0, 0, 0);
    /// <summary>
    /// Wires every button and node event, builds the type frames, and then selects a type.
    /// AddAllTypeSF must come before SetType, because SetType only finds types that already have
    /// frames in sp_New.
    /// </summary>
    void Start()
    {
        authorText.gameObject.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(OnClickNameButton);
        authorText.fontSize = 18;

        if (isClearSaveData)
        {
            ClearSaveData();
            isClearSaveData = false;
        }

        if (Data.GamePlatform == GamePlatform.Phone)
        {
            openFolderButton.gameObject.SetActive(false);
        }

        likeUserButton.onClick.AddListener(OnClickLikeUserButton);
        likeButton.onClick.AddListener(OnClickLikeButton);
        disLikeButton.onClick.AddListener(OnClickDisLikeButton);
        aoButton.onClick.AddListener(OnClickAdministratorOptions);
        rankingButton.onClick.AddListener(OnClickRankingButton);
        editLevelButton.onClick.AddListener(OnClickEditLevelButton);

        // Only users allowed to set tags get a clickable tag text, and it shows a "设置标签" prompt
        // when a game has no tags.
        if (User.GetUserInfo() != null && User.GetUserInfo().CanSetTag())
        {
            defTag = "<color=white>设置标签</color>";
            tagText.gameObject.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(OnClickTagButton);
        }

        if(sr)
            sc = sr.GetComponentInChildren<UnityEngine.UI.Scrollbar>();

        if (Data.isNewVer && !isReType)
        {
            ReType();
        }

        sp_New.E_OnSelect += OnSelectType;
        sortDD.onValueChanged.AddListener(OnSetSortDD);

        if (!isFind)
        {
            // The classification fetch is delayed by one second and skipped for panels already in
            // find mode, such as those from CreateFind.
            Timer.Create(LoadClassificationFromServer,1f);
        }

        AddAllTypeSF();

        loadText.GetComponent<Button>().onClick.AddListener(OnClickLoadText);
        loadInfoText.GetComponent<Button>().onClick.AddListener(OnClickLoadInfoText);

        if(Data.GamePlatform == GamePlatform.Phone)
        {
            grid.cellSize = new Vector2(grid.cellSize.x, 37.5f);
        }

        // Browsing starts at the local root until a type load replaces the path.
        path_ = Data.GameFilePath;
        downloadButton.onClick.AddListener(OnClickDownloadButton);
        deleteButton.onClick.AddListener(OnClickDeleteButton);

        nm.E_OnUseKeySelectNode += OnUseKeySelectNode;
        nm.E_OnUseKeyConfirmNode += OnUseKeyConfirmNode;

        nm.E_OnClose += OnClickCancelButton;

        // SetType does nothing for a type without a frame. autoSelectType is tried first, then the
        // stored last type (or TYPE_PLAYERCREATE the first time), so both calls can load. The
        // first locked type is used only if none of them matched.
        if (!isFixedLookup && sp_New.GetCurrentSelectFrame() == null)
        {
            if (autoSelectType != null)
            {
                SetType(autoSelectType);
                autoSelectType = null;
            }

            if (PlayerPrefs.HasKey(LAST_TYPE_KEY))
            {
                SetType(PlayerPrefs.GetString(LAST_TYPE_KEY));
            }
            else
            {
                SetType(UI_GameFielSelectPanel.TYPE_PLAYERCREATE);
            }

            if (sp_New.GetCurrentSelectFrame() == null && lockTypes != null && lockTypes.Length > 0)
            {
                SetType(lockTypes[0]);
            }
        }
    }

    string LAST_TYPE_KEY = "[LastType]";
    void DeleteAllTypeSF()
    {
        sp_New.Clear();
    }
    void AddAllTypeSF()
    {
        // Cached server classifications come first, in their stored order, followed by the four
        // fixed types.
        scis = InternalData.Load<ServerClassificationInfo[]>("[SCIS]");
        if (scis != null)
        {
            for (int a = 0; a < scis.Length; a++)
            {
                AddTypeSF(scis[a].name, scis[a].name);
            }
        }

        AddTypeSF(TYPE_LOCALGAME, TYPE_LOCALGAME);
        AddTypeSF(TYPE_DOWNLOAD, TYPE_DOWNLOAD);
        AddTypeSF(TYPE_MYGAME, TYPE_MYGAME);
        AddTypeSF(TYPE_FIND, TYPE_FIND);
    }

    UI_InfoBox infoBox;
    /// <summary>
    /// Reuses one info box for the fetch status and only updates its label and content after the
    /// first call.
    /// </summary>
    void SetInfoBox(string label, string content)
    {
        if (infoBox == null)
        {
            infoBox = UI_InfoBox.Create(label, content);
        }
        else
        {
            infoBox.SetLabel(label);
            infoBox.SetContent(content);
        }
    }
    void CloseInfoBox()
    {
        if (infoBox)
        {
            infoBox.Close();
        }
    }

    void LoadClassificationFromServer()
    {
        // Without a logged-in user, this only shows a notice and sends nothing. The "fetching"
        // notice appears only when no cached classifications exist.
        JsonTI jti = new JsonTI();
        jti.type = "[GDC]";

        if(User.GetUserInfo() == null)
        {
            SetInfoBox("账号未登录", "账号未登录，无法从服务器上获取游戏信息");
            return;
        }

        if (scis == null)
            SetInfoBox("获取游戏分类中", "正在从服务器上获取游戏分类...");

        ClientControl.Send(jti,LoadClassificationFromServerEnd);
    }

    void LoadClassificationFromServerEnd(JsonTI jti)
    {
        // The status box is closed before the reply is checked. A reply without scis leaves the
        // current type frames unchanged.
        CloseInfoBox();

        if(jti.scis != null)
        {
            AddServerClassification(jti.scis);
        }
    }

    void AddServerClassification(ServerClassificationInfo[] nscis)
    {
        // Rebuilds the type frames only when the new list differs from the cached one in length or
        // in any name or path at the same position, so a mere reordering also counts as a change.
        if (nscis == null)
            return;

        bool isNew = false;
        if (scis != null)
        {
            if (scis.Length != nscis.Length)
            {
                isNew = true;
            }
            else
            {
                for (int a = 0; a < scis.Length; a++)
                {
                    if (scis[a] == null || scis[a].name != nscis[a].name || scis[a].path != nscis[a].path)
                    {
                        isNew = true;
                        break;
                    }
                }
            }
        }
        else
        {
            isNew = true;
        }

        if (isNew)
        {
            string whtfsType = null;
            // Remembers the selected type's value before the frames are cleared, then reselects it
            // by value, or selects the first frame if it no longer exists.
            if (sp_New.GetCurrentSelectFrame() != null)
                whtfsType = sp_New.GetCurrentSelectFrame().value;

            DeleteAllTypeSF();
            // The new list is saved under "[SCIS]" before AddAllTypeSF, because AddAllTypeSF reads
            // the list back from storage.
            InternalData.Save("[SCIS]", nscis);
            AddAllTypeSF();

            if (whtfsType != null)
                sp_New.Select(whtfsType);
            if (sp_New.GetCurrentSelectFrame() == null && sp_New.GetSelectFrameCount() > 0)
                sp_New.Select(0);
        }
    }



    void SetType(string type)
    {
        // Clicks the first frame whose obj equals type. The click reaches OnSelectType through
        // sp_New's select event, which also loads the type.
        for (int a = 0; a < sp_New.List.Count; a++)
        {
            if (sp_New.List[a].obj is string && (string)sp_New.List[a].obj == type)
            {
                sp_New.List[a].OnClick();
                break;
            }
        }
    }

    public void SetLockType(string[] types)
    {
        lockTypes = types;
    }

    /// <summary>
    /// 设置显示模式，在被Create后，且在调用其他函数前使用
    /// </summary>
    /// <param name="sm"></param>
    public void SetShowMode(ShowMode sm)
    {
        // Changes how later game frames are drawn. Frames already in the list keep their current
        // look.
        this.sm = sm;
    }

    void Load(string type)
    {
        // Aborts pending requests first, so a late reply cannot draw into the new type's list.
        ClientControl.Close(false);
        isLoadServerGameList = false;

        if (sd != null)
        {
            // When InternalData.Save returns null, the stored entry under that key is deleted
            // instead.
            if (InternalData.Save(sd.key, sd) == null)
                InternalData.Delete(sd.key);
        }

        sd = GetSaveData(type);

        // The find type is fully handled inside GetSaveData.
        if (type == TYPE_FIND)
        {
            return;
        }

        bool isServer = false;
        if (sd != null && sd.path != null && sd.path != string.Empty)
        {
            bool be = false;
            Debug.Log(sd.path);
            // A path inside GameFilePath (with slashes normalised) is local even if it contains
            // "DataBase". Any other path containing "DataBase" is listed from the server, so
            // serverDefPath counts as a server path.
            if (sd.path.Replace("\\", "/").Contains(Data.GameFilePath))
                be = false;
            else if (sd.path.Contains("DataBase"))
                be = true;
            else be = false;
            isServer = be;
        }

        if (!isServer)
        {
            Load();
        }
        else
        {
            // The server load runs on the next Update, starting from the record's path.
            serverPath = path;
            isLoad_Server = true;
        }

        if (sortDD.gameObject.activeSelf)
        {
            // Restores the saved sort in the dropdown. The Unity Dropdown raises onValueChanged
            // only when the value actually changes, which then schedules another server load.
            sortDD.value = (int)defSort;
        }
    }

    GameData gd;
    private void OnEnable()
    {
        // Creates one GameData per enable and registers it through SetInstance_ED.
        // OnSelectGameFile writes the shown game into it.
        if (gd == null)
        {
            gd = GameData.Create();
            GameData.SetInstance_ED(gd);
        }

        if (UI_VirtualKeyManager.Instance != null)
        {
            UI_VirtualKeyManager.Instance.Hide();
        }
    }
    private void OnDisable()
    {
        // Unregisters the GameData and saves the active record. Close destroys the panel, which
        // ends here, so state is saved on every close.
        gd = null;

        GameData.SetInstance_ED(null);
        if (sd != null)
        {
            if (InternalData.Save(sd.key, sd) == null)
                InternalData.Delete(sd.key);
        }

        if (UI_VirtualKeyManager.Instance != null)
        {
            UI_VirtualKeyManager.Instance.Show();
        }
    }

    void Load_Server()
    {
        // Builds a server directory listing. The root is sd.initPath or serverDefPath, and an
        // unset serverPath starts at that root. The list and the detail area are cleared before
        // the new entries are added.
        if (isFixedLookup)
            return;
        string sdp = serverDefPath;

        if (sd != null)
        {
            sdp = sd.initPath;
        }
        if (serverPath == null)
            serverPath = sdp;

        sortDD.gameObject.SetActive(true);
        OnSelect(null);
        ClearSF();

        // serverPath is compared to the root with backslash separators. Below the root, an "up one
        // level" entry is added when openReturnDir is set; at the root, a return-to-root entry is
        // added when openReturnToRootDir is set.
        if (serverPath.Replace("/", "\\") != sdp && openReturnDir)
        {
            AddDirectorySF("[ 返回上一级 ]", "ServerReturn").SetTextColor(returnTextColor);
        }
        else if(openReturnToRootDir)
        {
            AddDirectorySF("[ 返回 ]", "ReturnToRoot").SetTextColor(returnTextColor);
        }

        SetLoadTextActive(true);
        // A cache hit needs the same path, index, sort name and page size as the request that
        // would be sent, and it is redrawn at once without any network traffic.
        if (sd != null && sd.lastJTI != null 
            && sd.lastJTI.ggfo != null 
            && sd.lastJTI.ggfo.path == serverPath 
            && sd.lastJTI.ggfo.index == sd.index 
            && sd.lastJTI.ggfo.sort == sd.st.ToString() 
            && sd.lastJTI.ggfo.count == loadServerGameFileCount
            )
        {
            Load_Server_Callback(sd.lastJTI);
        }
        else
        {
            var jti = new JsonTI();
            jti.userID = User.GetUserID();
            jti.type = "[GAGF]";
            jti.ggfo = new JsonTI.GetGameFileOptions();
            jti.ggfo.path = serverPath;
            if (sd != null)
            {
                jti.ggfo.index = sd.index;
            }
            else
            {
                jti.ggfo.index = 0;
            }
            jti.ggfo.count = this.loadServerGameFileCount;
            jti.ggfo.sort = defSort.ToString();

            // Blocks the pull gestures until Load_Server_Callback clears the flag. Errors only
            // show a message box through Load_Server_ErrorCallback.
            isLoadServerGameList = true;
            var send = ClientControl.Send(jti, Load_Server_Callback);
            send.De_errorCallback += this.Load_Server_ErrorCallback;
        }

        // The results are not there yet, so only an already present entry, such as the back entry,
        // can receive focus here.
        AutoSelectNode(false);
    }

    void AutoSelectNode(bool ic = false)
    {
        // Moves key focus to the first frame only when no node has focus yet.
        if (nm.currentNode == null && sp.List.Count > 0)
        {
            nm.SetCurrentNode(sp.List[0].GetComponent<UI_Node>(), ic);
        }
    }

    void Load_Server_ErrorCallback(System.Exception ex)
    {
        UI_InfoBox.Create("连接服务器发生错误！", ex.Message);
    }

    void Load_Server_New(UI_SelectFrame sf, ServerLoadInfo sli)
    {
        // In find mode with criteria, a paging entry re-sends the search from the new offset.
        // Otherwise the offset is stored in sd.index and the directory is reloaded.
        if(gffi != null && isFind)
        {
            Load_Find(gffi, sli.index, loadServerGameFileCount);
            return;
        }

        if (sd != null)
            sd.index = sli.index;

        continueLoadDir = sli.continueLoadDir;
        Load_Server();
    }

    /// <summary>
    /// Direction of the last page move: 1 after "下一页" or a jump, -1 after "上一页", 0 otherwise.
    /// Load_Server_Callback uses it to place focus and then resets it to 0.
    /// </summary>
    public int continueLoadDir = 0;

    public void Load_Server_Callback(JsonTI jti)
    {
        // Turns a server or search reply into frames in this order: subdirectories, a
        // previous-page link, the games, and a next-page link. sfc records the frame count before,
        // so only frames from this reply decide whether the empty message appears.
        SetLoadTextActive(false);
        int sfc = sp.GetSelectFrameCount();
        gotoSF = null;

        if (jti != null && jti.gdia != null && jti.gdia.gdis != null)
        {
            for (int a = 0; a < jti.gdia.gdis.Length; a++)
            {
                UI_SelectFrame sf = AddDirectorySF(jti.gdia.gdis[a].GetName(), jti.gdia.gdis[a].fullPath);
            }
        }
        if (jti != null && jti.gfia != null && jti.gfia.gfis != null)
        {
            // endIndex is the offset after the last returned game. With endIndex 24, 12 games
            // returned and maxCount 30, there are 12 games before this page and 6 after it, so
            // both links appear.
            bool isUS = jti.gfia.endIndex - jti.gfia.gfis.Length > 0;
            bool isNS = jti.gfia.endIndex < jti.gfia.maxCount;
            if (isUS)
            {
                // The previous page starts at endIndex minus the page size minus the games
                // returned. A short last page with endIndex 30 and 6 games gives 30-12-6 = 12.
                // Focus moves to this link after a forward move.
                UI_SelectFrame usSF = AddContinueLoadSF("上一页 - (" + (jti.gfia.endIndex - jti.gfia.gfis.Length) + ")", jti.gfia.endIndex - this.loadServerGameFileCount - jti.gfia.gfis.Length, -1);

                if (continueLoadDir == 1)
                    nm.SetCurrentNode(usSF.node, false);
            }
            for (int a = 0; a < jti.gfia.gfis.Length; a++)
            {
                var gid = jti.gfia.gfis[a].GetData<GameInfoData>(jti.gfia.gfis[a].gidJson);

                if (gid != null)
                {
                    gid.SetFileName(gid.id);
                    UI_GameFileSelectFrame sf = AddGameFileSF(gid);

                    // An RLA value replaces the sort text and tints the frame with rlaColor.
                    // Otherwise the sort text shows the field that matches defSort.
                    if (jti.gfia.RLA != null && a < jti.gfia.RLA.Length)
                    {
                        sf.rla = jti.gfia.RLA[a];
                        sf.SetSortText(jti.gfia.RLA[a]);
                        sf.SetColor(rlaColor);
                    }
                    else
                    {
                        var gfi = jti.gfia.gfis[a];
                        if (gfi != null && gfi.sgi != null)
                        {
                            switch (defSort)
                            {
                                case sortType.Time:
                                    sf.SetSortText(gfi.updateTime);
                                    break;
                                case sortType.Download:
                                    sf.SetSortText(gfi.sgi.downloadTimes.ToString());
                                    break;
                                case sortType.Clearance:
                                    sf.SetSortText(gfi.sgi.clearanceTimes.ToString());
                                    break;
                                case sortType.Like:
                                    sf.SetSortText(gfi.sgi.GetLike().ToString());
                                    break;
                                case sortType.ClearanceRate:
                                    // The clearance rate is truncated to a whole percent: a GetCR
                                    // of 0.457 shows "45%".
                                    sf.SetSortText((int)(gfi.sgi.GetCR() * 100) + "%");
                                    break;
                                case sortType.FileName:
                                    sf.SetSortText(gid.id);
                                    break;
                                case sortType.Difficulty:
                                    sf.SetSortText(GameFileFindInfo.GetEnumName(typeof(GameFileFindInfo.GameDifficulty), gid.gd));
                                    break;
                                case sortType.Type:
                                    sf.SetSortText(GameFileFindInfo.GetEnumName(typeof(GameFileFindInfo.GameType), gid.gt));
                                    break;
                            }
                        }
                    }

                    // A path carried by the file entry wins; otherwise the game is taken to live
                    // in serverPath. The resulting full path is kept as the game's server path.
                    if (jti.gfia.gfis[a].path != null && jti.gfia.gfis[a].path != string.Empty)
                    {
                        gid.SetFilePath(jti.gfia.gfis[a].path);
                    }
                    else
                    {
                        gid.SetFilePath(serverPath);
                    }
                    gid.SetServerFullPath(gid.GetFileFullPath());
                    sf.gfi = jti.gfia.gfis[a];
                    gid.gfi = sf.gfi;
                    // Age in days since updateTime, kept as an absolute value. An unparsable time
                    // is logged and leaves totalDays unchanged. Sort(Time) orders frames by this
                    // value.
                    try
                    {
                        System.TimeSpan ts = System.DateTime.Now - System.Convert.ToDateTime(jti.gfia.gfis[a].updateTime);
                        float timeDay = (float)ts.TotalDays;
                        sf.totalDays = Mathf.Abs(timeDay);
                    }
                    catch (System.Exception ex)
                    {
                        UnityEngine.Debug.Log("转化时间发生错误！" + ex.Message);
                    }

                    gidList.Add(gid);

                    SetServerGSF(sf, gid);

                    // Focus target: after a forward move, the first game when no previous-page
                    // link exists; after a backward move, the last game when no next-page link
                    // exists; on a plain reload, the frame whose file name matches the last
                    // choice.
                    if (!isUS && a == 0 && continueLoadDir == 1)
                    {
                        gotoSF = sf;
                    }
                    else if (!isNS && continueLoadDir == -1 && a == jti.gfia.gfis.Length - 1)
                    {
                        gotoSF = sf;
                    }
                    else if(continueLoadDir == 0 && currentSelectGameFileName != null && gid.GetFileName() == currentSelectGameFileName)
                    {
                        gotoSF = sf;
                    }
                }
            }
            if (isNS)
            {
                UI_SelectFrame usSF = AddContinueLoadSF("下一页 - (" + (jti.gfia.maxCount - jti.gfia.endIndex) + ")", jti.gfia.endIndex, 1);

                if (continueLoadDir == -1)
                    nm.SetCurrentNode(usSF.node, false);
            }
        }

        // A reply that added no frames shows "没有找到游戏文件".
        int cou = sp.GetSelectFrameCount() - sfc;
        if (cou <= 0)
        { 
            ShowNullGameText();
        }
        else HideNullGameText();

        AutoSelectNode(false);

        //当进行跳转，但是没获取到资料时设置第一个游戏为跳转游戏
        if (gotoSF == null && sp.GetCurrentSelectFrame() == null)
        {
            gotoSF = sp.GetSelectFrame(0);
            if(gotoSF != null && gotoSF.GetType() != typeof(UI_GameFileSelectFrame))
            {
                gotoSF = null;
            }
        }

        if (gotoSF != null)
        {
            // Rebuilds the layout first, so GoTo measures the new frames at their final positions.
            LayoutRebuilder.ForceRebuildLayoutImmediate(sr.content);
            GoTo();
        }

        continueLoadDir = 0;

        sp.NodeSort();
        isLoadServerGameList = false;

        if (sd != null)
        {
            if (jti != null && jti.gfia != null && jti.gfia.gfis != null)
            {
                // Clears egidJson on each file entry before the reply becomes sd.lastJTI. A cached
                // redraw reads only gidJson.
                for (int a = 0; a < jti.gfia.gfis.Length; a++)
                    jti.gfia.gfis[a].egidJson = null;
            }

            sd.lastJTI = jti;
        }
    }

    UI_SelectFrame AddContinueLoadSF(string content, int index, int dir)
    {
        // Paging entries are directory-style frames whose obj is a ServerLoadInfo, which OnSelect
        // passes to Load_Server_New.
        ServerLoadInfo sli = new ServerLoadInfo();
        sli.index = index;
        sli.continueLoadDir = dir;
        UI_SelectFrame sf = AddDirectorySF(content, sli);
        sf.SetTextColor(new Color(0.1f, 0.1f, 0.1f));
        return sf;
    }

    GameFileFindInfo gffi;
    public GameFileFindInfo Gffi
    {
        get
        {
            return gffi;
        }

        set
        {
            gffi = value;
        }
    }

    void AddFindDirectorySF()
    {
        // Adds the entry that opens the find panel. isFixedLookup panels do without it.
        if (!isFixedLookup)
        {
            AddDirectorySF("[ 查找游戏 ]", "Find").SetTextColor(findTextColor);
            isOpenFindSF = true;
        }
    }

    /// <summary>
    /// gffi为空时重新进入查找。
    /// count小于0时使用默认数量
    /// </summary>
    public void Load_Find(GameFileFindInfo gffi,int index = 0, int count = -1)
    {
        // Shows search results. A null gffi only rebuilds the find entry without sending a
        // request. A negative count falls back to the page size, so the paging options of a
        // "[FAGF]" request are always set when index is not negative. The dropdown is hidden,
        // which turns off the jump gesture.
        this.gffi = gffi;
        isFind = true;

        if (count < 0)
        {
            count = loadServerGameFileCount;
        }

        OnSelect(null);
        sortDD.gameObject.SetActive(false);
        ClearSF();

        AddFindDirectorySF();

        AutoSelectNode(true);

        if(gffi != null)
        {
            SetLoadTextActive(true);
            JsonTI jti = null;
            if(gffi.gsi != null)
            {
                jti = new JsonTI();
                jti.gsi = gffi.gsi;
                // jti.gsi is the caller's own gsi object, so the index and count are written into
                // the caller's criteria too.
                jti.gsi.index = index;
                jti.gsi.count = count;
                jti.type = "[GS]";
            }
            else
            {
                jti = new JsonTI();
                jti.type = "[FAGF]";
                jti.gffi = gffi;
                if(index >= 0 && count > 0)
                {
                    jti.ggfo = new JsonTI.GetGameFileOptions();
                    jti.ggfo.index = index;
                    jti.ggfo.count = count;
                }
            }

            ClientControl.Send(jti, Load_Find_Callback);

            if (sd != null)
                sd.lastGffi = gffi;
        }
    }

    public ClientControl.D_Callback_JTI De_OnFindEnd;
    void Load_Find_Callback(JsonTI jti)
    {
        // Search replies are drawn like directory replies, and only then is De_OnFindEnd raised
        // with the same reply.
        Load_Server_Callback(jti);

        if (De_OnFindEnd != null)
            De_OnFindEnd(jti);
        isOpenFindSF = false;
    }


    void ShowNullGameText()
    {
        // Also drops the cached reply, so the same request is sent again instead of redrawing an
        // empty cache.
        if (sd != null)
        {
            sd.lastJTI = null;
        }

        loadText.gameObject.SetActive(true);
        loadText.text = "没有找到游戏文件";
    }

    void HideNullGameText()
    {
        loadText.gameObject.SetActive(false);
        // Resetting the text to "Loading..." lets DropdownCheck treat loadText as neutral again.
        loadText.text = "Loading...";
    }

    bool loadTextActive = false;
    Timer loadTextTimer;
    void SetLoadTextActive(bool be)
    {
        // Hides loadText at once and records the wanted state. A one-second timer, created once
        // and then reused, later applies loadTextActive through SetLoadTextActive_, so a reply
        // that arrives within that second leaves loadText hidden.
        loadInfoText.text = "Loading...";
        loadText.gameObject.SetActive(false);

        loadTextActive = be;
        if (!be)
        {
            if (loadTextTimer != null)
            {
                loadTextTimer.Pause();
                loadTextTimer.ReRemainingTime();
            }
            return;
        }

        if (loadTextTimer == null)
            loadTextTimer = Timer.Create(SetLoadTextActive_, 1);
        else
        {
            loadTextTimer.UnPause();
            loadTextTimer.ReRemainingTime();
        }
    }
    void OnClickLoadText()
    {
        // Manual refresh for directory listings. Clearing the cached reply and search forces a new
        // request instead of a cached redraw.
        if (isFixedLookup || isFind)
            return;
        if (sd != null)
        {
            sd.lastJTI = null;
            sd.lastGffi = null;
        }
        ClientControl.Close(false);
        Load_Server();
    }

    void OnClickLoadInfoText()
    {
        // Retries the detail fetch for the currently shown game after an abort.
        ClientControl.Close(false);
        loadInfoText.gameObject.SetActive(false);
        OnSelectGameFile_Server(currentGameInfoData);
    }

    void SetLoadTextActive_()
    {
        // Called by loadTextTimer and applies whatever loadTextActive holds at that moment.
        loadText.gameObject.SetActive(loadTextActive);
    }


    public void OnClickSort_AuthorName()
    {
        // These handlers reorder the frames already listed without contacting the server.
        Sort(sortType.AuthorName);
    }

    public void OnClickSort_GameName()
    {
        Sort(sortType.GameName);
    }

    public void OnClickSort_FileName()
    {
        Sort(sortType.FileName);
    }

    public void OnClickSort_Difficulty()
    {
        Sort(sortType.Difficulty);
    }

    #region 排序
    /// <summary>
    /// Member order matters: OnSetSortDD casts the dropdown index to this type, and the cache check
    /// compares the member name sent as ggfo.sort.
    /// </summary>
    public enum sortType
    {
        /// <summary>
        /// 默认排序
        /// </summary>
        None,
        /// <summary>
        /// 最近更新
        /// </summary>
        Time,
        /// <summary>
        /// 下载排序
        /// </summary>
        Download,
        /// <summary>
        /// 通关排序
        /// </summary>
        Clearance,
        /// <summary>
        /// 通关率排序
        /// </summary>
        ClearanceRate,
        /// <summary>
        /// 点赞率排序
        /// </summary>
        Like,

        /// <summary>
        /// 难度排序
        /// </summary>
        Difficulty,

        /// <summary>
        /// 类型排序
        /// </summary>
        Type,
        /// <summary>
        /// 文件名排序
        /// </summary>
        FileName,
        /// <summary>
        /// 游戏名排序
        /// </summary>
        GameName,
        /// <summary>
        /// 作者排序
        /// </summary>
        AuthorName,
    }

    sortType defSort
    {
        // Stored in the active record. Without one, the value reads as None and writes are
        // dropped.
        get
        {
            if (sd != null)
                return sd.st;

            return sortType.None;
        }
        set
        {
            if (sd != null)
                sd.st = value;
        }
    }
    #endregion

    static string[] gameDifficultyArray;
    static string[] GameDifficultyArray
    {
        get
        {
            // Enum names in declaration order, built once. Sort(Difficulty) groups frames in this
            // order.
            if (UI_GameFielSelectPanel.gameDifficultyArray == null)
            {
                UI_GameFielSelectPanel.gameDifficultyArray = System.Enum.GetNames(typeof(GameFileFindInfo.GameDifficulty));
            }
            return UI_GameFielSelectPanel.gameDifficultyArray;
        }
    }
    
    Timer loadTimer;

    List<UI_GameFileSelectFrame> sortList = new List<UI_GameFileSelectFrame>();
    /// <summary>
    /// 以结果进行排序
    /// </summary>
    void Sort(sortType st)
    {
        // Reorders the game frames in sp.List locally and then calls sp.Sort. Game frames are
        // taken out into sortList, non-game frames stay in front, and the game frames are appended
        // back in the new order. None does nothing.
        if (st == sortType.None)
            return;
        sortList.Clear();

        var sps = sp.List;

        for(int a = 0;a < sps.Count;a++)
        {
            if(sps[a] is UI_GameFileSelectFrame)
            {
                UI_GameFileSelectFrame gsf = (UI_GameFileSelectFrame)sps[a];
                gsf.SetSortText(string.Empty);
                sortList.Add(gsf);
                sps.RemoveAt(a);
                a--;
            }
        }

        // Frames with a non-zero age are moved back first and ordered by smaller totalDays first,
        // so the newest come first. Frames with age 0 stay in sortList and are appended at the end
        // by the final loop.
        if (st == sortType.Time)
        {
            for (int a = 0; a < sortList.Count; a++)
            {
                if (sortList[a].totalDays != 0)
                {
                    if (sortList[a].gfi != null)
                    {
                        sortList[a].SetSortText(sortList[a].gfi.updateTime);
                    }
                    sps.Add(sortList[a]);
                    sortList.RemoveAt(a);
                    a--;
                }
            }

            if (sps.Count > 0)
            {
                for(int a = 0;a < sps.Count;a++)
                {
                    for(int b = a+1;b < sps.Count;b++)
                    {
                        if(sps[a] as UI_GameFileSelectFrame != null && sps[b] as UI_GameFileSelectFrame != null)
                        {
                            UI_GameFileSelectFrame gsfa = (UI_GameFileSelectFrame)sps[a];
                            UI_GameFileSelectFrame gsfb = (UI_GameFileSelectFrame)sps[b];
                            if (gsfa.totalDays > gsfb.totalDays)
                            {
                                UI_SelectFrame temp = sps[a];
                                sps[a] = sps[b];
                                sps[b] = temp;
                            }
                        }
                    }
                }
            }
        }

        // Sorts sortList itself in descending order, by download count or clearance rate, and
        // refreshes the sort text of position a after every swap. Example: downloads 5, 9, 7
        // become 9, 7, 5. Frames without server info are not compared.
        if(st == sortType.Download || st == sortType.ClearanceRate)
        {
            for(int a = 0;a < sortList.Count;a++)
            {
                if(sortList[a].gfi != null && sortList[a].gfi.sgi != null)
                {
                    ServerGameInfo sgi = sortList[a].gfi.sgi;
                    if (st == sortType.Download)
                    {
                        sortList[a].SetSortText(sgi.downloadTimes.ToString());
                    }
                    else if (st == sortType.ClearanceRate)
                    {
                        sortList[a].SetSortText(((int)(sgi.GetCR() * 100)) + "%");
                    }

                    for(int b = a+1;b < sortList.Count;b++)
                    {
                        if(sortList[b].gfi != null && sortList[b].gfi.sgi != null)
                        {
                            ServerGameInfo sgi_ = sortList[b].gfi.sgi;

                            bool be = false;
                            if (st == sortType.Download)
                            {
                                if (sgi.downloadTimes < sgi_.downloadTimes)
                                {
                                    be = true;
                                }
                            }
                            else if(st == sortType.ClearanceRate)
                            {
                                if(sgi.GetCR() < sgi_.GetCR())
                                {
                                    be = true;
                                }
                            }

                            if (be)
                            {
                                UI_GameFileSelectFrame temp = sortList[a];
                                sortList[a] = sortList[b];
                                sortList[b] = temp;

                                sgi = sortList[a].gfi.sgi;
                                if (st == sortType.Download)
                                {
                                    sortList[a].SetSortText(sgi.downloadTimes.ToString());
                                }
                                else if (st == sortType.ClearanceRate)
                                {
                                    sortList[a].SetSortText(((int)(sgi.GetCR() * 100)) + "%");
                                }
                            }
                        }
                    }
                }
            }
        }

        // Groups frames by difficulty name in enum order. Frames with no matching name are
        // appended last in their current order.
        if (st == sortType.Difficulty)
        {
            for (int a = 0;a < GameDifficultyArray.Length;a++)
            {
                for (int b = 0; b < sortList.Count; b++)
                {
                    if (sortList[b].GetGameDifficulty() == GameDifficultyArray[a])
                    {
                        
                        string text = GameFileFindInfo.GetEnumName(typeof(GameFileFindInfo.GameDifficulty), sortList[b].GetGameDifficulty());

                        sortList[b].SetSortText(text);

                        sps.Add(sortList[b]);
                        sortList.RemoveAt(b);
                        b--;
                    }
                }
            }
            for (int a = 0; a < sortList.Count; a++)
            {
                sps.Add(sortList[a]);
            }
        }
        else
        {
            // Author, file name and game name group rather than sort: the first remaining frame is
            // moved back, followed by every later frame with the same value. Authors B, A, B
            // become B, B, A, in order of first appearance.
            for (int a = 0; a < sortList.Count; a++)
            {
                if (st == sortType.AuthorName)
                {
                    string an = sortList[a].GetAuthorName();
                    sps.Add(sortList[a]);
                    sortList.RemoveAt(a);

                    for (int index = a;index < sortList.Count;index++)
                    {
                        if (sortList[index].GetAuthorName() == an)
                        {
                            sps.Add(sortList[index]);
                            sortList.RemoveAt(index);
                            index--;
                        }
                    }

                    a--;
                }
                else if (st == sortType.FileName)
                {
                    string fn = sortList[a].GetFileName();
                    sortList[a].SetSortText(fn);
                    sps.Add(sortList[a]);
                    sortList.RemoveAt(a);

                    for (int index = a; index < sortList.Count; index++)
                    {
                        if (sortList[index].GetFileName() == fn)
                        {
                            sortList[index].SetSortText(fn);
                            sps.Add(sortList[index]);
                            sortList.RemoveAt(index);
                            index--;
                        }
                    }

                    a--;
                }
                else if (st == sortType.GameName)
                {
                    string gn = sortList[a].GetGameName();
                    sps.Add(sortList[a]);
                    sortList.RemoveAt(a);

                    for (int index = a; index < sortList.Count; index++)
                    {
                        if (sortList[index].GetGameName() == gn)
                        {
                            sps.Add(sortList[index]);
                            sortList.RemoveAt(index);
                            index--;
                        }
                    }

                    a--;
                }
                else
                {
                    // Any other sort type puts the frames back unchanged.
                    sps.Add(sortList[a]);
                    sortList.RemoveAt(a);
                    a--;
                }
            }
        }

        sp.Sort();
    }

    void SetServerGSF(UI_GameFileSelectFrame sf,GameInfoData gid)
    {
        //查询下载
        gid.IsLocatedOnTheServer = true;

        if(gid.id != null)
        {
            string local = Data.ServerDownloadPath + "/AG_" +gid.id;
            string cachePath = Data.ServerDownloadPath + "/缓存游戏/AG_缓存游戏";

            bool e = IO.DirectoryExists(local);
            if (!e)
            {
                local = Data.MaterialPackagePath + "/AG_" + gid.id;
                e = IO.DirectoryExists(local);
            }
            GameInfoData cachedGid = null;

            if (!e && IO.DirectoryExists(cachePath))
            {
                cachedGid = GameEditor.GameFileToData<GameInfoData>(cachePath);
                if (cachedGid == null || cachedGid.id != gid.id)
                {
                    cachedGid = null;
                }
            }

            if (e || cachedGid != null)
            {
                GameInfoData lgid = null;

                if (e)
                {
                    lgid = GameEditor.GameFileToData<GameInfoData>(local);
                    gid.LocalPath = local;
                }
                else
                {
                    lgid = cachedGid;
                    gid.LocalPath = cachePath;
                }

                if (lgid != null && lgid.ver < gid.ver)
                {
                    // A local copy with a lower ver gets "[New]" in front of the name. A copy that
                    // is up to date resets the text to gid.name.
                    sf.gameNameText.text = "[New]" + sf.gameNameText.text;
                }
                else
                {
                    sf.gameNameText.text = gid.name;
                }
                sf.gameNameText.color = Color.green;

            }
            else
            {
                sf.gameNameText.color = defServerGameNameColor;
                gid.LocalPath = null;
            }

            // Entries with isCl get a star prefix and a faded name colour, applied after the
            // download state.
            if (gid.gfi != null && gid.gfi.isCl)
            {
                sf.gameNameText.text = "★" + sf.gameNameText.text;
                sf.gameNameText.color = new Color(1,1,1,0.25f);
            }
        }
        
    }

    void Load()
    {
        // Local reloads are deferred through a reused zero-frame timer, so several calls in one
        // frame lead to one LoadLocal. Hiding the dropdown turns off both pull gestures for local
        // views.
        if (isFixedLookup)
            return;

        sortDD.gameObject.SetActive(false);
        if (loadTimer == null)
            loadTimer = Timer.Create_DelayFrame(Load_Callback, 0);
        else
            loadTimer.ReRemainingTime();
    }

    public void LoadLocal(string path)
    {
        // Restores this directory's remembered page offset. A directory not seen before gets
        // offset 0 once any directory has been recorded; the very first one keeps the offset saved
        // in the record, so a reopened panel resumes its page.
        SetLoadTextActive(false);
        if (path == null)
            path = Data.GameFilePath;
        this.path = path;
        if (localIndexDic.ContainsKey(path))
        {
            this.LocalIndex = localIndexDic[path];
        }
        else if (localIndexDic.Count >= 1)
        {
            this.LocalIndex = 0;
        }
        OnSelect(null);
        ClearSF();
        LoadGameDirectory();
        LoadGameFile();

        // Stores the offset after loading, since LoadGameDirectory may have reset path to the
        // root.
        if (localIndexDic.ContainsKey(path))
        {
            localIndexDic[path] = this.LocalIndex;
        }
        else
        {
            localIndexDic.Add(path, LocalIndex);
        }

        AutoSelectNode();

        sp.NodeSort();
    }
    void Load_Callback()
    {
        LoadLocal(this.path);
    }

    void ConnectionServer()
    {
        // Only the TYPE_SSGAME type adds the server entry. It starts grey and disabled, and turns
        // green and usable when the "[CS]" reply arrives in ConnectionServer_.
        if (!openServerDir)
            return;
        serverPath = null;
        ConnectionServerInfo csi = new ConnectionServerInfo();
        serverSF = AddDirectorySF("服务器(测试阶段)", csi);
        serverSF.button.interactable = false;
        serverSF.SetTextColor(Color.gray);
        ClientControl.Send("[CS]", (string)null, ConnectionServer_);
    }
    void ConnectionServer_(JsonTI jti)
    {
        if (serverSF)
        {
            serverSF.SetTextColor(Color.green);
            if (serverSF.obj is ConnectionServerInfo)
                ((ConnectionServerInfo)serverSF.obj).be = true;
            serverSF.button.interactable = true;
        }
    }

    /// <summary>
    /// 添加文件夹
    /// </summary>
    UI_SelectFrame AddDirectorySF(string name, object obj)
    {
        // Every directory, back, paging and search entry is made here. The frame's obj decides
        // what OnSelect does with it, and node scaling is turned off for these frames.
        UI_SelectFrame sf = sp.Add(name);
        var node = sf.GetComponent<UI_Node>();
        if (node)
        {
            node.useNodeScale = false;
        }
        sf.SetTextColor(Color.white);
        sf.obj = obj;
        ColorBlock cb = sf.button.colors;
        cb.highlightedColor = new Color(1, 1, 1, 0.5f);
        sf.button.colors = cb;
        return sf;
    }

    void ClearSF()
    {
        // Clears the focused node before removing the frames, so focus does not point at a
        // destroyed frame.
        nm.currentNode = null;
        sp.Clear();
    }

    void ClearGameDirectorySF()
    {
        // Removes back entries (null obj) and DirectoryInfo frames, and keeps game and paging
        // frames.
        for (int a = 0; a < sp.List.Count; a++)
        {
            if (sp.List[a].obj == null || sp.List[a].obj is DirectoryInfo)
            {
                sp.Remove(sp.List[a]);
                a--;
            }
        }
    }
    void LoadGameDirectory()
    {
        // Rebuilds the folder part of a local listing. The path is normalised to slashes and
        // pulled back to the root when it leaves it. The root gets the server entry; deeper
        // folders get a back entry when allowed.
        ClearGameDirectorySF();

        string defPath = null;
        if (sd != null)
        {
            defPath = sd.initPath;
        }

        if (defPath == null)
            defPath = Data.GameFilePath;

        path = path.Replace("\\", "/");

        if (!path.Contains(defPath))
        {
            path = defPath;
        }

        DirectoryInfo[] directoryInfos = IO.GetAllGameDirectory(path);

        if (path != defPath)
        {
            if(openReturnDir)
                AddDirectorySF("[ 返回上一级 ]", null);
        }
        else
        {
            ConnectionServer();
        }
        for (int a = 0; a < directoryInfos.Length; a++)
        {
            // Folders whose names contain GameFilePrefix are games, so LoadGameFile lists them
            // instead of this method.
            if (directoryInfos[a].Name.IndexOf(Data.GameFilePrefix) >= 0)
                continue;
            AddDirectorySF(directoryInfos[a].Name, directoryInfos[a]);
        }
    }

    GameArchiveData gad;
    GameArchiveData Gad
    {
        get
        {
            // Loads the world-level archive on first use. A failed load leaves it null, so it is
            // tried again on the next access.
            if (gad == null)
            {
                var egid = GameEditor.GameFileToData<ExtendedGameInfoData>(Data.GameFilePath + "/官方/世界关卡", "AG_World");
                if(egid != null)
                    gad = GameArchive.Load(GameLoadInfo.GameLoadMode.Game, egid);
            }
            return gad;
        }
    }

    void ClearGameFileSF()
    {
        // Removes game frames and their gidList entries together, so OnSelect's reference lookup
        // never sees a game that is no longer listed.
        for (int a = 0; a < sp.List.Count; a++)
        {
            if (sp.List[a].obj is GameInfoData)
            {
                gidList.Remove((GameInfoData)sp.List[a].obj);
                sp.Remove(sp.List[a]);
                a--;
            }
        }
    }

    UI_GameFileSelectFrame AddGameFileSF(GameInfoData gid)
    {
        // In CanEdit mode, games owned by another user and without openView are faded to 25% alpha
        // and disabled, unless the current user may edit levels.
        UI_GameFileSelectFrame sf = UI_GameFileSelectFrame.Create(gid.GetFileName(), grid.transform);
        sp.Add(sf);
        if(sm == ShowMode.CanEdit)
        {
            if (User.GetUserInfo() == null || !User.GetUserInfo().CanEditLevel())
            {
                if(gid.user != null && gid.user != User.GetUserID() && !gid.openView)
                {
                    sf.SetInteractable(false);
                    Color c = sf.gameNameText.color;
                    c.a = 0.25f;
                    sf.gameNameText.color = c;
                    c = sf.fileNameText.color;
                    c.a = 0.25f;
                    sf.fileNameText.color = c;
                    c = sf.authorNameText.color;
                    c.a = 0.25f;
                    sf.authorNameText.color = c;
                    sf.SetColor(new Color(0.5f, 0.5f, 0.5f, 0.25f));
                }
            }
        }

        sf.SetFileName(gid.GetFileName());
        // The file name column is filled only in local views, where the dropdown is hidden.
        if (!sortDD.gameObject.activeSelf)
        {
            sf.fileNameText.text = gid.GetFileName();
        }
        sf.gameNameText.text = gid.name;
        sf.authorNameText.text = gid.author;
        sf.obj = gid;

        return sf;
    }

    int localIndex_;
    public int LocalIndex
    {
        // Lives in the active record when there is one. Negative values are clamped to 0.
        get
        {
            if (sd != null)
                return sd.index;
            return localIndex_;
        }
        set
        {
            if (value < 0)
                value = 0;
            if (sd != null)
                sd.index = value;
            else localIndex_ = value;
        }
    }
    List<DirectoryInfo> directoryInfoList = new List<DirectoryInfo>();
    /// <summary>
    /// Page size of local listings.
    /// </summary>
    int maxLoadGameFileCount = 20;

    void LoadGameFile()
    {
        // Lists "AG_*" folders in pages of 20 starting at LocalIndex. Outside paths containing
        // "官方", folders are sorted by last write time, newest first.
        ClearGameFileSF();
        DirectoryInfo[] directoryInfos = IO.GetAllGameDirectory(path, "AG_*");
        bool be = false;
        bool next = false;
        int temp = directoryInfos.Length;
        if (!path.Contains("官方"))
        {
            for (int a = 0; a < directoryInfos.Length; a++)
            {
                for (int b = a + 1; b < directoryInfos.Length; b++)
                {
                    if (directoryInfos[a].LastWriteTime < directoryInfos[b].LastWriteTime)
                    {
                        DirectoryInfo info = directoryInfos[a];
                        directoryInfos[a] = directoryInfos[b];
                        directoryInfos[b] = info;
                    }
                }
            }
        }

        if (LocalIndex > 0)
        {
            be = true;
        }

        // An offset past the end gives an empty page, but the previous-page link is still added.
        if (this.LocalIndex >= directoryInfos.Length)
        {
            directoryInfos = new DirectoryInfo[0];
        }
        else
        {
            List<DirectoryInfo> infoList = new List<DirectoryInfo>();
            next = true;
            for (int a = this.LocalIndex; a < directoryInfos.Length; a++)
            {
                infoList.Add(directoryInfos[a]);
                // next stays true unless the page reaches the last folder. For example, 45 folders
                // from offset 20 take folders 20 to 39, so next stays true.
                if (a >= directoryInfos.Length - 1)
                    next = false;
                if (infoList.Count >= maxLoadGameFileCount)
                    break;
            }

            directoryInfos = infoList.ToArray();
            infoList.Clear();
            infoList = null;
        }

        if (lastSF != null)
            sp.Remove(lastSF);

        if (be)
        {
            LocalLoadInfo lli = new LocalLoadInfo();
            // The previous page covers min(LocalIndex, 20) folders just before the offset. Offset
            // 30 gives index 10 and count 20; offset 5 gives index 0 and count 5.
            if (this.LocalIndex < maxLoadGameFileCount)
            {
                lli.count = this.LocalIndex;
            }
            else lli.count = maxLoadGameFileCount;

            lli.index = this.LocalIndex - lli.count;
            lastSF = AddDirectorySF("上一页(" + this.LocalIndex + ")", lli);
        }

        for (int a = 0; a < directoryInfos.Length; a++)
        {
            if (directoryInfos[a].Name.IndexOf(Data.GameFilePrefix) < 0)
                continue;
            string name = directoryInfos[a].Name;
            GameInfoData gid = AddGameInfoData(name);
            if (gid != null)
            {
                GameFileInfo gfi = new GameFileInfo();
                // The "hh" format gives 12-hour clock times.
                gfi.createTime = directoryInfos[a].CreationTime.ToString("yyyy-MM-dd hh:mm");
                gfi.updateTime = directoryInfos[a].LastWriteTime.ToString("yyyy-MM-dd hh:mm");
                gid.gfi = gfi;
                gid.LocalPath = directoryInfos[a].FullName;

                gid.SetFileName(name);
                UI_SelectFrame sf = AddGameFileSF(gid);

                // Outside the editor, world levels without clearance data in the archive are shown
                // as "未解锁", with their node and button disabled.
                if(gid.IsWorldLevelPath && !Application.isEditor)
                {
                    if(Gad == null || Gad.GetClearanceData(gid.ID) == null)
                    {
                        UI_Node un = sf.gameObject.GetComponent<UI_Node>();
                        if (un)
                            un.enabled = false;
                        ((UI_GameFileSelectFrame)sf).gameNameText.text = "未解锁";
                        ((UI_GameFileSelectFrame)sf).button.enabled = false;
                        ((UI_GameFileSelectFrame)sf).SetColor(new Color(0.5f,0.5f,0.5f));
                        ((UI_GameFileSelectFrame)sf).gameNameText.color = Color.red;
                    }
                }

                if (gid.GetFileName() == currentSelectGameFileName)
                {
                    // The frame is reselected through GoTo once gotoDelay runs out in Update,
                    // after the layout has settled.
                    gotoSF = sf;
                    gotoDelay = 0.01f;
                }
            }
        }

        if (nextSF != null)
            sp.Remove(nextSF);

        if (next)
        {
            LocalLoadInfo lli = new LocalLoadInfo();
            // Folders left after this page: 45 total, offset 20 and 20 shown leave 5, so the link
            // reads "下一页(5)" and points at index 40.
            if ((temp - this.LocalIndex - directoryInfos.Length) > maxLoadGameFileCount)
            {
                lli.count = maxLoadGameFileCount;
            }
            else
            {
                lli.count = (temp - this.LocalIndex - directoryInfos.Length);
            }
            lli.index = this.LocalIndex + directoryInfos.Length;
            nextSF = AddDirectorySF("下一页(" + (temp - this.LocalIndex - directoryInfos.Length) + ")", lli);
        }

        if (De_LoadGameFileEnd != null)
            De_LoadGameFileEnd();
    }

    UI_SelectFrame lastSF;
    UI_SelectFrame nextSF;
    public Data.D_Void De_LoadGameFileEnd;

    void OnUseKeySelectNode(UI_Node n)
    {
        // Remembers the key-navigated frame in gotoSF_ as the scroll target. Moving onto a
        // non-game frame drops the current choice by enabling canCancel just long enough for the
        // cancel.
        gotoSF = null;
        if (n.GetComponent<UI_SelectFrame>())
        {
            gotoSF_ = n.GetComponent<UI_SelectFrame>();

            if (!(gotoSF_.obj is GameInfoData) && sp.GetCurrentSelectFrame() != gotoSF_)
            {
                sp.canCancel = true;
                sp.CancelSelect();
                sp.canCancel = false;
            }

            GoTo();
        }
    }


    void OnUseKeyConfirmNode(UI_Node n)
    {
        // Acts only on game frames. Confirming selects the game when the confirm button is
        // visible, and starts a download otherwise.
        if (!confirmButton.gameObject.activeSelf && !downloadButton.gameObject.activeSelf)
            return;

        UI_SelectFrame sf = n.GetComponent<UI_SelectFrame>();
        if (sf && sf.GetType() == typeof(UI_GameFileSelectFrame))
        {
            if (confirmButton.gameObject.activeSelf)
            {
                OnClickSelectButton();
            }
            else
            {
                OnClickDownloadButton();
            }
        }
    }

    Rect gotoRect;
    UI_SelectFrame gotoSF;
    UI_SelectFrame gotoSF_;
    ///<summary>
    ///将Content的位置调整到sf处。sf为空时调整到当前选择处，若当前选择为空则调整到最顶端
    ///</summary>
    public void GoTo(UI_SelectFrame sf = null)
    {
        // Clicking a pending gotoSF selects it. The scroll target is then gotoSF_ (the last
        // key-navigated frame) or the current choice, and the content moves only if that frame
        // lies outside the visible rect.
        if (sf != null)
        {
            gotoSF = sf;
        }
        if (gotoSF != null)
        {
            gotoSF.OnClick();
            gotoSF = null;
        }

        sf = gotoSF_;
        if (sf == null)
            sf = sp.GetCurrentSelectFrame();

        if (sf == null)
            return;

        LayoutRebuilder.ForceRebuildLayoutImmediate(sr.content);
        //下方当前选择区域
        Vector2 bPos = new Vector2(0, -Tool.GetUILocalPos(sr.content, sf.GetComponent<RectTransform>()).y);

        this.gotoRect = new Rect();
        this.gotoRect.size = sr.GetComponent<RectTransform>().rect.size;
        gotoRect.center = sr.content.anchoredPosition + gotoRect.size * 0.5f;
        if (!gotoRect.Contains(bPos))
        {
            // Moves the content by the frame's offset minus half the frame's height.
            sr.content.anchoredPosition = bPos + new Vector2(0, -sf.GetComponent<RectTransform>().sizeDelta.y * 0.5f);
        }

        CorrectX();
    }
    void CorrectX()
    {
        // Schedules UpdateScrollbar one frame later through a reused timer.
        if (updateScrollbar == null)
            updateScrollbar = Timer.Create_DelayFrame(UpdateScrollbar, 1);
        else
            updateScrollbar.ReRemainingTime();
    }
    Timer updateScrollbar;

    void UpdateScrollbar()
    {
        // Keeps the scrollbar value 0.0001 away from 0 and 1.
        if(sc != null)
        {
            if (sc.value <= 0)
                sc.value += 0.0001f ;
            else if (sc.value >= 1)
                sc.value -= 0.0001f;
        }
    }

    GameInfoData AddGameInfoData(string name)
    {
        // Loads the game data from the current path, stamps its path and file name, and records it
        // in gidList so OnSelect can find it.
        GameInfoData gi = GameEditor.GameFileToData<GameInfoData>(path, name);
        if (gi != null)
        {
            gi.SetFilePath(path);
            gi.SetFileName(name);
            gidList.Add(gi);
        }
        return gi;
    }

    void OnSelectServer()
    {
        Debug.Log("选择服务器！");
        Load_Server();
    }


    void OnSelectFind()
    {
        // Hides the list and its sort controls and shows the find panel in leftRt's parent. The
        // panel is created once, seeded with the last criteria, and reused afterwards. OnCloseFind
        // shows the controls again.
        sp.SelectToNull();

        fileNameButton.gameObject.SetActive(false);
        gameNameButton.gameObject.SetActive(false);
        sortDD.gameObject.SetActive(false);
        authorNameButton.gameObject.SetActive(false);
        leftRt.gameObject.SetActive(false);

        if (gffp == null)
        {
            gffp = UI_GameFileFindPanel.Create(OnConfirmFind,leftRt.parent);

            if (sd != null && sd.lastGffi != null)
                gffp.Set(sd.lastGffi);

            gffp.HideBG();

            gffp.De_OnClose += OnCloseFind;
        }
        else
        {
            gffp.Show();
        }
    }

    void OnCloseFind()
    {
        fileNameButton.gameObject.SetActive(true);
        sortDD.gameObject.SetActive(true);
        gameNameButton.gameObject.SetActive(true);
        authorNameButton.gameObject.SetActive(true);
        leftRt.gameObject.SetActive(true);
    }

    void OnConfirmFind(GameFileFindInfo gffi)
    {
        // A confirmed search always starts at offset 0 with the default page size.
        Load_Find(gffi,0, -1);
    }

    /// <summary>
    /// 返回根目录
    /// </summary>
    void OnSelectReturnToRoot()
    {
        // A null path makes LoadLocal fall back to GameFilePath.
        ClientControl.Close(false);
        path = null;
        Load();
    }

    void OnSelectReturn()
    {
        // Cuts the last path segment, checking backslashes first: "a/b\\c" becomes "a/b". A path
        // without any separator stays as it is and nothing reloads.
        if (path.LastIndexOf("\\") >= 0)
        {
            path = path.Remove(path.LastIndexOf("\\"));
            Load();
        }
        else if (path.LastIndexOf("/") >= 0)
        {
            path = path.Remove(path.LastIndexOf("/"));
            Load();
        }
    }

    void OnSelectReturn_Server()
    {
        // Same segment cut as OnSelectReturn, applied to serverPath and followed by a server
        // reload.
        ClientControl.Close(false);
        if (serverPath.LastIndexOf("\\") >= 0)
        {
            serverPath = serverPath.Remove(serverPath.LastIndexOf("\\"));
            Load_Server();
        }
        else if (serverPath.LastIndexOf("/") >= 0)
        {
            serverPath = serverPath.Remove(serverPath.LastIndexOf("/"));
            Load_Server();
        }
    }
    void OnSelectReturn_ServerFind()
    {
        ClientControl.Close(false);
        Load_Server();
    }
    void OnSelectDirectory_Server(string path)
    {
        // A server directory becomes both the saved path and the listing path.
        this.path = path;
        serverPath = path;
        Load_Server();
    }

    void OnSelectDirectory(DirectoryInfo di)
    {
        path = di.FullName;
        Load();
    }

    void OnSelect(UI_SelectFrame sf)
    {
        // Clears the whole detail area before dispatching on sf.obj. A null frame only clears, as
        // Awake uses it.
        nameText.text = string.Empty;
        authorText.text = string.Empty;
        describeText.text = string.Empty;
        iconImage.sprite = null;
        gameInfoPanel.gameObject.SetActive(false);
        confirmButton.gameObject.SetActive(false);
        downloadButton.gameObject.SetActive(false);
        SetDeleteButtonActive(false);
        downloadScheduleText.text = string.Empty;
        tagText.text = string.Empty;
        loadInfoText.gameObject.SetActive(false);

        if (sf == null)
        {
            return;
        }

        nm.SetCurrentNode(sf.GetComponent<UI_Node>(), false);

        // A null obj marks a local back entry. The reserved string tokens are checked before the
        // catch-all string branch, which treats any other string as a server path.
        if (sf.obj == null)
        {
            OnSelectReturn();
        }
        else if (sf.obj is ConnectionServerInfo)
        {
            ConnectionServerInfo csi = (ConnectionServerInfo)sf.obj;
            if (csi.be)
            {
                OnSelectServer();
            }
        }
        else if (sf.obj is string && (string)sf.obj == "Find")
        {
            OnSelectFind();
        }
        else if (sf.obj is string && (string)sf.obj == "ReturnToRoot")
        {
            OnSelectReturnToRoot();
        }
        else if (sf.obj is string && (string)sf.obj == "ServerReturn_Find")
        {
            OnSelectReturn_ServerFind();
        }
        else if (sf.obj is string && (string)sf.obj == "ServerReturn")
        {
            OnSelectReturn_Server();
        }
        else if (sf.obj is string)
        {
            OnSelectDirectory_Server((string)sf.obj);
        }
        else if (sf.obj is DirectoryInfo)
        {
            OnSelectDirectory((DirectoryInfo)sf.obj);
        }
        else if(sf.obj is ServerLoadInfo)
        {
            Load_Server_New(sf, (ServerLoadInfo)sf.obj);
        }
        else if (sf.obj is LocalLoadInfo)
        {
            LocalLoadInfo lli = (LocalLoadInfo)sf.obj;
            if (lli != null)
                this.LocalIndex = lli.index;
            LoadGameFile();
        }
        else
        {
            // Game frames fall through to this branch. The matching GameInfoData is found by
            // reference in gidList, and its file name becomes the remembered choice.
            GameInfoData gid = null;
            for (int a = 0; a < gidList.Count; a++)
            {
                if (gidList[a] == sf.obj)
                {
                    gid = gidList[a];
                    currentSelectGameFileName = gid.GetFileName();
                    break;
                }
            }

            currentGameInfoData = gid;
            if (gid.IsLocatedOnTheServer)
            {
                OnSelectGameFile_Server(gid);
            }
            else
            {
                OnSelectGameFile(gid);
            }
        }
    }

    void OnSelectGameFile_Server(GameInfoData gid)
    {
        // A readable local copy is shown right away, together with the download button. Without
        // one, the server request waits 0.5 s, and selecting again within that time restarts the
        // wait, so quick scrolling sends one request.
        if (gid == null)
            return;
        GameInfoData lgid = null;
        if (gid.LocalPath != null)
        {
            lgid = GameEditor.GameFileToData<GameInfoData>(gid.LocalPath);
        }
        if (gid.LocalPath != null && lgid != null)
        {
            var egid = GameEditor.GameFileToData<ExtendedGameInfoData>(gid.LocalPath);
            GameAttributeData gad_ = GameEditor.GameFileToData<GameAttributeData>(gid.LocalPath);
            lgid.SetServerFullPath(gid.GetFileFullPath());
            lgid.IsLocatedOnTheServer = true;
            lgid.LocalPath = gid.LocalPath;
            OnSelectGameFile(lgid, egid, gad_);
            downloadButton.gameObject.SetActive(true);
            downloadButton.interactable = true;
            if (timer)
            {
                timer.Delete();
                timer = null;
            }
        }
        else
        {
            if (timer)
            {
                timer.SetRemainingTime(0.5f);
            }
            else
            {
                timer = Timer.Create(OnSelectGameFile_Server_, 0.5f);
            }
        }
    }


    Timer timer;
    void OnSelectGameFile_Server_()
    {
        // Runs only if a game is still chosen. While the request is pending, key control and every
        // game frame are disabled; the callback turns them back on.
        if (sp.GetCurrentSelectFrame() == null || !(sp.GetCurrentSelectFrame().obj is GameInfoData) || currentGameInfoData == null)
            return;

        if (timer)
            timer = null;

        nm.CloseKeyControl = true;
        for (int a = 0; a < sp.List.Count; a++)
        {
            if (sp.List[a].obj is GameInfoData)
                sp.List[a].SetInteractable(false);
        }

        loadInfoText.gameObject.SetActive(true);
        ClientControl.Send("[GGF]",currentGameInfoData.GetFileFullPath(), OnSelectGameFile_Server_Callback);
    }

    bool openConfirmButton = false;
    public void OpenConfirmButton()
    {
        // Makes the confirm button stay visible after server details load.
        openConfirmButton = true;
    }

    void OnSelectGameFile_Server_Callback(JsonTI jti)
    {
        // A reply without file info shows a placeholder description that asks the user to pull the
        // list down to refresh.
        if(jti == null)
        {
            Debug.LogError("JTI is Null");
            return;
        }
        GameAttributeData gad_;
        ExtendedGameInfoData egid;
        if (jti.gfi != null)
        {
            gad_ = jti.gfi.GetData<GameAttributeData>(jti.gfi.gadJson);
            egid = jti.gfi.GetData<ExtendedGameInfoData>(jti.gfi.egidJson);
        }
        else
        {
            gad_ = new GameAttributeData();
            egid = new ExtendedGameInfoData();
            egid.id = "X";
            egid.describe = "无法从服务器上获取关卡文件，请尝试下拉游戏列表进行刷新";
        }

        OnSelectGameFile(currentGameInfoData, egid, gad_);
        downloadButton.gameObject.SetActive(true);
        downloadButton.interactable = true;

        // Overrides the confirm button that OnSelectGameFile just enabled, unless
        // OpenConfirmButton was called.
        if (openConfirmButton)
            confirmButton.gameObject.SetActive(true);
        else confirmButton.gameObject.SetActive(false);
        loadInfoText.gameObject.SetActive(false);

        nm.CloseKeyControl = false;
        for (int a = 0; a < sp.List.Count; a++)
        {
            if (sp.List[a].obj is GameInfoData)
                sp.List[a].SetInteractable(true);
        }
    }

    void GetServerGameInfo()
    {
        // Clears every statistic text and resets the like, dislike and follow colours before
        // requesting fresh server info for gid.id.
        if (currentGameInfo != null)
        {
            JsonTI jti = new JsonTI();
            jti.gfi = null;
            jti.type = "[SGI]";
            jti.content = currentGameInfo.gid.id;
            if (User.GetUserInfo() != null)
            {
                jti.userID = User.GetUserInfo().id;
            }

            DTText.text = string.Empty;
            downloadScheduleText.text = string.Empty;
            tagText.text = string.Empty;
            CCRText.text = string.Empty;
            WRText.text = string.Empty;
            likeCountText.text = string.Empty;
            disLikeCountText.text = string.Empty;
            likeUserCountText.text = string.Empty;

            ClientControl.Send(jti, OnGetServerGameInfo);

            SetLikeOrDisLikeTextColor(likeButton, false);
            SetLikeOrDisLikeTextColor(disLikeButton, false);
            SetLikeUserTextColor(false);
        }
    }

    void OnGetServerGameInfo(JsonTI jti)
    {
        // The clearance rate reads "未知" below 5 downloads. A rate that truncates to 0% while
        // clearanceTimes is above zero shows "1%".
        currentServerGameInfo = jti.sgi;
        if (jti.sgi != null)
        {
            DTText.text = jti.sgi.downloadTimes.ToString();

            if(jti.sgi.downloadTimes < 5)
            {
                CCRText.text = "未知";
            }
            else if(jti.sgi.downloadTimes == 0)
            {
                CCRText.text = "0%";
            }
            else
            {
                float cr = jti.sgi.GetCR();
                int ex = (int)(jti.sgi.GetCR() * 100);
                if(ex <= 0 && jti.sgi.clearanceTimes > 0)
                {
                    CCRText.text = "1%";
                }
                else CCRText.text = ex + "%";
            }

            if(jti.sgi.wri == null)
            {
                WRText.text = "暂无数据";
            }
            else
            {
                WRText.text = jti.sgi.wri.worldRecordName + "\n" + jti.sgi.wri.worldRecordTime;
            }

            likeCountText.text = jti.sgi.like.ToString();

            disLikeCountText.text = string.Empty;

            likeUserCountText.text = jti.sgi.fansCount.ToString();
            if (jti.sgi.isLike)
            {
                SetLikeOrDisLikeTextColor(likeButton, true);
            }
            if (jti.sgi.isDisLike)
            {
                SetLikeOrDisLikeTextColor(disLikeButton, true);
            }
            if (jti.sgi.isLikeUser)
            {
                SetLikeUserTextColor(true);
            }
            if (jti.sgi.fileSize > 0)
            {
                // Size in MiB: 3145728 bytes gives "3.00 MB". Above 2 MB, a server game without a
                // local copy hides the confirm button.
                float mb = jti.sgi.fileSize / (1024f * 1024f);
                if(mb > 2 && (currentGameInfoData == null || (currentGameInfoData.IsLocatedOnTheServer && currentGameInfoData.LocalPath == null)))
                {
                    confirmButton.gameObject.SetActive(false);
                }
                else
                {
                    confirmButton.gameObject.SetActive(true);
                }
                downloadScheduleText.text = mb.ToString("f2") + " MB";
            }

            if (jti.sgi.tag != null || jti.sgi.ru != null)
            {
                tagText.horizontalOverflow = HorizontalWrapMode.Wrap;

                if (jti.sgi.ru != null)
                {
                    // The first '&' part names who recommended the game. Names longer than 7
                    // characters are cut to 4 plus "...". Tags are split on commas into lines.
                    string[] roles = jti.sgi.ru.Split('&');
                    if (roles != null && roles.Length > 0)
                    {
                        if (roles[0].Length > 7)
                        {
                            roles[0] = roles[0].Substring(0, 4) + "...";
                        }
                        tagText.text = "<size=10><color=white>[ " + roles[0] + "推荐 ]</color></size>" + "\n";
                    }
                }
                else
                {
                    tagText.text = "<color=white>[ 标签 ]</color>" + "\n";
                }

                if (jti.sgi.tag != null)
                {
                    tagText.text += jti.sgi.tag.Replace(",", "\n");
                }
            }
            else
            {
                tagText.text = defTag;
            }

            currentGameInfo.autoUpdate = false;
            // When the game's attributes allow auto-update and the server ver is higher, the game
            // is flagged for update: the name gets a yellow asterisk and the description shows
            // local/server versions.
            if (currentGameInfo != null && currentGameInfo.gid != null && currentGameInfo.egid != null && currentGameInfo.gad != null && currentGameInfo.gad.openAutoUpdate && jti.sgi.ver > currentGameInfo.gid.ver)
            {
                currentGameInfo.autoUpdate = currentGameInfo.gad.openAutoUpdate;
                nameText.text = "<color=yellow>*</color>" + currentGameInfo.gid.name;
                describeText.text = "<color=yellow>(" + currentGameInfo.gid.ver + "/" + jti.sgi.ver + ")</color>" + currentGameInfo.egid.describe;
            }
        }
    }

    void OnClickTagButton()
    {
        // Calls ServerData.SetLevelTag with the shown game's id and current server tags.
        if(currentGameInfoData != null && currentServerGameInfo != null)
        ServerData.SetLevelTag(currentGameInfoData.id, currentServerGameInfo.tag);
    }

    void SetGSFInteractable(bool be)
    {
        for(int a = 0;a < sp.List.Count;a++)
        {
            if(sp.List[a] is UI_GameFileSelectFrame)
            {
                sp.List[a].SetInteractable(be);
            }
        }
    }

    void OnClickDownloadButton()
    {
        // Downloads into "AG_" plus the game id under ServerDownloadPath. OnDownEnd runs when the
        // download panel ends.
        if (!downloadButton.interactable)
            return;

        string local = Data.ServerDownloadPath + "/AG_" + currentGameInfoData.id;
        UI_ServerDownPanel.Create(currentGameInfoData.GetFileFullPath(), currentGameInfoData.id, local, OnDownEnd).autoClose = true;
    }

    void ReadContentSchedule(SocketReceive.SocketReceiveInfo rc)
    {
        // Appends the current file's fraction to the last whole percent: downloadSchedule "40"
        // with 0.5 shows "40.50%". Values below 0 or at 1 and above are ignored.
        if (rc.GetSchedule() < 0 || rc.GetSchedule() >= 1)
        {
            return;
        }

        if (downloadSchedule == null)
            downloadSchedule = string.Empty;

        downloadScheduleText.text = downloadSchedule + "." + (int)(rc.GetSchedule() * 100) + "%";
    }

    void Download(JsonTI jti)
    {
        // Handles one step of a chunked transfer. Each reply writes one entry under
        // ServerDownloadPath_DCF and asks for the next with "[GFT_DATA]" using this same method as
        // callback. A reply without fti ends the transfer, and content "X" or "N" marks failure.
        if (jti.content != "X" && jti.content != "N")
        {
            if (jti.fti != null)
            {
                StreamWriter sw = null;
                FileStream fs = null;
                string data_ = Data.ServerDownloadPath_DCF + "/" + jti.fti.FullPath;
                try
                {
                    downloadSchedule = ((int)(jti.fti.schedule * 100)).ToString();
                    downloadScheduleText.text = downloadSchedule + "%";

                    // Rejects any entry that resolves outside the staging folder, for example one
                    // containing "../", before anything is written.
                    if (!IsInsideFolder(Data.ServerDownloadPath_DCF, data_))
                    {
                        throw new IOException("Invalid file path: " + jti.fti.FullPath);
                    }

                    if (jti.fti.isDirectory)
                    {
                        DirectoryInfo di = new DirectoryInfo(data_);
                        if (!di.Exists)
                        {
                            di.Create();
                        }
                    }
                    else if(jti.fti.data != null)
                    {
                        Debug.Log(data_);
                        fs = new FileStream(data_, FileMode.Create);
                        fs.Write(jti.fti.data, 0, jti.fti.data.Length);
                        fs.Close();
                        fs.Dispose();
                    }
                    else if(jti.fti.value != null)
                    {
                        sw = new StreamWriter(data_);
                        sw.Write(jti.fti.value);
                        sw.Close();
                        sw.Dispose();
                    }

                    var send = ClientControl.Send("[GFT_DATA]", (string)null, Download);
                    send.sc.callback_SRI = this.ReadContentSchedule;
                }
                catch(System.Exception ex)
                {
                    UI_InfoBox.Create("错误！", "下载游戏文件遇到问题：\n" + (ex));
                    downloadScheduleText.text = "<color=red>失败！</color>";
                    downloadButton.interactable = true;
                    SetGSFInteractable(true);

                    if (fs != null)
                    {
                        fs.Close();
                        fs.Dispose();
                    }

                    if (sw != null)
                    {
                        sw.Close();
                        sw.Dispose();
                    }
                }
            }
            else
            {
                downloadScheduleText.text = "完成！";
                // Moves the finished staging folder into the download folder, replacing an older
                // copy.
                DirectoryInfo info = new DirectoryInfo(Data.ServerDownloadPath_DCF + "/AG_" + currentGameInfoData.id);
                if (info.Exists)
                {
                    DirectoryInfo info_ = new DirectoryInfo(Data.ServerDownloadPath + "/AG_" + currentGameInfoData.id);
                    if (info_.Exists)
                    {
                        info_.Delete(true);
                    }
                    Directory.Move(info.FullName, info_.FullName);
                }
                confirmButton.gameObject.SetActive(true);
                nm.SetCurrentNode(confirmButton.GetComponent<UI_Node>(), false);
                downloadButton.interactable = true;
                SetGSFInteractable(true);

                SetServerGSF((UI_GameFileSelectFrame)sp.GetCurrentSelectFrame(), currentGameInfoData);
                OnSelectGameFile_Server(currentGameInfoData);

                if (User.GetUserInfo() != null && currentGameInfo != null)
                {
                    // Reuses the reply object to report the finished download. OnSendDownInfoEnd
                    // then refreshes the statistics.
                    jti.type = "<SGI_D>";
                    jti.content = currentGameInfo.gid.id;
                    jti.userInfo = User.GetUserInfo();
                    ClientControl.Send(jti, OnSendDownInfoEnd);
                }
            }
        }
        else
        {
            downloadScheduleText.text = "<color=red>失败！</color>";
            downloadButton.interactable = true;
            SetGSFInteractable(true);
        }
    }

    void OnSendDownInfoEnd(JsonTI jti)
    {
        GetServerGameInfo();
    }

    private static bool IsInsideFolder(string baseDir, string target)
    {
        // Resolves both paths, trims trailing separators and compares them case-insensitively. A
        // match needs equality or a prefix that ends in a separator, so "/d/dl2" is not inside
        // "/d/dl", and "/d/dl/../x" resolves to "/d/x", which is outside.
        string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "/" : baseDir).TrimEnd('/', '\\');
        string full = Path.GetFullPath(target).TrimEnd('/', '\\');
        if (string.Equals(full, root, System.StringComparison.OrdinalIgnoreCase))
            return true;
        return full.StartsWith(root + Path.DirectorySeparatorChar, System.StringComparison.OrdinalIgnoreCase)
            || full.StartsWith(root + Path.AltDirectorySeparatorChar, System.StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// 下载结束，sdp为空时则为异常结束
    /// </summary>
    /// <param name="sdp"></param>
    void OnDownEnd(UI_ServerDownPanel sdp)
    {
        // Refreshes the frame's download state, the details and the statistics.
        nm.SetCurrentNode(confirmButton.GetComponent<UI_Node>(), false);
        SetServerGSF((UI_GameFileSelectFrame)sp.GetCurrentSelectFrame(), currentGameInfoData);
        OnSelectGameFile_Server(currentGameInfoData);
        GetServerGameInfo();
    }

    void OnClickDeleteButton()
    {
        UI_Confirmed.Create("删除游戏文件？", "确定要删除游戏文件？", DeleteGameFile);
    }

    void DeleteGameFile()
    {
        // Deletes the local copy when there is one, or else the game's own folder, recursively. A
        // server game stays listed with its state refreshed; a local game triggers a reload.
        if (currentGameInfoData == null) 
            return;
        DirectoryInfo di = null;
        if (currentGameInfoData.LocalPath != null)
        {
            di = new DirectoryInfo(currentGameInfoData.LocalPath);
        }
        else
        {
            di = new DirectoryInfo(currentGameInfoData.GetFileFullPath());
        }
        if (di.Exists)
        {
            di.Delete(true);
            if (currentGameInfoData.IsLocatedOnTheServer)
            {
                SetServerGSF((UI_GameFileSelectFrame)sp.GetCurrentSelectFrame(), currentGameInfoData);
                OnSelect(sp.GetCurrentSelectFrame());
            }
            else
            {
                Load();
            }            
        }
    }

    static SpriteDataArray spda
    {
        get
        {
            return SpriteManager.Spda;
        }
    }


    /// <summary>
    /// 显示游戏文件信息，gid为空时隐藏删除按钮。详见OnSelect
    /// </summary>
    /// <param name="gid"></param>
    void OnSelectGameFile(GameInfoData gid,ExtendedGameInfoData egid = null,GameAttributeData gad = null)
    {
        // Fills the detail area. Missing extended or attribute data is read from the current path
        // under the remembered file name, and the game is refused when either is still missing or
        // when it needs a newer game version (mVer 0 means no minimum).
        if (gid != null)
        {

            if(gid.mVer != 0 && Data.GetGameVer() < gid.mVer)
            {
                UI_InfoBox.Create("无法载入游戏！", "该游戏只支持[" + gid.mVer + "]以上的版本");
                return;
            }

            if(sd != null)
            {
                sd.name = currentSelectGameFileName;
            }
            if(egid == null)
                egid = GameEditor.GameFileToData<ExtendedGameInfoData>(path, currentSelectGameFileName);
            if (gad == null)
                gad = GameEditor.GameFileToData<GameAttributeData>(path, currentSelectGameFileName);
            if(egid == null || gad == null)
            {
                UI_InfoBox.Create("无法载入游戏！", "游戏文件不完整！");
                return;
            }

            nameText.text = gid.name;
            authorText.text = "[<color=#FF0033>" + gid.author + "</color>]";
            describeText.text = egid.describe;
            // Descriptions taller than 20 units switch to top-left alignment.
            if(describeText.text != null && describeText.preferredHeight > 20)
            {
                describeText.alignment = TextAnchor.UpperLeft;
            }
            else describeText.alignment = TextAnchor.UpperCenter;

            currentGameInfo.gid = gid;
            currentGameInfo.egid = egid;
            currentGameInfo.gad = gad;

            gd.gid = gid;
            gd.egid = egid;

            iconImage.sprite = egid.GetIconSprite();
            gameInfoPanel.gameObject.SetActive(true);
            confirmButton.gameObject.SetActive(true);
            // Deletion is offered for local games where IsBelvanexPath is false, and for server
            // games that have a local copy.
            if ((!gid.IsBelvanexPath && !gid.IsLocatedOnTheServer) || 
                (gid.LocalPath != null && gid.IsLocatedOnTheServer))
            {
                SetDeleteButtonActive(true);
            }

            GetServerGameInfo();

            if (Data.GamePlatform == GamePlatform.MainStandalone)
            {
                if (!gid.IsLocatedOnTheServer || gid.LocalPath != null)
                {
                    openFolderButton.gameObject.SetActive(true);
                }
                else
                {
                    openFolderButton.gameObject.SetActive(false);
                }
            }

            SetEditLevelButton();


            if (gid != null)
            {
                // Prefixes the description with the sprite package's name, or with "素材包" when the
                // game is itself that package.
                MaterialPackage.MaterialPackageInfo sMPI = gid.GetMaterialPackage("Sprite");
                if (sMPI != null)
                {
                    if (sMPI.ID != gid.id)
                    {
                        describeText.text = "<color=yellow>" + sMPI.name + "</color>" + "\n" + describeText.text;
                    }
                    else describeText.text = "<color=yellow>素材包</color>" + "\n" + describeText.text;
                }
            }
        }
        else
        {
            SetDeleteButtonActive(false);
        }
    }

    void SetDeleteButtonActive(bool be)
    {
        // The delete button and the download text share one slot, so only one of them is visible
        // at a time.
        deleteButton.gameObject.SetActive(be);
        downloadScheduleText.gameObject.SetActive(!be);
    }

    D_OnDownEnd De_OnDownEnd;
    /// <summary>
    /// 下载结束委托
    /// </summary>
    delegate void D_OnDownEnd();


    string downloadFilePath;
    string downloadSchedule;

    /// <summary>
    /// 显示游戏界面模式
    /// </summary>
    public enum ShowMode
    {
        /// <summary>
        /// 全部显示
        /// </summary>
        All,
        /// <summary>
        /// 只显示可编辑的
        /// </summary>
        CanEdit,
    }

    /// <summary>
    /// 选择游戏关卡委托
    /// </summary>
    /// <param name="gi"></param>
    public delegate void D_OnClickSelectButton(GameInfo gi);
    public event D_OnClickSelectButton E_OnClickSelectButton;

    public void OnClickSelectButton()
    {
        // Copies the shown icon into currentGameInfo before raising the event, and then closes the
        // panel.
        currentGameInfo.icon = iconImage.sprite;

        if (E_OnClickSelectButton != null)
            E_OnClickSelectButton(currentGameInfo);

        Close();
    }

    public void OnClickOpenFolderButton()
    {
        if(currentGameInfo != null)
            Tool.OpenFolder(currentGameInfo.gid.GetFileFullPath());
    }


    UI_RankingList rl;

    //Like
    void OnClickLikeButton()
    {
        // Rejects likes from users who are not logged in and likes of the user's own level before
        // sending "<Like>".
        if (currentGameInfo == null)
            return;
        if(User.GetUserInfo() == null)
        {
            UI_InfoBox.Create("无法完成操作！","请先登录！");
            return;
        }

        if(User.GetUserID() == currentGameInfo.gid.user)
        {
            UI_InfoBox.Create("失败", "臭不要脸！居然想赞自己的关卡！");
            return;
        }

        ClientControl.Send(new JsonTI() { type = "<Like>", label = currentGameInfo.gid.id, content = User.GetUserInfo().id }, OnLikeEnd);
    }
    void OnLikeEnd(JsonTI jti)
    {
        // Reply "Y" adds one to the shown count and "C" removes one. An unparsable count text is
        // left as it is.
        if (jti.IsError())
        {
            UI_InfoBox.Create("失败！", "点赞失败！\n" + jti.error);
            return;
        }
        string text = string.Empty;
        try
        {
            int currentCount = int.Parse(likeCountText.text);
            if (jti.content == "Y")
            {
                text = (currentCount + 1).ToString();
            }
            else if (jti.content == "C")
            {
                text = (currentCount - 1).ToString();
            }

            likeCountText.text = text;
        }
        catch { }

        if (jti.content == "Y")
        {
            SetLikeOrDisLikeTextColor(likeButton, true);
        }
        else if (jti.content == "C")
        {
            SetLikeOrDisLikeTextColor(likeButton, false);
        }
    }

    //dis like
    void OnClickDisLikeButton()
    {
        // Same guards as liking before sending "<DisLike>".
        if (currentGameInfo == null)
            return;
        if(User.GetUserInfo() == null)
        {
            UI_InfoBox.Create("无法完成操作！", "请先登录！");
            return;
        }
        if (User.GetUserID() == currentGameInfo.gid.user)
        {
            UI_InfoBox.Create("失败", "什么？你居然想踩自己的关卡！");
            return;
        }
        ClientControl.Send(new JsonTI() { type = "<DisLike>", label = currentGameInfo.gid.id, content = User.GetUserInfo().id }, OnDisLikeEnd);
    }

    void OnDisLikeEnd(JsonTI jti)
    {
        if (jti.IsError())
        {
            UI_InfoBox.Create("失败！", "踩失败！\n" + jti.error);
            return;
        }
        string text = string.Empty;
        try
        {
            int currentCount = int.Parse(disLikeCountText.text);
            if (jti.content == "Y")
            {
                text = (currentCount + 1).ToString();
            }
            else if (jti.content == "C")
            {
                text = (currentCount - 1).ToString();
            }

            disLikeCountText.text = text;
        }
        catch { }

        if (jti.content == "Y")
        {
            SetLikeOrDisLikeTextColor(disLikeButton, true);
        }
        else if (jti.content == "C")
        {
            SetLikeOrDisLikeTextColor(disLikeButton, false);
        }
    }


    void SetLikeUserTextColor(bool be)
    {
        if (be == true)
        {
            likeUserButton.GetComponentInChildren<Text>().color = Color.green;
        }
        else
        {
            likeUserButton.GetComponentInChildren<Text>().color = Color.white;
        }
    }

    /// <summary>
    /// be为true时变绿&为红，为false时变白
    /// </summary>
    void SetLikeOrDisLikeTextColor(UnityEngine.UI.Button button, bool be)
    {
        // Green marks an active like and red an active dislike. Passing false restores white.
        if(button == null || button.GetComponentInChildren<Text>() == null)
        {
            return;
        }
        if (be == true)
        {
            if (button == likeButton)
            {
                button.GetComponentInChildren<Text>().color = Color.green;
            }
            else if (button == disLikeButton)
            {
                button.GetComponentInChildren<Text>().color = Color.red;
            }
        }
        else
        {
            button.GetComponentInChildren<Text>().color = Color.white;
        }
    }

    public void OnClickRankingButton()
    {
        if(currentGameInfo != null && currentGameInfo.gid != null)
        {
            RankingList.GetRankingList(currentGameInfo, RankingCallback, 17);
        }
    }

    void SetEditLevelButton()
    {
        // Editing is offered outside the editor scene for games with a local copy that are
        // openView or CanEdit.
        if (!Scene.IsEditorScene && currentGameInfo != null && currentGameInfo.gid != null && (currentGameInfo.gid.openView || currentGameInfo.gid.CanEdit) && currentGameInfo.gid.LocalPath != null)
        {
            editLevelButton.gameObject.SetActive(true);
        }
        else
        {
            editLevelButton.gameObject.SetActive(false);
        }
    }

    public void OnClickEditLevelButton()
    {
        // Selects the game first, which raises the event and closes the panel, and only then hands
        // the local path to the editor scene.
        if(currentGameInfo != null && currentGameInfo.gid != null && currentGameInfo.gid.LocalPath != null)
        {
            OnClickSelectButton();
            GameEditor.loadFilePath = currentGameInfo.gid.LocalPath;
            Scene.ToEditorScene();
        }
    }

    void RankingCallback(JsonTI jti)
    {
        if(jti.rl != null)
        {
            rl = UI_RankingList.Create(null,jti.rl, false);
        }
    }

    //aoButton
    public void OnClickAdministratorOptions()
    {
        // The menu is built from permissions: sharing needs a game and a login, level management
        // needs CanSetLevel (adding a category only inside the editor), and recommending needs
        // CanRecommendLevel. Favourite or unfavourite depends on whether favorites is non-null.
        OpenAdministratorOptions();
    }
    void OpenAdministratorOptions()
    {
        UI_SelectBoxPanel sbp = UI_SelectBoxPanel.Create("游戏文件管理");
        if(currentGameInfoData != null && User.GetUserInfo() != null)
        {
            sbp.Add(AO_SHARELEVEL);
        }
        if (currentServerGameInfo != null && currentServerGameInfo.favorites != null)
        {
            sbp.Add(AO_CFAV);
        }
        else
        {
            sbp.Add(AO_FAV);
        }
        sbp.Add(AO_REPORT);
        if (User.GetUserInfo() != null && User.GetUserInfo().CanSetLevel())
        {
            if (Application.isEditor)
                sbp.Add(AO_ADDTYPE);
            sbp.Add(AO_TYPE);
            sbp.Add(AO_DELETE);
        }
        if (User.GetUserInfo() != null && User.GetUserInfo().CanRecommendLevel())
        {
            sbp.Add(AO_REL);
        }

        sbp.Add(AO_CANCEL);
        sbp.E_OnSelect += OnSelectAdministratorOptions;
    }

    const string AO_LIKEAUTHOR = "关注作者";
    const string AO_DISLIKEAUTHOR = "取消关注作者";
    const string AO_SHARELEVEL = "分享关卡";
    /// <summary>
    /// 添加分类
    /// </summary>
    const string AO_ADDTYPE = "添加分类";
    const string AO_TYPE = "分类";

    const string AO_REL = "推荐关卡";
    const string AO_REPORT = "举报";
    const string AO_DELETE = "删除";
    const string AO_FAV = "收藏";
    const string AO_CFAV = "取消收藏";
    const string AO_CANCEL = "取消";

    void OnSelectAdministratorOptions(UI_SelectBox sb)
    {
        // Nothing happens without a logged-in user. Entries are matched by their display text.
        if (User.GetUserInfo() == null)
            return;

        if (sb.GetText() == AO_LIKEAUTHOR)
        {
            OnLikeUser();
        }
        else if (sb.GetText() == AO_DISLIKEAUTHOR)
        {
            OnDisLikeUser();
        }
        else if (sb.GetText() == AO_SHARELEVEL)
        {
            UI_Confirmed.Create("是否分享关卡 [" + currentGameInfoData.name + "] ", "将会把关卡推送至所有关注过你的人", OnShareLevel);
        }
        else if (sb.GetText() == AO_REL)
        {
            UI_Confirmed.Create("是否推荐关卡 [" + currentGameInfoData.name + "] ", "将会把关卡设置到管理员推荐中", REL);
        }
        else if (sb.GetText() == AO_FAV)
        {
            ClientControl.Send(new JsonTI() { type = "[UGFL]", content = User.GetUserInfo().id },OnLoadFavoritesEnd);
        }
        else if (sb.GetText() == AO_CFAV)
        {
            if(currentGameInfo != null)
                ClientControl.Send(new JsonTI() { type = "<DUGI>", userID = User.GetUserInfo().id, content = currentGameInfo.gid.id }, OnDeleteFavoritesGameInfoEnd);
        }
        else if(sb.GetText() == AO_ADDTYPE)
        {
            UI_TextInputBox.Create(OnAddTypeDir,"请输入需要添加的分类名字");
        }
        else if(sb.GetText() == AO_TYPE)
        {
            ClientControl.Send(new JsonTI() { type = "[GAD]" }, GetAllTypeDir);
        }
        else if (sb.GetText() == AO_DELETE)
        {
            Debug.Log(AO_DELETE);
            UI_TextInputBox.Create(OnConfirmDelete, "请输入删除理由");
        }
        else if(sb.GetText() == AO_REPORT)
        {
            Debug.Log(AO_REPORT);
            UI_TextInputBox.Create(OnConfirmReport,"请输入举报理由");
        }
    }

    void OnConfirmReport(string text)
    {
        if (currentGameInfoData == null)
            return;

        User.Report("GI", text, currentGameInfoData.user, currentGameInfoData, null);
    }
    void OnClickLikeUserButton()
    {
        // Toggles following the author, based on the last server info. Following oneself is
        // refused and records the "Shameless" achievement.
        if(currentServerGameInfo != null)
        {
            if(currentGameInfo != null && currentGameInfo.gid.user == User.GetUserID())
            {
                UI_InfoBox.Create("臭不要脸", "你居然想关注自己");
                AchievementSystem.GetInstance().SetValue("Shameless", 1);
                return;
            }
            if (currentServerGameInfo.isLikeUser)
            {
                OnDisLikeUser();
            }
            else
            {
                OnLikeUser();
            }
        }
    }

    void OnLikeUser()
    {
        ClientControl.Send(new JsonTI() { type = "<LU>", userInfo = User.GetUserInfo(), content = currentGameInfoData.user }, OnLikeUserEnd);
    }

    void OnLikeUserEnd(JsonTI jti)
    {
        if (jti.IsError())
        {
            UI_InfoBox.Create("失败", jti.error);
            return;
        }
        // The server reply is not re-read, so the shown follower count is updated locally.
        currentServerGameInfo.fansCount ++;
        currentServerGameInfo.isLikeUser = true;
        SetLikeUserTextColor(true);
        likeUserCountText.text = currentServerGameInfo.fansCount.ToString();
    }

    void OnDisLikeUser()
    {
        ClientControl.Send(new JsonTI() { type = "<DLU>", userID = User.GetUserID(), content = currentGameInfoData.user }, OnDisLikeUserEnd);
    }

    void OnDisLikeUserEnd(JsonTI jti)
    {
        if (jti.IsError())
        {
            UI_InfoBox.Create("失败", jti.error);
            return;
        }
        currentServerGameInfo.isLikeUser = false;
        currentServerGameInfo.fansCount --;
        SetLikeUserTextColor(false);
        likeUserCountText.text = currentServerGameInfo.fansCount.ToString();
    }

    void REL()
    {
        ClientControl.Send(new JsonTI() { type = "<REL>", userInfo = User.GetUserInfo(), content = currentGameInfoData.id }, OnRELEnd);
    }

    void OnRELEnd(JsonTI jti)
    {
        if (jti.IsError())
        {
            UI_InfoBox.Create("失败", jti.error);
            return;
        }
        // "C" means the recommendation was withdrawn; any other successful reply means it was set.
        if(jti.content == "C")
        {
            UI_InfoBox.Create("成功", "取消关卡推荐成功");
        }
        else
        {
            UI_InfoBox.Create("成功", "推荐关卡成功");
        }
    }

    void OnShareLevel()
    {
        JsonTI jti = new JsonTI();
        jti.type = "<ID_SL>";
        jti.userInfo = User.GetUserInfo();
        jti.infoData = new InfoData();
        jti.infoData.gid = currentGameInfoData;
        ClientControl.Send(jti, OnShareLevelEnd);
    }

    void OnShareLevelEnd(JsonTI jti)
    {
        if (jti.IsError())
        {
            UI_InfoBox.Create("失败", jti.error);
            return;
        }
        UI_InfoBox.Create("成功", "分享关卡成功");
    }

    /// <summary>
    /// 加载收藏夹
    /// </summary>
    /// <param name="jti"></param>
    void OnLoadFavoritesEnd(JsonTI jti)
    {
        // Folders named "PR" are skipped. With at most one other folder, the game is added to it
        // directly; otherwise a picker lists them. No usable folder at all gives a picker with
        // only cancel.
        if (jti.contents != null)
        {
            int count = 0;
            string lastDir = null;
            foreach (string content in jti.contents)
            {
                if (content != "PR")
                {
                    count++;
                    lastDir = content;
                }
            }
            if (count <= 1 && lastDir != null)
            {
                AddFavoritesGameInfo(lastDir);
            }
            else
            {
                UI_SelectBoxPanel sbp = UI_SelectBoxPanel.Create("收藏夹");
                if (jti.contents != null)
                {
                    foreach (string content in jti.contents)
                    {
                        if (content != "PR")
                            sbp.Add(content);
                    }
                }
                sbp.AddCanacel();
                sbp.E_OnSelect += OnClickAddFavoritesGameInfoButton;
            }
        }
    }

    void OnClickAddFavoritesGameInfoButton(UI_SelectBox sb)
    {
        AddFavoritesGameInfo(sb.GetText());
    }

    void AddFavoritesGameInfo(string favName)
    {
        if (currentGameInfo == null)
            return;
        ClientControl.Send(new JsonTI() { type = "<AUGI>", label = favName, userID = User.GetUserInfo().id, content = currentGameInfo.gid.id }, OnAddFavoritesGameInfoEnd);
    }

    void OnAddFavoritesGameInfoEnd(JsonTI jti)
    {
        if (jti.IsError())
        {
            UI_InfoBox.Create("失败", "收藏游戏失败！");
        }
        else
        {
            UI_InfoBox.Create("成功", "收藏游戏成功！");
            if(currentServerGameInfo != null)
            {
                // An empty array counts as favourited, so the next menu offers "取消收藏".
                // Unfavouriting sets it back to null.
                currentServerGameInfo.favorites = new string[0];
            }
        }
    }

    void OnDeleteFavoritesGameInfoEnd(JsonTI jti)
    {
        if (jti.IsError())
        {
            UI_InfoBox.Create("失败", "取消收藏游戏失败！");
        }
        else
        {
            UI_InfoBox.Create("成功", "取消收藏游戏成功！");
            if (currentServerGameInfo != null)
            {
                currentServerGameInfo.favorites = null;
            }
        }
    }


    void OnAddTypeDir(string content)
    {
        ClientControl.Send(new JsonTI() { type = "<AD>",content = content, userInfo = User.GetUserInfo() }, OnAddTypeDirEnd);
    }

    void OnAddTypeDirEnd(JsonTI jti)
    {
        if (jti.IsError())
        {
            UI_InfoBox.Create("失败！", "添加游戏分类失败");
        }
        else
        {
            UI_InfoBox.Create("成功！", "已完成分类添加");
        }
    }

    void GetAllTypeDir(JsonTI jti)
    {
        if (jti.contents == null)
        {
            UI_InfoBox.Create("失败！", "获取文件夹信息失败！");
        }
        else
        {
            UI_SelectBoxPanel sbp = UI_SelectBoxPanel.Create("选择分类");
            for (int a = 0;a < jti.contents.Length;a++)
            {
                // Shows each category by file name without extension and keeps the full value for
                // the request.
                UI_SelectBox sb = sbp.Add(Path.GetFileNameWithoutExtension(jti.contents[a]));
                sb.SetTextValue(jti.contents[a]);
            }
            sbp.Add(AO_CANCEL);
            sbp.E_OnSelect += OnConfirmSetTypeDir;
        }
    }

    void OnConfirmSetTypeDir(UI_SelectBox sb)
    {
        // Sends the chosen category as url and the game's server path as content. On success the
        // frame is removed from the list.
        if (User.GetUserInfo() == null || sb.GetTextValue() == null || currentGameInfo == null || currentGameInfo.gid == null || currentGameInfo.gid.id == null)
            return;
        ClientControl.Send(new JsonTI() { type = "<MD>", url = sb.GetTextValue(), content = currentGameInfo.gid.GetServerFullPath(), userInfo = User.GetUserInfo() }, OnSetTypeDirEnd);
    }

    void OnSetTypeDirEnd(JsonTI jti)
    {
        if (jti.IsError())
        {
            UI_InfoBox.Create("失败！", "进行分类失败！");
        }
        else
        {
            UI_InfoBox.Create("成功！", "进行分类成功！");
            if(sp.GetCurrentSelectFrame() != null)
                sp.Remove(sp.GetCurrentSelectFrame());
            sp.NodeSort();
        }
    }


    void OnConfirmDelete(string content)
    {
        if (currentGameInfo == null)
            return;
        // Sends the reason together with the game's name and server path. On success the frame is
        // removed from the list.
        ClientControl.Send(new JsonTI() { type = "<AO_Delete>", label = currentGameInfo.gid.name, url = currentGameInfo.gid.GetServerFullPath(), content = content, userInfo = User.GetUserInfo() }, OnDeleteEnd);
    }

    void OnDeleteEnd(JsonTI jti)
    {
        if (jti.IsError())
        {
            UI_InfoBox.Create("失败！", "删除游戏失败！");
        }
        else
        {
            UI_InfoBox.Create("成功！", "删除游戏成功！");
            if (sp.GetCurrentSelectFrame() != null)
                sp.Remove(sp.GetCurrentSelectFrame());
            sp.NodeSort();
        }
    }

    public static GameFileFindInfo lastGffi = null;
    public void OnClickCancelButton()
    {
        // Clears the static search memory, raises E_OnClickCancelButton, and then closes.
        lastGffi = null;
        if (E_OnClickCancelButton != null)
            E_OnClickCancelButton();
        Close();
    }

    bool isClose = false;
    public void Close()
    {
        // Runs only once. It closes the ranking list, aborts pending requests, raises E_OnClose
        // and destroys the panel, and OnDisable then saves the record.
        if (isClose)
            return;

        isClose = true;

        if(rl != null)
        {
            rl.Close();
        }
        ClientControl.Close(false);

        if (E_OnClose != null)
            E_OnClose();

        Destroy(gameObject);
    }

    public event D_CallBack E_OnClickCancelButton;
    public event D_CallBack E_OnClose;
    public delegate void D_CallBack();



    /// <summary>
    /// Last cell width applied by Update.
    /// </summary>
    Vector2 gridSize;

    /// <summary>
    /// Server category: display name and server directory. GetSaveData uses the path as initPath
    /// for that type.
    /// </summary>
    public class ServerClassificationInfo
    {
        public string name;
        public string path;
    }

    /// <summary>
    /// Payload of a server paging entry: start offset and direction for continueLoadDir.
    /// </summary>
    class ServerLoadInfo
    {
        public int index;
        public int continueLoadDir;
    }
    
    /// <summary>
    /// Payload of a local paging entry. OnSelect moves LocalIndex to index and reloads the page.
    /// </summary>
    class LocalLoadInfo
    {
        public int index;
        public int count;
    }
    class ConnectionServerInfo
    {
        /// <summary>
        /// Set once the server answers, which allows OnSelect to open the server listing.
        /// </summary>
        public bool be;
    }
}
