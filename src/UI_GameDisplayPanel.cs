/*
 * Browses game levels either from the server or from a local folder, driving an embedded
 * UI_GameFielSelectPanel (gfsp) that Awake creates and Start lays out inside this panel. Choosing
 * a mode rewires gfsp's delegates. Server mode loads category types once per run into the static
 * gsis, and each type, sort or extra choice builds a GameSearchInfo that goes to gfsp.Load_Find.
 * Local mode loads a saved folder path instead. Choices persist in GameDisplayPanelData, loaded
 * lazily through GDPD and written on close or on a tag change. The last sort key, lastSS, also
 * decides which field each list entry shows as its label.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class UI_GameDisplayPanel : MonoBehaviour
{
    public Button gameSearchButton;
    public RectTransform gameInfoPanel;
    public RectTransform topRt;
    public RectTransform leftRt;
    public RectTransform rightRt;
    public RectTransform centerRt;
    public UI_SelectPanel gameSP;
    public UI_SelectPanel modePanel;
    private const string MODE_LOCAL = "Local";
    private const string MODE_Server = "Server";
    private const string TYPE_DS = "动态";
    private const string TYPE_PR = "游玩\n记录";
    public UI_SelectPanel typeSP;
    public UI_SelectPanel ssSP;
    public UI_SelectPanel extraSP;
    public RectTransform tagRT;
    public UI_SelectPanel srSP;
    public UI_SelectPanel cSP;
    public GridLayoutGroup grid;
    private UI_GameSearchPanel usp;
    /// <summary>
    /// Sort key last chosen in ssSP; Search falls back to it when no key is passed, and the label
    /// refresh methods read it.
    /// </summary>
    private string lastSS;
    private string lastMode;
    private List<SearchRules> srList = new List<SearchRules>();
    /// <summary>
    /// Category last chosen in typeSP; Search copies its rules, type, reverse flag and default sort
    /// key into each new request.
    /// </summary>
    private GameSearchInfo lastGSI;
    private UI_GameInfoBox gib;
    public UI_GameFielSelectPanel gfsp;
    private UI_EditFrame nameEF;
    private UI_EditFrame authorEF;
    private UI_EditFrame scEF;
    public Image updateHelpImage;
    private Text updateHelpText;
    private bool showUpdateHelp;
    private float updateHelpShowTime_;
    private float updateHelpChangeTime_;
    /// <summary>
    /// Seconds the update hint stays fully shown before it starts fading out.
    /// </summary>
    private float updateHelpShowTime = 3;
    /// <summary>
    /// Length in seconds of a fade in or out; Update divides deltaTime by it so the fade progress
    /// runs from 1 to 0 over this time.
    /// </summary>
    private float updateHelpChangeTime = 0.5f;
    /// <summary>
    /// Categories cached across panel instances, so LoadType asks the server only until one
    /// non-null answer has been stored here.
    /// </summary>
    public static GameSearchInfo[] gsis;
    private UI_InfoBox ib;
    /// <summary>
    /// When non-empty, Start forces server mode and SetGSIS selects this category instead of the
    /// saved one.
    /// </summary>
    public string defType;
    /// <summary>
    /// Set by SetCallback; when true, choosing a level only records it and leaves opening it to the
    /// callback.
    /// </summary>
    public bool useSelectCallback;
    /// <summary>
    /// True only while SetGSIS restores the saved type, so OnSelectType records it without starting
    /// a new search and the replayed cached results stay.
    /// </summary>
    private bool closeSearch;
    /// <summary>
    /// Gate read by OnSelectSS; OnSelectType clears it while it selects a sort key itself, so only
    /// the user's own sort choices show the update hint.
    /// </summary>
    private bool openUpdateHelp;
    /// <summary>
    /// Value of the server "default" sort frame; Search swaps it for the category's own key, the
    /// find button uses "ct", and label refresh treats it as no key.
    /// </summary>
    private string SS_DEF = "def";
    /// <summary>
    /// Panel state persisted through InternalData under gdpd_file, so reopening the panel restores
    /// mode, folder, type, sort, query and the last server result.
    /// </summary>
    private class GameDisplayPanelData
    {
        public string findName;
        public string findAuthor;
        public string mode;
        public string localPath;
        public int localIndex;
        public string type;
        public string ss;
        /// <summary>
        /// Last server find request and its response; OnSelectMode hands both back to gfsp when
        /// server mode is entered again, without a new request.
        /// </summary>
        public GameFileFindInfo gffi;
        public JsonTI jti;
        public string gotoGameFileName;
        /// <summary>
        /// Chosen tag, or null for none; Search adds it as a "tag" rule to every request outside
        /// single search.
        /// </summary>
        public string gsc;
    }
    private GameDisplayPanelData gdpd;
    /// <summary>
    /// Set by SingleSearch; mode changes are then ignored and no tag rule is added.
    /// </summary>
    private bool isSingleSearch;
    private Color defServerGameNameColor = Color.white;
    /// <summary>
    /// Restarts the show timer at its full length; a fade-in only starts when the text is not
    /// already fully opaque, so calls made while the hint is showing just extend it.
    /// </summary>
    void ShowUpdateHelp()
    {
        this.showUpdateHelp = true;
        this.updateHelpShowTime_ = this.updateHelpShowTime;
        if (this.updateHelpText.color.a < 1)
        {
            this.updateHelpChangeTime_ = 1;
        }
    }
    /// <summary>
    /// Runs two timers. When the show timer ends, the hint is marked hidden and a fade starts. The
    /// fade value counts from 1 down to 0 over updateHelpChangeTime, and alpha is that value when
    /// hiding or 1 minus it when showing. With 0.5 s, 0.25 s into a fade-in the value is 0.5, so
    /// the text alpha is 0.5 and the image alpha is 0.25.
    /// </summary>
    void Update()
    {
        if (this.updateHelpShowTime_ > 0)
        {
            this.updateHelpShowTime_ -= Time.deltaTime;
            if (this.updateHelpShowTime_ <= 0)
            {
                this.showUpdateHelp = false;
                this.updateHelpChangeTime_ = 1;
            }
        }
        if (this.updateHelpChangeTime_ > 0)
        {
            this.updateHelpChangeTime_ -= Time.deltaTime / this.updateHelpChangeTime;
            float a = this.updateHelpChangeTime_;
            if (showUpdateHelp)
            {
                a = 1 - a;
            }
            // The backing image always sits at half the text's alpha.
            this.updateHelpImage.color = new Color(0, 0, 0, a * 0.5f);
            this.updateHelpText.color = new Color(1, 1, 1, a);
        }
    }

    private Scrollbar vsb;
    const string TAGLABEL = "指定标签";
    const string CANCELTAGLABEL = "取消";
    /// <summary>
    /// Builds gfsp and moves the help image and the rightRt panel into it; Start and every mode
    /// change expect gfsp to exist. ssSP.autoSelect is turned off so that AutoSetSS alone decides
    /// the initial sort.
    /// </summary>
    void Awake()
    {
        ssSP.autoSelect = false;
        
        ssSP.GetComponentInChildren<GridLayoutGroup>().spacing = new Vector2(5, 0);
        this.gfsp = UI_GameFielSelectPanel.CreateSearch(OnSelectGameFile);
        // Closing the embedded panel closes this one too, which saves state first.
        gfsp.E_OnClose += OnClose;
        gfsp.rlaColor = Color.white;
        this.updateHelpImage.transform.SetParent(this.gfsp.grid.transform.parent, false);
        updateHelpText = this.updateHelpImage.GetComponentInChildren<Text>();
        rightRt.SetParent(this.gfsp.transform.Find("GameInfo"), false);
    }
    /// <summary>
    /// Saves before destroying, because SaveGDPD reads the input fields and gfsp, which go away
    /// with this object.
    /// </summary>
    void Close()
    {
        SaveGDPD();
        Destroy(gameObject);
    }
    void OnClose()
    {
        Close();
    }
    /// <summary>
    /// modePanel holds one toggle frame whose value is the mode it switches to. The frame's mode is
    /// applied, its selection is cancelled (cancelling is allowed only for that moment) so it can
    /// be clicked again, and it is then flipped to offer the other mode.
    /// </summary>
    void OnSelectMode(UI_SelectFrame sf)
    {
        if (sf == null || sf.value == null)
        {
            return;
        }
        OnSelectMode((string)sf.value);
        modePanel.canCancel = true;
        modePanel.CancelSelect();
        modePanel.canCancel = false;
        
        SetModeSelectFrame(sf);
    }
    /// <summary>
    /// An optional mode overwrites the frame's value first; then the frame is flipped. Server
    /// becomes the local-mode label with value Local, and anything else, null included, becomes the
    /// server label with value Server. So the frame always offers the opposite of the mode that is
    /// active.
    /// </summary>
    void SetModeSelectFrame(UI_SelectFrame sf, string mode = null)
    {
        if (mode != null)
        {
            sf.value = mode;
        }
        if (sf.value != null && sf.value.Equals(MODE_Server))
        {
            sf.SetText("本地");
            sf.value = MODE_LOCAL;
        }
        else
        {
            sf.SetText("服务器");
            sf.value = MODE_Server;
        }
    }
    /// <summary>
    /// Requires Start_ to have run, since nameEF is used here. Server mode clears the list, replays
    /// any cached response, shows categories and the name field, and hooks list updates and find
    /// ends before loading types. Local mode hides categories and loads the saved folder with a
    /// load-end hook. Both then rebuild the sort options for GDPD.mode and restore the saved sort.
    /// </summary>
    void OnSelectMode(string mode)
    {
        if (isSingleSearch)
        {
            return;
        }
        GDPD.mode = mode;
        gfsp.LocalIndex = GDPD.localIndex;
        gfsp.CurrentSelectGameFileName = GDPD.gotoGameFileName;
        if (mode != null && mode.Equals(MODE_Server))
        {
            gfsp.sp.Clear();
            if (GDPD.jti != null)
            {
                gfsp.Gffi = GDPD.gffi;
                gfsp.Load_Server_Callback(GDPD.jti);
            }
            gfsp.isFixedLookup = true;
            typeSP.gameObject.SetActive(true);
            nameEF.gameObject.SetActive(true);
            gfsp.De_OnUpdateGameList = OnUpdateGameList;
            gfsp.De_OnFindEnd = OnSearchEnd;
            gfsp.De_LoadGameFileEnd = null;
            LoadType();
        }
        else
        {
            typeSP.gameObject.SetActive(false);
            gfsp.isFixedLookup = false;
            gfsp.LoadLocal(GDPD.localPath);
            gfsp.De_OnUpdateGameList = null;
            gfsp.De_OnFindEnd = null;
            gfsp.De_LoadGameFileEnd = OnLoadGameFileEnd;
        }
        SetSS();
        openUpdateHelp = false;
        openUpdateHelp = true;
        lastMode = mode;
        AutoSetSS();
    }
    /// <summary>
    /// The saved sort key may match no frame in the current mode's list, or be null; in that case
    /// the panel's automatic choice is used.
    /// </summary>
    void AutoSetSS()
    {
        ssSP.Select(GDPD.ss);
        if (ssSP.GetCurrentSelectFrame() == null)
        {
            ssSP.AutoSelect();
        }
    }
    /// <summary>
    /// Embeds gfsp in centerRt and insets its content by 100 on the left and 60 at top and bottom.
    /// It also hides gfsp's own background and its game-name and author header images.
    /// </summary>
    void SetGameFileSelectPanel(UI_GameFielSelectPanel gfsp)
    {
        gfsp.transform.SetParent(centerRt);
        RectTransform rt = gfsp.leftRt.parent as RectTransform;
        rt.offsetMax = new Vector2(rt.offsetMax.x, -60);
        rt.offsetMin = new Vector2(100, 60);
        gfsp.transform.Find("BG").gameObject.SetActive(false);
        rt.transform.Find("GameNameImage").gameObject.SetActive(false);
        rt.transform.Find("AuthorNameImage").gameObject.SetActive(false);
        gfsp.leftRt.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
    }
    /// <summary>
    /// Start_ runs first because the mode logic needs nameEF and the sort and extra handlers. After
    /// one frame the layouts are sized and the mode is chosen: defType forces server, no saved mode
    /// also means server, and otherwise the saved mode is used. The toggle frame is added last and
    /// flipped to offer the other mode.
    /// </summary>
    IEnumerator Start()
    {
        SetGameFileSelectPanel(gfsp);
        
        typeSP.E_OnSelect += OnSelectType;
        Start_();
        yield return null;
        modePanel.GetComponent<GridLayoutGroup>().cellSize = new Vector2(60, 30);
        typeSP.GetComponent<GridLayoutGroup>().spacing = new Vector2(5, 7);
        modePanel.E_OnSelect += OnSelectMode;
        if (defType!=null&&defType.Length>0)
        {
            OnSelectMode(MODE_Server);
        }
        else if (GDPD.mode == null)
        {
            OnSelectMode(MODE_Server);
        }
        else
        {
            OnSelectMode(GDPD.mode);
        }
        UI_SelectFrame sf = modePanel.Add("服务器");
        sf.value = MODE_Server;
        SetModeSelectFrame(sf,GDPD.mode);
    }
    /// <summary>
    /// Uses the cached categories when present. Otherwise a logged-in user is required, and the
    /// JT.GDPLT request is sent with an info box shown until OnLoadTypeEnd answers.
    /// </summary>
    void LoadType()
    {
        if (gsis != null)
        {
            SetGSIS(gsis);
            return;
        }
        
        if (User.GetUserInfo() == null)
        {
            SetInfoBox("账号未登录", "账号未登录，无法从服务器上获取分类信息");
            return;
        }
        JsonTI jti = new JsonTI();
        jti.type = JT.GDPLT;
        SetInfoBox("获取信息中", "正在从服务器上获取分类信息...");
        ClientControl.Send(jti, OnLoadTypeEnd);
    }
    void OnLoadTypeEnd(JsonTI jti)
    {
        GameSearchInfo[] gsis = jti.GetData<GameSearchInfo[]>();
        SetGSIS(gsis);
    }
    /// <summary>
    /// Rebuilds the category list: the DS entry comes first when the user likes anyone, then the
    /// server's categories, then PR when logged in. Selection order is defType, then the saved
    /// type, then automatic. A null answer only clears the list, leaves the info box open and
    /// caches nothing.
    /// </summary>
    void SetGSIS(GameSearchInfo[] gsis)
    {
        typeSP.Clear();
        if (gsis != null)
        {
            if (User.GetLikeUserCount() > 0)
            {
                GameSearchInfo gsi = new GameSearchInfo();
                gsi.label = TYPE_DS;
                gsi.userID = User.GetUserID();
                gsi.type = "DS";
                gsi.useReverse = false;
                AddType(gsi);
            }
            for (int i=0; i<gsis.Length; i++)
            {
                AddType(gsis[i]);
            }
            if (User.GetUserInfo()!=null)
            {
                GameSearchInfo gsi = new GameSearchInfo();
                gsi.label = TYPE_PR;
                gsi.userID = User.GetUserID();
                gsi.type = "PR";
                gsi.useReverse = false;
                AddType(gsi);
            }
            if (defType != null&&defType.Length>0)
            {
                typeSP.Select(defType);
            }
            else if (GDPD.type != null)
            {
                closeSearch = true;
                typeSP.Select(GDPD.type);
                closeSearch = false;
            }
            else
            {
                typeSP.AutoSelect();
            }
            // Only a non-null answer is cached, so a failed load is retried the next time server
            // types are needed.
            UI_GameDisplayPanel.gsis = gsis;
            if (ib != null)
            {
                ib.Close();
            }
        }
    }
    /// <summary>
    /// The frame carries the GameSearchInfo as its obj, which OnSelectType reads back.
    /// </summary>
    void AddType(GameSearchInfo gsi)
    {
        typeSP.Add(gsi.label).obj = gsi;
    }
    /// <summary>
    /// Keeps a single info box, reused for later messages until SetGSIS closes it.
    /// </summary>
    void SetInfoBox(string label, string content)
    {
        if (ib == null)
        {
            ib = UI_InfoBox.Create(label, content);
        }
        else
        {
            ib.SetLabel(label);
            ib.SetContent(content);
        }
    }
    /// <summary>
    /// Instantiates the prefab and attaches the optional select-button callback.
    /// </summary>
    public static UI_GameDisplayPanel Create(UI_GameFielSelectPanel.D_OnClickSelectButton callback = null)
    {
        GameObject go = OBJ.CreateUI("UI/UI_GameDisplayPanel");
        UI_GameDisplayPanel gdp = go.GetComponent<UI_GameDisplayPanel>();
        gdp.SetCallback(callback);
        return gdp;
    }
    /// <summary>
    /// A null callback changes nothing. Otherwise selection is switched to record-only, and the
    /// callback is added to gfsp's select button event, but only if gfsp already exists at this
    /// point.
    /// </summary>
    public void SetCallback(UI_GameFielSelectPanel.D_OnClickSelectButton callback)
    {
        if (callback == null)
        {
            return;
        }
        useSelectCallback = true;
        if (gfsp != null)
        {
            gfsp.E_OnClickSelectButton += callback;
        }
    }
    /// <summary>
    /// Builds the top bar: the author field is chained to the right of the name field, and the find
    /// button to the right of the author field. The saved query is restored.
    /// </summary>
    void Start_()
    {
        ssSP.E_OnSelect += this.OnSelectSS;
        extraSP.E_OnSelect_C += this.OnSelectExtra;
        gameSearchButton.onClick.AddListener(OnClickGameSearchPanelButton);

        gameSP.E_OnSelect += OnSelectGameFile;
        nameEF = UI_EditFrame.CreateInputField(topRt, "关卡名");
        nameEF.GetComponent<RectTransform>().anchoredPosition = new Vector2(150, 0);
        nameEF.text.color = Color.white;
        nameEF.text.rectTransform.anchoredPosition = new Vector2(-10, 0);
        authorEF = UI_EditFrame.CreateInputField(nameEF.transform, "作者名");
        authorEF.SetOffset(new Vector2(10, 0));
        authorEF.text.color = Color.white;
        authorEF.text.rectTransform.anchoredPosition = new Vector2(-10, 0);
        UI_EditFrame ef = UI_EditFrame.CreateButton(authorEF.transform, "查找", OnClickGameSearchButton);
        ef.SetOffset(new Vector2(10, 0));
        scEF = UI_EditFrame.CreateButton(topRt, TAGLABEL, OnClickGameSearchConditionButton);
        if (GDPD.findName != null)
        {
            nameEF.inputField.text = GDPD.findName;
        }
        if (GDPD.findAuthor != null)
        {
            authorEF.inputField.text = GDPD.findAuthor;
        }
        // Applying the cancel label sets GDPD.gsc to null, so each opening starts with no tag
        // filter whatever was saved.
        OnSetGameSearchConditionEnd(CANCELTAGLABEL);
        openUpdateHelp = false;
        openUpdateHelp = true;
    }
    /// <summary>
    /// Records the folder and file to return to next time; when the level has no file name, "AG_"
    /// plus its id is stored instead. Without a select callback, the level is opened through the
    /// main menu and the hall is told to reopen on "gdp".
    /// </summary>
    void OnSelectGameFile(GameInfo gi)
    {
        GDPD.localPath = gfsp.path;
        GDPD.gotoGameFileName = gi.gid.GetFileName();
        if (GDPD.gotoGameFileName == null)
        {
            GDPD.gotoGameFileName = "AG_" + gi.gid.id;
        }
        if (useSelectCallback)
        {
            return;
        }
        UI_MainMenu.OnSelectLevel(gi);
        UI_GameHall.defOpenValue = "gdp";
    }
    /// <summary>
    /// Repeats the search with the last sort key and the category's own direction.
    /// </summary>
    void OnUpdateGameList()
    {
        Search(null, false);
    }
    void OnSelectSearchRules(UI_SelectFrame sf)
    {
        if (sf.obj is SearchRules)
        {
            SearchRules sr = (SearchRules)sf.obj;
            srList.Clear();
            srList.Add(sr);
        }
    }
    /// <summary>
    /// Ignores frames without a GameSearchInfo. Unless a restore is running, the list is cleared
    /// and the category's own sort key is selected. If no frame matches that key, the default frame
    /// is used, with the update hint held back, before the search runs. The frame's value is stored
    /// as the saved type either way.
    /// </summary>
    void OnSelectType(UI_SelectFrame sf)
    {
        if (sf == null)
        {
            return;
        } 
        if (!(sf.obj is GameSearchInfo))
        {
            return;
        }
        GameSearchInfo gsi = (GameSearchInfo)sf.obj;  
        if (gsi == null)
        {
            return;
        }
        lastGSI = gsi;
        if (!closeSearch)
        {
            gameSP.Clear();
            openUpdateHelp = false;
            ssSP.Select(gsi.ss);
            if (ssSP.GetCurrentSelectFrame()==null|| ssSP.GetCurrentSelectFrame().value != gsi.ss)
            {
                ssSP.Select(SS_DEF);
            }    
            openUpdateHelp = true;
            Search(null, false);
        }
        GDPD.type = (string)sf.value;
    }
    /// <summary>
    /// Builds a fresh request from lastGSI. A null ss means lastSS, and SS_DEF means the category's
    /// own key. The reverse flag is flipped relative to the category's flag, not to the last
    /// request. With a category flag of false, pressing reverse gives true, and pressing it again
    /// still gives true. With no category chosen, no rules or type are set.
    /// </summary>
    void Search(string ss = null, bool useReverse = false)
    {
        GameSearchInfo gsi = new GameSearchInfo();
        if (lastGSI != null && lastGSI.srList != null)
        {
            gsi.srList = new List<SearchRules>();
            // Each rule is copied into a new SearchRules, so the request holds its own list rather
            // than lastGSI's.
            for (int i = 0; i < lastGSI.srList.Count; i++)
            {
                SearchRules sr = new SearchRules();
                sr.SetSearchRules(lastGSI.srList[i]);
                gsi.srList.Add(sr);
            }
        }
        if (ss == null)
        {
            gsi.ss = lastSS;
        }
        else
        {
            gsi.ss = ss;
        }
        if (lastGSI != null)
        {
            if (useReverse)
            {
                gsi.useReverse = !lastGSI.useReverse;
            }
            else
            {
                gsi.useReverse = lastGSI.useReverse;
            }
            gsi.type = lastGSI.type;
            if (gsi.ss == SS_DEF)
            {
                gsi.ss = lastGSI.ss;
            }
        }
        Search(gsi);
    }
    /// <summary>
    /// Loads the saved state on first access; a missing or unreadable file yields empty state.
    /// </summary>
    GameDisplayPanelData GDPD
    {
        get
        {
            if (gdpd == null)
            {
                gdpd = InternalData.Load<GameDisplayPanelData>(InternalData.gdpd_file);
                if (gdpd == null)
                {
                    gdpd = new GameDisplayPanelData();
                }
            }
            return gdpd;
        }
    }
    /// <summary>
    /// Only the query text and local index are copied here; the other fields are updated as the
    /// user makes choices. Needs the input fields built by Start_.
    /// </summary>
    void SaveGDPD()
    {
        GDPD.findName = nameEF.inputField.text;
        GDPD.findAuthor = authorEF.inputField.text;
        GDPD.localIndex = gfsp.LocalIndex;
        InternalData.Save(InternalData.gdpd_file, GDPD);
    }
    public void CloseSelect()
    {
        gfsp.confirmButton.interactable = false;
    }
    /// <summary>
    /// Hides mode switching and the top bar and runs the given request once; the isSingleSearch
    /// flag also keeps later mode selections from replacing it.
    /// </summary>
    public void SingleSearch(GameSearchInfo gsi)
    {
        modePanel.gameObject.SetActive(false);
        this.topRt.gameObject.SetActive(false);
        isSingleSearch = true;
        Search(gsi);
    }
    /// <summary>
    /// Stamps the current user ID and appends the tag rule outside single search. The request goes
    /// to gfsp from index 0 with -1 as the third argument, and gffi is kept so server mode can
    /// replay it.
    /// </summary>
    void Search(GameSearchInfo gsi)
    {
        if (gsi != null)
        {
            gsi.userID = User.GetUserID();
        }
        if (!isSingleSearch&& GDPD.gsc != null)
        {
            SearchRules sr = new SearchRules("tag", "c", GDPD.gsc);
            gsi.AddSearchRules(sr);
        }
        GameFileFindInfo gffi = new GameFileFindInfo();
        gffi.gsi = gsi;
        gfsp.Load_Find(gffi, 0, -1);
        GDPD.gffi = gffi;
    }
    /// <summary>
    /// Relabels the new entries for the current sort and stores the response for replay in
    /// OnSelectMode.
    /// </summary>
    void OnSearchEnd(JsonTI jti)
    {
        SetGameFileLabel(lastSS);
        GDPD.jti = jti;
    }
    /// <summary>
    /// The hint is shown only in server mode and only while openUpdateHelp allows it, which leaves
    /// out the panel's own automatic selections.
    /// </summary>
    void OnSelectSS(UI_SelectFrame sf)
    {
        if (sf == null || sf.value == null)
        {
            return;
        }      
        if (openUpdateHelp&&lastMode==MODE_Server)
        {
            ShowUpdateHelp();
        }
        OnSelectSS((string)sf.value);
    }
    /// <summary>
    /// Deselection is ignored. The random option searches with the sort key "rand()", and the
    /// reverse option repeats the search with the flipped direction.
    /// </summary>
    void OnSelectExtra(UI_SelectFrame sf, bool isCancel)
    {
        if (isCancel)
        {
            return;          
        }
        if (sf.value == "随机")
        {
            Search("rand()");
        }
        else if(sf.value=="反向")
        {
            Search(null, true);
        }
    }
    /// <summary>
    /// Rebuilds the sort and extra options for GDPD.mode, so it must run after OnSelectMode has
    /// stored the new mode. The vertical scrollbar is captured once, so that it can be detached and
    /// hidden in server mode and put back in local mode.
    /// </summary>
    void SetSS()
    {
        extraSP.Clear();
        ssSP.Clear();
        if(this.vsb == null)
        {
            vsb = gfsp.sr.verticalScrollbar;
        }
        if (GDPD.mode != null && GDPD.mode.Equals(MODE_Server))
        {
            UI_SelectFrame sf = ssSP.Add("默认");
            sf.value = SS_DEF;
            foreach (var key in SearchRules.sortModeTextDic.Keys)
            {
                sf =ssSP.Add(SearchRules.sortModeTextDic[key]);
                sf.value = key;
            }
            extraSP.Add("随机");
            extraSP.Add("反向");
            gfsp.sr.verticalScrollbar = null;
            vsb.gameObject.SetActive(false);
        }
        else
        {
            foreach (var key in SearchRules.sortModeTextDic_Local.Keys)
            {
                UI_SelectFrame sf = ssSP.Add(SearchRules.sortModeTextDic_Local[key]);
                sf.value = key;
            }
            gfsp.sr.verticalScrollbar = vsb;
            vsb.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Remembers and persists the key and relabels the list. This alone does not start a new
    /// search.
    /// </summary>
    void OnSelectSS(string ss)
    {
        this.lastSS = ss;
        SetGameFileLabel(lastSS);
        GDPD.ss = ss;
    }
    void OnLoadGameFileEnd()
    {       
        SetGameFileLabel(lastSS);
    }
    /// <summary>
    /// Applies to every entry that is a UI_GameFileSelectFrame holding GameInfoData. With the
    /// default sort (SS_DEF becomes null), an entry with a non-empty rla shows that text. Otherwise
    /// its label is computed for the key, with "ct" used when there is none. For example, "dc"
    /// shows the download count.
    /// </summary>
    void SetGameFileLabel(string label)
    {
        if (label == SS_DEF)
        {
            label = null;
        }
        UI_SelectPanel sp = gfsp.sp;
        ServerGameInfo sgi = null;
        GameInfoData gid = null;
        GameFileInfo gfi = null;
        List<UI_SelectFrame> sfl = sp.List;
        for (int i=0; i<sfl.Count; i++)
        {
            if (sfl[i].obj is GameInfoData&&sfl[i] is UI_GameFileSelectFrame)
            {
                gid = (GameInfoData)sfl[i].obj;
                gfi = gid.gfi;
                if (gfi != null)
                {
                    sgi = gfi.sgi;
                }
                UI_GameFileSelectFrame ugfsf = (UI_GameFileSelectFrame)sfl[i];
                if (label == null && ugfsf.rla!=null&&ugfsf.rla.Length>0)
                {
                    ugfsf.SetFileName(ugfsf.rla);
                }
                else
                {
                    SetGameFileLabel(label == null ? "ct" : label, gid, gfi, sgi);
                    ugfsf.SetFileName(gid.GetLabel());
                }
                // Copies the stored file name into the visible text.
                ugfsf.fileNameText .text= ugfsf.GetFileName();
            }
        }
    }
    /// <summary>
    /// Built once and shared: it maps server statistic keys to the case numbers of the switch
    /// below.
    /// </summary>
    static Dictionary<string, int> ej = null;

    /// <summary>
    /// Keys are tried in three groups. "ut" and "ct" use file times from gfi, the keys in ej use
    /// statistics from sgi, and "name", "author" and "id" use fields of gid. An unknown key leaves
    /// the label unchanged, and a null key or gid does nothing.
    /// </summary>
    void SetGameFileLabel(string label, GameInfoData gid, GameFileInfo gfi, ServerGameInfo sgi)
    {
        if (label == null||gid==null)
        {
            return;
        }
        if (gfi !=null)
        {
            switch(label)
            {
                case "ut":
                    gid.SetLabel(gfi.updateTime);
                    break;
                case "ct":
                    gid.SetLabel(gfi.createTime);
                    break;
            }
        }
        if (sgi != null&&label!=null)
        {
            if (ej == null)
            {
                ej = new Dictionary<string, int>(8);
                ej.Add("lc", 0);
                ej.Add("dc", 1);
                ej.Add("cc", 2);
                ej.Add("ccr", 3);
                ej.Add("fans", 4);
                ej.Add("ta", 5);
                ej.Add("da", 6);
                ej.Add("tag", 7);
            }
            int index;
            if(ej.TryGetValue(label,out index))
            {
                switch(index) {
                    case 0:gid.SetLabel(sgi.GetLike().ToString());break;
                    case 1:gid.SetLabel(sgi.downloadTimes.ToString());break;
                    case 2:gid.SetLabel(sgi.clearanceTimes.ToString());break;
                    case 3:gid.SetLabel(sgi.GetCRText().ToString());break;
                    case 4:gid.SetLabel(sgi.fansCount.ToString());break;
                    case 5:gid.SetLabel(sgi.timeAVG.ToString());break;
                    case 6:gid.SetLabel(sgi.deathAVG.ToString()); break;
                    case 7:gid.SetLabel(sgi.tag); break;
                }
            }
        }
        switch(label)
        {
            case "name": gid.SetLabel(gid.name); break;
            case "author": gid.SetLabel(gid.author); break;
            case "id": gid.SetLabel(gid.id); break;
        }

    }
    /// <summary>
    /// The info box is created once under gameInfoPanel and opens levels through
    /// OnSelectGameInfoBox. Server info is cleared first so a previous entry's data does not stay.
    /// With a local copy, its extended data is read and server info is then looked up by id, but
    /// only if that read succeeds. Without one, server info is loaded from the server path.
    /// </summary>
    void OnSelectGameFile(UI_SelectFrame sf)
    {
        if (sf.obj is GameInfoData)
        {
            if (gib == null)
            {
                gib = UI_GameInfoBox.Create(gameInfoPanel);
                gib.autoCreateGameInfo = true;
                gib.E_OnSelect += OnSelectGameInfoBox;
            }
            GameInfoData gid = (GameInfoData)sf.obj;
            gib.Set(gid);
            gib.Set((ServerGameInfo)null);
            if (gid.LocalPath != null)
            {

                ExtendedGameInfoData egi = GameEditor.GameFileToData<ExtendedGameInfoData>(gid.LocalPath);
                
                if (egi!=null)
                {
                    gib.Set(egi);
                    gib.LoadServerInfo(gid.id);
                }
            }
            else
            {
                gib.LoadServerGameFileInfo(gid.GetServerFullPath());
            }
        }
    }
    void OnSelectGameInfoBox(UI_GameInfoBox gib)
    {       
        UI_MainMenu.OnSelectLevel(gib.gi);
    }
    /// <summary>
    /// Users who are not logged in or cannot edit levels see entries that belong to another user
    /// and are not openView as disabled, faded to 0.25 alpha. A cleared level gets a star before
    /// its name. SetServerGSF then checks for a local copy.
    /// </summary>
    UI_GameFileSelectFrame AddGameFileSF(GameInfoData gid)
    {
        UI_GameFileSelectFrame ugfsf = UI_GameFileSelectFrame.Create(gid.GetFileName(),this.grid.transform);
        if (User.GetUserInfo()==null||!User.GetUserInfo().CanEditLevel())
        {
            if (gid.user != null && gid.user != User.GetUserID()&&!gid.openView)
            {
                ugfsf.SetInteractable(false);
                Color co = ugfsf.gameNameText.color;
                co.a = 0.25f;
                ugfsf.gameNameText.color = co;
                co = ugfsf.fileNameText.color;
                co.a = 0.25f;
                ugfsf.fileNameText.color = co;
                co = ugfsf.authorNameText.color;
                co.a = 0.25f;
                ugfsf.authorNameText.color = co;
                ugfsf.SetColor(new Color(0.5f, 0.5f, 0.5f, 0.25f));
            }  
        }
        ugfsf.gameNameText.horizontalOverflow = HorizontalWrapMode.Overflow;
        ugfsf.SetFileName(gid.GetLabel());
        ugfsf.fileNameText.text = gid.GetLabel();
        if(gid.gfi != null && gid.gfi.sgi != null && gid.gfi.sgi.isClearance)
        {
            ugfsf.gameNameText.text = "★" + gid.name;
        }
        else
        {
            ugfsf.gameNameText.text = gid.name;
        }
        ugfsf.authorNameText.text = gid.author;
        SetServerGSF(ugfsf, gid);
        gameSP.Add(ugfsf);
        ugfsf.obj = gid;
        return ugfsf;
    }
    /// <summary>
    /// A plain list frame with white text, no node scaling and a half-transparent white highlight;
    /// obj holds whatever the caller attaches.
    /// </summary>
    UI_SelectFrame AddDirectorySF(string name, object obj)
    {
        UI_SelectFrame sf = gameSP.Add(name);
        UI_Node node =sf.GetComponent<UI_Node>();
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
    /// <summary>
    /// A frame whose obj is a ServerLoadInfo holding the index and direction to continue loading
    /// from, drawn with dark text.
    /// </summary>
    UI_SelectFrame AddContinueLoadSF(string content, int index, int dir)
    {
        ServerLoadInfo sli = new ServerLoadInfo();
        sli.index = index;
        sli.continueLoadDir = dir;
        UI_SelectFrame sf = AddDirectorySF(content, sli);
        sf.SetTextColor(new Color(0.1f,0.1f,0.1f));
        return sf;
    }
    class ServerLoadInfo
    {
        public int index;
        public int continueLoadDir;
    }
    /// <summary>
    /// Marks the entry as a server level; without an id nothing else happens. A copy is looked for
    /// in the download folder AG_&lt;id&gt;, and otherwise in the single cache folder, which counts
    /// only if its id matches. A found copy sets LocalPath and a green name, with "[New]" when its
    /// ver is lower, for example local 3 and server 4. Otherwise LocalPath is cleared.
    /// </summary>
    void SetServerGSF(UI_GameFileSelectFrame gsf, GameInfoData gid)
    {
        gid.IsLocatedOnTheServer = true;
        if(gid.id == null)
        {
            return;
        }
        string path = Data.ServerDownloadPath + "/AG_" + gid.id;
        string downloadCachePath = Data.ServerDownloadPath + "/缓存游戏/AG_缓存游戏";
        bool apd = IO.DirectoryExists(path);
        GameInfoData localgid = null;
        if (!apd)
        {
            if(IO.DirectoryExists(downloadCachePath))
            {
                localgid = GameEditor.GameFileToData<GameInfoData>(downloadCachePath);
                if(localgid == null || localgid.id != gid.id)
                {
                    localgid = null;
                }
            }
        }
        if(apd || localgid != null)
        {
            GameInfoData lgid = null;
            if (apd)
            {
               lgid = GameEditor.GameFileToData<GameInfoData>(path);
                gid.LocalPath = path;
            }
            else
            {
                lgid = localgid;
                gid.LocalPath = downloadCachePath;
            }
            if (lgid != null && lgid.ver < gid.ver)
            {
                gsf.gameNameText.text = "[New]" + gid.name;
            }
            else
            {
                gsf.gameNameText.text = gid.name;
            }
            gsf.gameNameText.color = Color.green;
        }
        else
        {
            gsf.gameNameText.color = this.defServerGameNameColor;
            gid.LocalPath = null;
        }
        
    }
    /// <summary>
    /// Opens the rule search (UI_GameSearchPanel); its results show in this panel's list.
    /// </summary>
    void OnClickGameSearchPanelButton()
    {
        // The search panel is created once and only reopened after that.
        if (usp == null)
            usp = UI_GameSearchPanel.Create(transform, gfsp);
        else usp.Open();
    }
    /// <summary>
    /// Offers a fixed list of tags, with the cancel label first to clear the filter; the choice
    /// comes back through the UI_SelectBox overload.
    /// </summary>
    void OnClickGameSearchConditionButton()
    {
        UI_SelectBoxPanel sbp = UI_SelectBoxPanel.Create("设置标签");
        sbp.Add(CANCELTAGLABEL);
        sbp.Add("跳刺");
        sbp.Add("坑向");
        sbp.Add("复刻");
        sbp.Add("BOSS");
        sbp.Add("耐久");               
        sbp.Add("追逐战");
        sbp.Add("长流程");
        sbp.Add("特殊玩法");
        sbp.E_OnSelect = OnSetGameSearchConditionEnd;
    }
    /// <summary>
    /// The cancel label is stored as null and the button goes back to its default caption; any
    /// other text becomes both the tag and the caption.
    /// </summary>
    void OnSetGameSearchConditionEnd(string c)
    {
        GDPD.gsc = c;
        if (GDPD.gsc == CANCELTAGLABEL)
        {
            GDPD.gsc = null;
            scEF.SetTextContent(TAGLABEL);
        }
        else
        {
            scEF.SetTextContent(c);
        }
    }
    /// <summary>
    /// Saves at once but does not search again; the tag applies from the next search.
    /// </summary>
    void OnSetGameSearchConditionEnd(UI_SelectBox sb)
    {
        OnSetGameSearchConditionEnd(sb.GetText());
        SaveGDPD();
    }
    /// <summary>
    /// An empty field means no filter on that field. Server mode is recognised by De_OnFindEnd
    /// being set, which happens only in OnSelectMode's server branch. Server mode sends a new
    /// request with name and author rules but no category rules, sorted by lastSS, with "ct" in
    /// place of the default key. Local mode scrolls to the first entry whose name and author
    /// contain both strings, matched case-sensitively.
    /// </summary>
    void OnClickGameSearchButton()
    {
        GameSearchInfo gsi = new GameSearchInfo();
        string name = null;
        string author = null;
        if (nameEF.inputField.text.Length > 0)
        {
            name = nameEF.inputField.text;
        }
        if (authorEF.inputField.text.Length > 0)
        {
            author = authorEF.inputField.text;
        }
        if (gfsp.De_OnFindEnd != null)
        {
            if (name != null)
            {
                gsi.AddSearchRules(new SearchRules("name", null, name));
            }
            if (author != null)
            {
                gsi.AddSearchRules(new SearchRules("author", null, author));
            }
            gsi.ss = lastSS;
            if (gsi.ss == this.SS_DEF)
            {
                gsi.ss = "ct";
            }
            Search(gsi);
        }
        else
        {
            List<UI_SelectFrame> sfl = gfsp.sp.List;
            for (int i = 0; i < sfl.Count; i++)
            {
                if (sfl[i].obj is GameInfoData)
                {
                    GameInfoData gid = (GameInfoData)sfl[i].obj;
                    if (name == null || gid.name.Contains(name))
                    {
                        if (author == null || gid.author.Contains(author))
                        {
                            Debug.Log(sfl[i]);
                            this.gfsp.GoTo(sfl[i]);
                            break;
                        }
                    }
                }
            }
        }
    }
}
