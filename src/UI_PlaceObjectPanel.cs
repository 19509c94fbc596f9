/*
 * Drives the unit placement panel by filling four UI_SelectPanels with place modes, unit
 * classifies, the units of the chosen classify and the editable layers. Start and each finished
 * game load set isLoad, so the next LateUpdate rebuilds the lists once. Selecting a classify
 * rebuilds the object list. Selecting an object restricts the available modes, switches the layer
 * and raises E_OnSelectUnitData. Units that name an AssociatedUnitData are nested under their
 * parent's frame and appear when it is expanded. Choosing a material package reloads sprites and
 * then rebuilds the object list.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class UI_PlaceObjectPanel : MonoBehaviour {

    /// <summary>
    /// Flag values are powers of two so a UnitData's placeMode can combine several modes. The four
    /// modes with an Info attribute supply the name, help text and shortcut for their frame in
    /// UpdatePlaceMode.
    /// </summary>
    [Flags]
    public enum PlaceMode {
        None            = 0,
        All             = 1,
        [Info(Name = "普通", Explain = "点击场景直接创建单位", KeyboardShortcuts = KeyCode.A)]
        Common          = 2,
        [Info(Name = "拉升", Explain = "按照指定的尺寸创建单位", KeyboardShortcuts = KeyCode.S)]
        Pull            = 4,
        [Info(Name = "平铺", Explain = "同拉升，但是显示模式不同\n\n注意：该模式可能和 <color=red>[矩形模式]</color> 在场景上看不出区别。用这个模式放置的单位是一个整体，性能消耗要更小。", KeyboardShortcuts = KeyCode.D)]
        Tile            = 8,
        [Info(Name = "矩形", Explain = "按照指定的尺寸同时创建多个单位\n\n注意：该模式可能和 <color=red>[平铺模式]</color> 在场景上看不出区别。用这个模式放置的单位都是独立的，性能消耗会更大。", KeyboardShortcuts = KeyCode.F)]
        Rect            = 16
    };

    public UI_SelectPanel placeMode;
    public UI_SelectPanel placeClassify;
    public UI_SelectPanel placeObject;
    public UI_SelectPanel showLayer;

    /// <summary>
    /// Shortcuts for the first ten classify frames, in order. Classifies past the tenth get none.
    /// </summary>
    private List<KeyCode> ClassifyKeyboardShortcutsList = new List<KeyCode>() {
        KeyCode.Q, KeyCode.W, KeyCode.E, KeyCode.R, KeyCode.T, KeyCode.Y, KeyCode.U, KeyCode.I, KeyCode.O, KeyCode.P
    
    };

    private PlaceMode currentPlaceMode;
    private DataArray currentDataArray;
    private PlaceMode lastSelectPlaceMode = PlaceMode.None;
    /// <summary>
    /// Remembers, per classify id, which object index was selected, so returning to a classify
    /// restores it. It is cleared on each game load.
    /// </summary>
    private Dictionary<string, int> lastSelectObjectIndexDic = new Dictionary<string, int>();

    /// <summary>
    /// Set by Start and OnLoadGame and consumed by LateUpdate, so Load runs once per request, after
    /// that frame's updates.
    /// </summary>
    private bool isLoad;

    private bool isSelectPlaceClassify;


    public PlaceMode CurrentPlaceMode {
        get { return currentPlaceMode; }
    }

    public delegate void D_OnSelectUnitData(UnitData ud);
    public D_OnSelectUnitData E_OnSelectUnitData;

    public delegate void D_OnSetLayer(string layer);
    public event D_OnSetLayer E_OnSetLayer;

    public string CurrentLayer {
        get {
            return GameEditor.Layer;
        }
    }

    private void Awake() {
        

        // These static PlaceUnitManager events keep the remaining placement counts in step with
        // units created or deleted in the scene.
        PlaceUnitManager.E_OnCreatePlaceUnitEnd += new PlaceUnitManager.D_OnCDPlaceUnitEnd(OnCreatePlaceUnitEnd);
        PlaceUnitManager.E_OnDeletePlaceUnit += new PlaceUnitManager.D_OnCDPlaceUnit(OnDeletePlaceUnit);
        
 
        
    }

    private void OnEnable() {
        GameEditor.E_OnLoadGameEnd += OnLoadGame;
    }

    private void OnDisable() {
        GameEditor.E_OnLoadGameEnd -= OnLoadGame;
    }

    public void Start() {

        SetUnitDataPlaceNumber();

        placeMode.E_OnSelect += new UI_SelectPanel.D_OnSelect(OnSelectPlaceMode);
        placeClassify.E_OnSelect += new UI_SelectPanel.D_OnSelect(OnSelectPlaceClassify);
        placeObject.E_OnSelect += new UI_SelectPanel.D_OnSelect(OnSelectPlaceObject);
        showLayer.E_OnSelect += new UI_SelectPanel.D_OnSelect(OnSelectShowLayer);
        isLoad = true;

        placeMode.autoSelect=false;
        placeObject.autoSelect=false;
        placeClassify.autoSelect=false;

        // Deactivating and reactivating runs OnDisable then OnEnable, so the load-end handler is
        // removed and added again, leaving one subscription.
        this.gameObject.SetActive(false);
        this.gameObject.SetActive(true);
    }

    private void OnLoadGame() {
        // Indices remembered from the previous game refer to its classifies, so they are
        // discarded.
        lastSelectObjectIndexDic.Clear();
        isLoad = true;
        SetUnitDataPlaceNumber();


        // A sprite material package stored with the game's data is loaded again, which later
        // rebuilds the object list.
        MaterialPackage.MaterialPackageInfo mpi = GameData.GetInstance().gid.GetMaterialPackage("Sprite");
        if (mpi != null) {
            SetMaterialPackage(mpi);
        }
    }

    private void LateUpdate() {
        if (isLoad) {
            isLoad = false;
            Load();
        }
    }

    /// <summary>
    /// Modes, classifies and layers are each rebuilt and then auto-selected. Depth and the default
    /// layer are applied afterwards through Load_, scheduled with Timer.Create_DelayFrame and a
    /// delay of 0.
    /// </summary>
    public void Load() {
        currentDataArray = GameData.GetInstance().uda;
        UpdatePlaceMode();
        placeMode.AutoSelect();

        UpdatePlaceClassify(currentDataArray);
        placeClassify.AutoSelect();

        UpdateShowLayer();
        showLayer.AutoSelect();

        Timer.Create_DelayFrame(Load_, 0);

    }

    private void Load_() {
        // Resets the editor depth to 0 and the layer to Unit, since SetLayer maps null to Unit.
        SetDepth(0);
        SetLayer(null);
    }

    private void SetDepth(float depth) {
        GameEditor.Depth = depth;
    }

    private void UpdateShowLayer() {
        // Each layer frame shows a display label and carries the key that is stored in
        // GameEditor.Layer.
        showLayer.Clear();
        showLayer.Add("单位").value = "Unit";
        showLayer.Add("装饰").value = "Decoration";
        showLayer.Add("路径").value = "Path";
        showLayer.Add("区域").value = "Rect";
    }


    private void UpdatePlaceMode() {
        placeMode.Clear();
        // Enum.GetValues yields every flag value. A frame is added only when an Info attribute is
        // found, and it stores the enum name as value and the enum itself as obj.
        foreach (PlaceMode i in Enum.GetValues(typeof(PlaceMode)) ) {
            InfoAttribute ia = Tool.GetInfoAttribute(i , i.ToString());
            UI_SelectFrame sf = null;
            if (ia != null) {
                sf = placeMode.Add(ia.Name);
                if (ia.KeyboardShortcuts != KeyCode.None) {
                    sf.SetKeyboardShortcuts(ia.KeyboardShortcuts , true);
                }
                if (ia.Explain != null) {
                    UI_HelpText.Create(sf.gameObject, ia.Explain);
                }
                sf.value = i.ToString();
                sf.obj = i;
            }

        }
    }

    private void OnSelectPlaceMode(UI_SelectFrame sf) {
        // Frames without a PlaceMode obj leave the current mode unchanged.
        if (sf.obj is PlaceMode) {
            currentPlaceMode = (PlaceMode)sf.obj;
        }

    }

    public void UpdatePlaceClassify(DataArray da = null) {
        if (da == null) {
            da = GameData.GetInstance().uda;
        }
        // The selected index is captured before Clear and reapplied afterwards, so a rebuild keeps
        // the same position even though the frames are recreated.
        int old = placeClassify.GetSelectFrameIndex(placeClassify.GetCurrentSelectFrame());
        placeClassify.Clear();
        if (da != null) {
            ClassifyData[] cds;
            // World mode lists only the classifies the data array reports as available; other
            // modes list all of them.
            if (EditorManager.GetEditorMode() == EditorManager.EditorMode.World) {
                cds = da.GetAllAvailableClassifyData();
            }
            else {
                cds = da.GetAllClassifyData();
            }
            for (int i = 0; i < cds.Length; i++) {
                UI_SelectFrame sf = placeClassify.Add(cds[i].name);
                sf.value = cds[i].id;
                if (i < ClassifyKeyboardShortcutsList.Count) {
                    sf.SetKeyboardShortcuts(ClassifyKeyboardShortcutsList[i], true);
                }
            }
        }
        placeClassify.Select(old);
    }

    private void OnSelectPlaceClassify(UI_SelectFrame sf) {
        isSelectPlaceClassify = true;
       UpdatePlaceObject(currentDataArray , sf.value );
    }

    private void UpdatePlaceObject(DataArray da , string classify) {
        // Before clearing, the index last selected among objects is saved under the id of the
        // previously selected classify.
        if (placeClassify.GetLastSelectFrame()) {
            if (lastSelectObjectIndexDic.ContainsKey(placeClassify.GetLastSelectFrame().value)) {
                lastSelectObjectIndexDic[placeClassify.GetLastSelectFrame().value] = placeObject.LastSelectIndex;
            }
            else {
                lastSelectObjectIndexDic.Add(placeClassify.GetLastSelectFrame().value, placeObject.LastSelectIndex);
            }
        }
        placeObject.Clear();
        UnitDataArray uda = null;
        if (da is UnitDataArray) {
            uda = (UnitDataArray)da;
        }
        if (uda != null && classify != null) {
            UnitData[] uds;
            if (EditorManager.GetEditorMode() == EditorManager.EditorMode.World) {
                uds = uda.GetAllAvailableDataArray<UnitData>();
            }
            else {
                uds = uda.GetAllDataArray<UnitData>();
            }
            
            int a = 0;
            for (int i = 0; i < uds.Length; i++) {
                // First pass: only top-level units of this classify get frames. Units naming an
                // AssociatedUnitData are left for the second pass.
                if (uds[i].classify == classify) {
                    if(uds[i].AssociatedUnitData != null) {
                        continue;
                    }
                    uds[i].ReSprtie();
                    UI_UnitDataSelectFrame udsf = AddPlaceObject(uds[i]);
                    if (udsf != null) {
                        // The shortcut counter advances only for frames actually added, so the
                        // first added unit gets Alpha1 and the tenth gets Alpha10. Later units get
                        // no shortcut.
                        if (a <= 9) {
                            udsf.SetKeyboardShortcuts("Alpha" + (a + 1).ToString(), false);
                            a++;
                        }
                        
                    }
                }
            }


            // Second pass: each child unit, unless hidden outside the editor, is appended to the
            // AssociatedUnitDataList of the frame whose obj is its parent. A child whose parent
            // has no frame is not shown.
            for (int i = 0; i < uds.Length; i++) {
                UnitData uniData = uds[i];
                if (uniData.AssociatedUnitData != null) {

                    if (!uniData.hide || Application.isEditor) {
                        for (int k = 0; k < placeObject.List.Count; k++) {
                            if (uniData.AssociatedUnitData == placeObject.List[k].obj) {
                                if (((UI_UnitDataSelectFrame)placeObject.List[k]).AssociatedUnitDataList == null) {
                                    ((UI_UnitDataSelectFrame)placeObject.List[k]).AssociatedUnitDataList = new List<UnitData>();
                                }

                                ((UI_UnitDataSelectFrame)placeObject.List[k]).AssociatedUnitDataList.Add(uniData);
                            }
                        }
                    }
                }
            }

            // Only frames that gained children can be expanded, either by double-click or by the
            // shrink button.
            for (int o = 0; o < placeObject.List.Count; o++) {
                if (placeObject.List[o] is UI_UnitDataSelectFrame &&
                    ((UI_UnitDataSelectFrame)placeObject.List[o]).AssociatedUnitDataList != null) {
                    placeObject.List[o].E_DoubleClickCallback += new UI_SelectFrame.D_Callback(OnDoubleClickPlaceObject);
                    ((UI_UnitDataSelectFrame)placeObject.List[o]).SetShrinkButtonActive(true);
                    ((UI_UnitDataSelectFrame)placeObject.List[o]).E_OnClickShrinkButton += new UI_UnitDataSelectFrame.D_OnClickShrinkButton(ShrinkPlaceObject);
                }

            }
        }
        
        // An empty entry with a transparent icon and the Space shortcut is appended after any unit
        // frames, whether or not a classify is given.
        UI_SelectFrame nullFrame = placeObject.Add("空" , null);
        nullFrame.SetObject(SpriteManager.GetNullSprite(), "空");
        nullFrame.SetIconAlpha(0);
        nullFrame.SetKeyboardShortcuts(KeyCode.Space,true);

        if (classify != null && lastSelectObjectIndexDic.ContainsKey(classify)) {
            placeObject.Select(lastSelectObjectIndexDic[classify]);
        }
        else {
            placeObject.Select(100);
        }
    }

    private UI_UnitDataSelectFrame AddPlaceObject(UnitData ud) {
        if (ud == null) {
            return null;
        }
        // Units flagged hide appear only when running inside the Unity editor.
        if (ud.hide && !Application.isEditor) {
            return null;
        }
        UI_UnitDataSelectFrame udsf = UI_UnitDataSelectFrame.Create(ud, placeObject.grid.transform);
        placeObject.Add(udsf);
        udsf.SetObject(ud.GetSprite(), ud.name);
        udsf.iconImage.color = ud.colorData.ToColor();
        // Selection of the frame is gated by UnitDataPlaceNumberDetection, which returns true for
        // every frame.
        udsf.De_SelectCondition += new UI_SelectFrame.D_SelectCondition(UnitDataPlaceNumberDetection);
        return udsf;
    }

    private void RemovePlaceObject(UnitData ud) {
        if (ud == null) {
            return;
        }
        // Every frame whose obj is ud is removed from the object panel.
        for (int i = 0; i < placeObject.List.Count; i++) {
            if (placeObject.List[i].obj == ud) {
                UI_UnitDataSelectFrame udsf = (UI_UnitDataSelectFrame)placeObject.List[i];
                placeObject.Remove(udsf);
            }
        }

    }

    private void OnDoubleClickPlaceObject(UI_SelectFrame sf) {
        if (sf is UI_UnitDataSelectFrame) {
            ShrinkPlaceObject((UI_UnitDataSelectFrame)sf);
        }
        
    }

    private void ShrinkPlaceObject(UI_UnitDataSelectFrame udsf) {
        // Expanding inserts each child at the parent's index plus one, so children end up in
        // reverse order. For example, children A and B of a frame at index 2 give A at 3, then B
        // at 3 and A at 4.
        udsf.IsOpenAssociatedUnitData = !udsf.IsOpenAssociatedUnitData;
        if (udsf.IsOpenAssociatedUnitData) {
            for (int i = 0; i < udsf.AssociatedUnitDataList.Count; i++) {
                UI_UnitDataSelectFrame udsf2 = AddPlaceObject(udsf.AssociatedUnitDataList[i]);
                placeObject.SetSelectFrameIndex(udsf2, placeObject.GetSelectFrameIndex(udsf) + 1 , false );
                // Expanded children are marked with a black frame and white name text.
                udsf2.SetColor(Color.black);
                udsf2.SetNameTextColor(Color.white);
            }
        }
        else {
            for (int i = 0; i < udsf.AssociatedUnitDataList.Count; i++) {
                RemovePlaceObject(udsf.AssociatedUnitDataList[i]);
            }
        }
    }

    private void SetUnitDataPlaceNumber() {
        // With the dictionary null, GetUnitDataPlaceNumber returns -1 for every unit.
        unitDataPlaceNumberDic = null;
    }

    private bool UnitDataPlaceNumberDetection(UI_SelectFrame sf) {
        return true;
    }

    public bool UnitDataCanPlace(UnitData ud) {
        // Returns true when a unit is untracked (-1 or below) or has placements left. Returns
        // false only for a tracked unit at 0.
        if (GetUnitDataPlaceNumber(ud) <= -1 || GetUnitDataPlaceNumber(ud) > 0) {
            return true;
        }
        else {
            return false;
        }
    }

    private Dictionary<UnitData,int> unitDataPlaceNumberDic;

    private int GetUnitDataPlaceNumber(UnitData ud) {
        if (unitDataPlaceNumberDic == null || !unitDataPlaceNumberDic.ContainsKey(ud)) {
            return -1;
        }
        return unitDataPlaceNumberDic[ud];
    }

    private void OnCreatePlaceUnitEnd(PlaceUnit[] pus) {
        for (int i = 0; i < pus.Length; i++) {
            OnCreatePlaceUnit(pus[i]);
        }
    }

    private void OnCreatePlaceUnit(PlaceUnit pu) {
        // Non-editable units do not consume a placement. The count is decremented and clamped at
        // 0, e.g. 1 becomes 0 and 0 stays 0.
        if (!pu.CanEdit) {
            return;
        }
        if (unitDataPlaceNumberDic != null && unitDataPlaceNumberDic.ContainsKey(pu.UD)) {
            unitDataPlaceNumberDic[pu.UD] -= 1 ;
            if (unitDataPlaceNumberDic[pu.UD] <= 0) {
                unitDataPlaceNumberDic[pu.UD] = 0;
            }
        }
    }

    /// <summary>
    /// Deleting a tracked unit returns one placement to its count, with no upper limit.
    /// </summary>
    private void OnDeletePlaceUnit(PlaceUnit pu) {
        if (unitDataPlaceNumberDic != null && unitDataPlaceNumberDic.ContainsKey(pu.UD)) {
            unitDataPlaceNumberDic[pu.UD] += 1;
        }
    }

    private void OnSelectPlaceObject(UI_SelectFrame sf) {
        // Selecting the empty frame reports null to listeners.
        if (sf.obj == null && E_OnSelectUnitData != null) {
            E_OnSelectUnitData(null);
        }
        if (sf.obj is UnitData) {
            UnitData ud = (UnitData)sf.obj;

            // Mode frames the unit does not allow are disabled, and the layer button matching the
            // unit's layer is clicked.
            SetAvailablePlaceMode(ud.placeMode);
            SetLayerButton(ud.layer);

            if (ud.initPlaceMode != PlaceMode.None) {
                // The unit's initial mode, when set, is selected by matching each mode frame's obj
                // against it.
                for (int i = 0; i < placeMode.List.Count; i++) {
                    if (placeMode.List[i].obj is PlaceMode && ((PlaceMode)placeMode.List[i].obj) == ud.initPlaceMode) {
                        placeMode.Select(i);
                    }
                }
            }

            isSelectPlaceClassify = false;
            // If the current mode's frame is now disabled, the first enabled mode frame is
            // selected instead.
            for (int i = 0; i < placeMode.List.Count; i++) {
                if (placeMode.List[i].obj is PlaceMode && CurrentPlaceMode == (PlaceMode)placeMode.List[i].obj && !placeMode.List[i].GetActive()) {
                    for (int  j= 0; j < placeMode.List.Count; j++) {
                        if (placeMode.List[j].GetActive()) {
                            placeMode.Select(j);
                            break;
                        }
                    }
                    break;
                }
            }

            if (E_OnSelectUnitData != null) {
                E_OnSelectUnitData((UnitData)sf.obj);
            }

        }
    }

    private void SetAvailablePlaceMode(PlaceMode pm) {
        for (int i = 0; i < placeMode.List.Count; i++) {
            if (placeMode.List[i].obj is PlaceMode) {
                string thePmStr = pm.ToString();
                // Availability is a substring test on flag names. A placeMode of Common | Pull
                // prints as "Common, Pull", so the Common and Pull frames stay active while Tile
                // and Rect are disabled. A value of All enables every frame.
                if (thePmStr.IndexOf(((PlaceMode)placeMode.List[i].obj).ToString()) < 0 && pm != PlaceMode.All) {
                    placeMode.List[i].SetActive(false);
                }
                else {
                    placeMode.List[i].SetActive(true);
                }
            }
        }
    }

    public void SetLayer(string layer) {
        // Null selects the Unit layer.
        if (layer == null) {
            GameEditor.Layer = "Unit";
        }
        else {
            GameEditor.Layer = layer;
        }
        UI_SelectFrame sf = placeObject.GetCurrentSelectFrame();
        if (sf) {
            if (sf.obj is UnitData) {
                UnitData ud = (UnitData)sf.obj;
                // If the selected unit's layer differs from the requested one, the object
                // selection is replaced through Select(100).
                if (ud.Layer != layer) {
                    placeObject.Select(100);
                }
            }
        }
    }

    public string GetLayer() {
        if (showLayer.GetCurrentSelectFrame() != null) {
            return showLayer.GetCurrentSelectFrame().value;
        }
        return null;
    }

    private void SetLayerButton(string layer) {
        // A null layer maps to Unit. The first layer frame whose value matches is clicked, and
        // nothing happens when none matches.
        if (layer == null) {
            layer = "Unit";
        }
        for (int i = 0; i < showLayer.List.Count; i++) {
            if (showLayer.List[i].value == layer) {
                showLayer.List[i].OnClick();
                return;
            }
        }
    }

    private void OnSelectShowLayer(UI_SelectFrame sf) {
        SetLayer(sf.value);
    }

    public void SetMaterialPackage() {
        MaterialPackage.GetInstance().SetMaterialPackage(OnSelectMaterialPackageEnd);
    }

    private void OnSelectMaterialPackageEnd(UI_SelectBox sf) {
        // Handles three outcomes. A GameSearchInfo opens a display panel and searches for it. Null
        // removes the game's Sprite package and reloads with no path. A MaterialPackageInfo is
        // recorded and loaded.
        if (sf.GetValue() is GameSearchInfo) {
            UI_GameDisplayPanel gdp = UI_GameDisplayPanel.Create(null);
            gdp.CloseSelect();
            gdp.SingleSearch((GameSearchInfo)sf.GetValue());
        }
        else if (sf.GetValue() == null) {
            GameData.GetInstance().gid.RemoveMaterialPackage("Sprite");
            MaterialPackage.GetInstance().LoadAll(null);
            OnLoadMaterialPackageEnd();
        }
        else if (sf.GetValue() is MaterialPackage.MaterialPackageInfo) {
            MaterialPackage.MaterialPackageInfo mpi = (MaterialPackage.MaterialPackageInfo)sf.GetValue();
            SetMaterialPackage(mpi);
        }
    }

    private void SetMaterialPackage(MaterialPackage.MaterialPackageInfo mpi) {
        string path = mpi.FullPath;

        GameData.GetInstance().gid.AddMaterialPackage(mpi);

        Debug.Log(path);

        FileLoader fl = MaterialPackage.GetInstance().LoadAll(path);
        // Once the FileLoader reports all files loaded, OnLoadMaterialPackageEnd refreshes the
        // placed units and the object list.
        fl.De_OnAllLoadEnd = new FileLoader.D_OnAllLoadEnd(OnLoadMaterialPackageEnd);
        fl.LoadEndDetection();
    }

    private void OnLoadMaterialPackageEnd() {
        OnLoadSpriteDataArrayEnd();
    }

    private void OnLoadSpriteDataArrayEnd() {
        // Placed units are refreshed first, then the object list for the current classify is
        // rebuilt so its frames take sprites from the new package.
        PlaceUnitManager.UpdateAllPlaceUnit();
        if (placeClassify.GetCurrentSelectFrame() != null) {
            UpdatePlaceObject(currentDataArray, placeClassify.GetCurrentSelectFrame().value);
        }
        
    }
}
