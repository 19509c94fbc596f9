using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 编辑器界面: the root of the level editor's UI (its object carries the tag "UI_GameEditor", under
/// which OBJ.CreateUI puts the windows it opens in the editor). Its statics carry a test run back
/// into the editor: where the player stood and the archive of the run ("continue test"), and
/// whether the run is the clear run before an upload.
///
/// It edits the current game (GameData's instance), read from GameEditor.loadFilePath when that is
/// set; with no game at all the player chooses one of theirs first. The level opened is the one a test
/// run came back from (GameEditor.useLevelId), else the initial level; its placed units are shown
/// (PlaceUnitManager). A click on the grid places the unit chosen in the place panel (every cell of the
/// dragged rectangle in 矩形 mode, one unit scaled over it in 拉升 and 平铺) or, with none chosen,
/// chooses the placed unit there; Alt+click points the chosen placed unit at the one clicked
/// (IPointing). The placed units are listed per unit (UI_ObjectSelectTag). The path panel lists the
/// level's path units (SK_PathMove); for the one chosen it lists its nodes as their pointings chain
/// them (SK_PathMove.initNodeUnit, SK_PathNode.target), each node placed on the path layer is added to
/// its end, and the loop toggle sets its SK_PathMove.loop.
/// Nothing is written to the game's files: 测试 plays the game as edited (GameLoadMode.Test), 继续测试 goes
/// on with the test run left. Escape opens the pause menu.
/// </summary>
public class UI_GameEditor : MonoBehaviour
{
    /// <summary>
    /// The tag of the editor's UI root.
    /// </summary>
    public const string TAG = "UI_GameEditor";

    /// <summary>
    /// The test run is the clear run an upload needs, so it starts from the level's own start and
    /// not from the editor's test position.
    /// </summary>
    public static bool isUploadGame = false;

    /// <summary>
    /// 继续测试: the archive of the test run left for the editor.
    /// </summary>
    public static GameArchiveData CTGAD;

    /// <summary>
    /// 继续测试: where the player stood when the test run was left (NullVector2 for none).
    /// </summary>
    public static Vector2 CTPos = Data.NullVector2;

    /// <summary>
    /// 继续测试: the id of the level the player was in.
    /// </summary>
    public static string CTLevelID;

    public UI_PlaceObjectPanel placeObjectPanel;
    public UI_PathPanel pathPanel;
    public UI_PathAttributePanel pathAttributePanel;
    public UI_MiniMap miniMap;
    /// <summary>
    /// Where the groups of placed units go.
    /// </summary>
    public Transform objectList;

    PlaceUnit selectPlaceUnit;
    PlaceUnit currentPath;
    Vector2 downPos;
    bool isDown;
    bool isSetToggle;
    Dictionary<string, UI_ObjectSelectTag> tagDic = new Dictionary<string, UI_ObjectSelectTag>();

    private void Awake()
    {
        gameObject.tag = TAG;
        pathPanel.sp.E_OnSelect += OnSelectPath;
        pathAttributePanel.sp.E_OnSelect += OnSelectNode;
        pathAttributePanel.pathLoopToggle.onValueChanged.AddListener(OnSetPathLoop);
    }

    private void OnEnable()
    {
        PlaceUnitManager.E_OnCreatePlaceUnitEnd += OnCreatePlaceUnitEnd;
        PlaceUnitManager.E_OnDeletePlaceUnit += OnDeletePlaceUnit;
    }

    private void OnDisable()
    {
        PlaceUnitManager.E_OnCreatePlaceUnitEnd -= OnCreatePlaceUnitEnd;
        PlaceUnitManager.E_OnDeletePlaceUnit -= OnDeletePlaceUnit;
    }

    private void Start()
    {
        if (GameEditor.loadFilePath != null)
        {
            GameData.SetInstance(GameEditor.GameFileToGameData(GameEditor.loadFilePath));
            GameEditor.loadFilePath = null;
            // A game read anew has no view of the editor left to go back to, nor a test run to go on with.
            GameEditor.ed = new GameEditor.EditorData();
            CTGAD = null;
        }
        if (GameData.GetInstance() == null)
        {
            // The place panel lists the game's units: it waits for the game.
            placeObjectPanel.gameObject.SetActive(false);
            UI_GameFielSelectPanel.Create(OnSelectGameFile).LoadEditorKey();
            return;
        }
        LoadGame(GameData.GetInstance());
    }

    void OnSelectGameFile(GameInfo gi)
    {
        if (gi != null && gi.gid != null && gi.gid.LocalPath != null)
        {
            GameEditor.loadFilePath = gi.gid.LocalPath;
            Start();
        }
    }

    void LoadGame(GameData gd)
    {
        gd.Init();
        gd.LoadData(false);
        for (int i = 0; i < gd.lda.ldArray.Length; i++)
        {
            LevelManager.CreateLevel(gd.lda.ldArray[i]);
        }
        Level level = LevelManager.GetLevel(GameEditor.useLevelId);
        level = LevelManager.SelectLevel(level ? level : LevelManager.GetInitLevel());
        if (!level)
        {
            return;
        }
        PlaceUnitManager.Load(level);

        // The mini map's camera takes in the whole level; the editor's camera goes where the test run
        // was left, or to the level's middle when it has no place yet.
        Rect r = level.GetRect();
        Camera lc = miniMap.LevelCamera;
        lc.transform.position = new Vector3(r.center.x, r.center.y, -10);
        lc.orthographicSize = Mathf.Max(r.height, r.width / lc.aspect) * 0.5f;
        EditorControl ec = miniMap.WorldCamera.GetComponent<EditorControl>();
        if (GameEditor.usePos != Data.NullVector2)
        {
            ec.SetCameraPos(GameEditor.usePos);
        }
        else if (GameEditor.ed.cameraPos == Vector3.zero)
        {
            ec.SetCameraPos(r.center);
        }
        GameEditor.useLevelId = null;
        GameEditor.usePos = Data.NullVector2;

        placeObjectPanel.gameObject.SetActive(true);
        if (GameEditor.E_OnLoadGameEnd != null)
        {
            GameEditor.E_OnLoadGameEnd();
        }
    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject())
        {
            isDown = true;
            downPos = MouseWorldPos();
        }
        if (Input.GetMouseButtonUp(0) && isDown)
        {
            isDown = false;
            OnClickGrid(downPos, MouseWorldPos());
        }
        // Escape opens the pause menu (返回主菜单, 设置) as in a level.
        if (XInput.IsPressEscKey(0))
        {
            if (UI_Menu.Instance && UI_Menu.Instance.gameObject.activeSelf && UI_NodeManager.NMCount <= 1)
            {
                UI_Menu.Instance.Close();
            }
            else if (UI_NodeManager.NMCount <= 0)
            {
                UI_Menu.Create();
            }
        }
    }

    static Vector2 MouseWorldPos()
    {
        return Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }

    void OnClickGrid(Vector2 a, Vector2 b)
    {
        if (!LevelManager.CurrentLevel)
        {
            return;
        }
        PlaceUnit hit = GetPlaceUnit(b);
        if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
        {
            if (Pointing(selectPlaceUnit, hit))
            {
                UpdateNodeList();
            }
            return;
        }
        UI_SelectFrame sf = placeObjectPanel.placeObject.GetCurrentSelectFrame();
        UnitData ud = sf != null ? sf.obj as UnitData : null;
        if (ud == null)
        {
            selectPlaceUnit = hit;
            return;
        }
        if (!placeObjectPanel.UnitDataCanPlace(ud))
        {
            return;
        }
        UI_PlaceObjectPanel.PlaceMode pm = placeObjectPanel.CurrentPlaceMode;
        PlaceUnit[] pus = pm == UI_PlaceObjectPanel.PlaceMode.Rect
            ? PlaceUnitManager.CreatePlaceUnit(ud, a, b)
            : new PlaceUnit[] { pm == UI_PlaceObjectPanel.PlaceMode.Pull || pm == UI_PlaceObjectPanel.PlaceMode.Tile
                ? PlaceUnitManager.CreatePlaceUnit_Pull(ud, a, b, pm == UI_PlaceObjectPanel.PlaceMode.Tile)
                : PlaceUnitManager.CreatePlaceUnit(ud, b) };
        if (GameEditor.Layer == "Path" && currentPath)
        {
            for (int i = 0; i < pus.Length; i++)
            {
                Pointing(LastNode(currentPath), pus[i]);
            }
            UpdateNodeList();
        }
    }

    /// <summary>
    /// The placed unit of the current level over that point (the last placed first).
    /// </summary>
    static PlaceUnit GetPlaceUnit(Vector2 p)
    {
        PlaceUnit[] pus = PlaceUnitManager.GetAllPlaceUnit();
        Vector2 h = GridData.GridSize * 0.5f;
        for (int i = pus.Length - 1; i >= 0; i--)
        {
            Vector2 d = pus[i].GetPos() - p;
            if (pus[i].gameObject.activeInHierarchy && Mathf.Abs(d.x) < h.x && Mathf.Abs(d.y) < h.y)
            {
                return pus[i];
            }
        }
        return null;
    }

    #region 指向

    static SkillAssociationData[] GetSads(UnitData ud)
    {
        if (ud.sads != null && ud.sads.Length > 0)
        {
            return ud.sads;
        }
        return (ud.skill ?? new string[0]).Select(SkillAssociationData.Create).ToArray();
    }

    /// <summary>
    /// Points a at b: each skill of a's unit that points (IPointing) is pointed at b, and the unit
    /// field that took b keeps b's ID in a's own values. False when nothing of a points.
    /// </summary>
    public static bool Pointing(PlaceUnit a, PlaceUnit b)
    {
        if (!a || !b || a == b)
        {
            return false;
        }
        bool isSet = false;
        GameObject go = new GameObject("Pointing");
        go.SetActive(false);
        Unit target = go.AddComponent<Unit>();
        foreach (SkillAssociationData sad in GetSads(a.UD))
        {
            IPointing ip = SkillManager.CreateSkill(go, sad) as IPointing;
            if (ip == null)
            {
                continue;
            }
            ip.OnPointing(target);
            foreach (FieldInfo fi in ip.GetType().GetFields())
            {
                if (ReferenceEquals(fi.GetValue(ip), target))
                {
                    SetValue(a.pud, ip.GetType(), fi.Name, b.ID);
                    isSet = true;
                }
            }
        }
        DestroyImmediate(go);
        return isSet;
    }

    /// <summary>
    /// The placed unit that pu points at (the unit field of a pointing skill in its own values).
    /// </summary>
    public static PlaceUnit GetPointing(PlaceUnit pu)
    {
        if (!pu || pu.pud.oada == null)
        {
            return null;
        }
        foreach (ObjectAttributesData oad in pu.pud.oada.oadArray)
        {
            Type t = oad.objectName != null ? typeof(Skill).Assembly.GetType(oad.objectName) : null;
            FieldInfo fi = t != null && typeof(IPointing).IsAssignableFrom(t) && oad.vd.name != null ? t.GetField(oad.vd.name) : null;
            if (fi != null && fi.FieldType == typeof(Unit))
            {
                return PlaceUnitManager.GetPlaceUnit(oad.vd.Value);
            }
        }
        return null;
    }

    static PlaceUnit LastNode(PlaceUnit path)
    {
        HashSet<PlaceUnit> seen = new HashSet<PlaceUnit> { path };
        PlaceUnit n = path;
        for (PlaceUnit next = GetPointing(n); next && seen.Add(next); next = GetPointing(next))
        {
            n = next;
        }
        return n;
    }

    /// <summary>
    /// Sets a field of one of the unit's skills in its own values (PlaceUnitData.oada).
    /// </summary>
    static void SetValue(PlaceUnitData pud, Type skill, string name, object value)
    {
        if (pud.oada == null)
        {
            pud.oada = new ObjectAttributesDataArray();
        }
        ObjectAttributesData oad = Array.Find(pud.oada.oadArray, o => o.objectName == skill.Name && o.vd.name == name);
        if (oad == null)
        {
            oad = new ObjectAttributesData { objectName = skill.Name };
            pud.oada.oadArray = Tool.ArrayAddObject(pud.oada.oadArray, oad);
        }
        oad.vd.Set(name, value.GetType(), value);
    }

    #endregion

    #region 路径

    void UpdatePathList()
    {
        UI_SelectPanel sp = pathPanel.sp;
        sp.Clear();
        foreach (PlaceUnit pu in PlaceUnitManager.GetAllPlaceUnit())
        {
            if (GetSads(pu.UD).Any(sad => sad.id == typeof(SK_PathMove).Name))
            {
                UI_SelectFrame sf = sp.Add(pu.UD.name + " " + pu.ID, pu);
                if (pu == currentPath)
                {
                    sp.Select(sf);
                }
            }
        }
    }

    void OnSelectPath(UI_SelectFrame sf)
    {
        currentPath = sf.obj as PlaceUnit;
        UpdateNodeList();
    }

    void OnSelectNode(UI_SelectFrame sf)
    {
        selectPlaceUnit = sf.obj as PlaceUnit;
    }

    void UpdateNodeList()
    {
        UI_SelectPanel sp = pathAttributePanel.sp;
        sp.Clear();
        if (!currentPath)
        {
            return;
        }
        HashSet<PlaceUnit> seen = new HashSet<PlaceUnit> { currentPath };
        for (PlaceUnit n = GetPointing(currentPath); n && seen.Add(n); n = GetPointing(n))
        {
            sp.Add(n.UD.name + " " + n.ID, n);
        }

        // The loop toggle shows the path unit's SK_PathMove.loop: its unit's value overridden by its own.
        GameObject go = new GameObject("SK_PathMove");
        go.SetActive(false);
        SK_PathMove pm = (SK_PathMove)SkillManager.CreateSkill(go, GetSads(currentPath.UD).First(sad => sad.id == typeof(SK_PathMove).Name));
        ObjectAttributesData oad = currentPath.pud.oada == null ? null : Array.Find(currentPath.pud.oada.oadArray, o => o.objectName == pm.GetType().Name && o.vd.name == "loop");
        ObjectAttributesEditor.SetObjectAttributes(pm, oad);
        isSetToggle = true;
        pathAttributePanel.pathLoopToggle.isOn = pm.loop;
        isSetToggle = false;
        DestroyImmediate(go);
    }

    void OnSetPathLoop(bool be)
    {
        if (!isSetToggle && currentPath)
        {
            SetValue(currentPath.pud, typeof(SK_PathMove), "loop", be);
        }
    }

    #endregion

    #region 单位列表

    void OnCreatePlaceUnitEnd(PlaceUnit[] pus)
    {
        for (int i = 0; i < pus.Length; i++)
        {
            UI_ObjectSelectTag ost;
            if (!tagDic.TryGetValue(pus[i].UD.name, out ost) || !ost)
            {
                ost = UI_ObjectSelectTag.Create(pus[i].UD.name, objectList);
                ost.E_OnClick += OnClickObject;
                tagDic[pus[i].UD.name] = ost;
            }
            ost.Add(pus[i]);
        }
        UpdatePathList();
    }

    void OnDeletePlaceUnit(PlaceUnit pu)
    {
        UI_ObjectSelectTag ost;
        int index;
        if (tagDic.TryGetValue(pu.UD.name, out ost) && ost)
        {
            UI_ObjectSelectFrame osf = ost.GetObjectSelectFrame(pu, out index);
            if (osf)
            {
                ost.RemoveOSF(osf);
                Destroy(osf.gameObject);
            }
        }
        UpdatePathList();
    }

    void OnClickObject(UI_ObjectSelectFrame osf)
    {
        selectPlaceUnit = osf.obj as PlaceUnit;
    }

    #endregion

    /// <summary>
    /// 测试: plays the game as edited (nothing is saved) from its start, in test mode; its win panel and
    /// its menu come back to the editor. 游戏起点 placed in the initial level is the game's start, and a
    /// placed 测试起点 is where the test starts, in its level.
    /// </summary>
    public void OnClickTestButton()
    {
        GameData gd = GameData.GetInstance();
        if (gd == null)
        {
            return;
        }
        foreach (LevelData ld in gd.lda.ldArray)
        {
            foreach (PlaceUnitData pud in ld.puda != null ? ld.puda.pudArray : new PlaceUnitData[0])
            {
                if (pud.udID == "Origin" && ld.isInit)
                {
                    gd.od.originPos = pud.pos;
                }
                else if (pud.udID == "Origin_Test")
                {
                    GameEditor.useLevelId = ld.id;
                    GameEditor.usePos = pud.pos.ToVector2();
                }
            }
        }
        Test(gd, true);
    }

    /// <summary>
    /// 继续测试: plays the game as edited from where the last test run was left (its archive, level and
    /// the player's place); nothing when no test run was left yet.
    /// </summary>
    public void OnClickContinueTestButton()
    {
        GameData gd = GameData.GetInstance();
        if (gd == null || CTGAD == null)
        {
            return;
        }
        gd.Gad = CTGAD;
        GameEditor.useLevelId = CTLevelID;
        GameEditor.usePos = CTPos;
        Test(gd, false);
    }

    void Test(GameData gd, bool anew)
    {
        Game.gli.loadMode = GameLoadInfo.GameLoadMode.Test;
        Game.gli.gameMode = GameMode.None;
        Game.gli.isRestart = anew;
        Game.gli.clearGameArchiveData = anew;
        Scene.LoadGameScene(gd);
    }
}
