/*
 * Tests of the level editor, run on the simulated engine. Each test copies a level from the test
 * data into a new home under GameFile/我的游戏, and can also copy the AG_EditPack pack under 素材包. It
 * loads the main menu, sets GameEditor.loadFilePath to the copy and switches to the editor scene.
 * Buttons are found by their label and invoked directly. Mouse input is set in world coordinates,
 * which the main camera turns into screen points. Engine steps follow each action so that the
 * editor reads it in a frame.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The level editor on the levels of Data/AG_Edit*, opened after the main menu as the game hall's
/// 编辑关卡 opens it (GameEditor.loadFilePath, Scene.ToEditorScene).
/// </summary>
public class EditorTests
{
    /// <summary>
    /// The copied level folder, set by each OpenEditor call and read by the check that a test run
    /// saved nothing.
    /// </summary>
    static string level;

    /// <summary>
    /// Copies a folder recursively. File.Copy without overwrite throws if the target exists, so the
    /// destination must be new, as each call of Harness.Fresh makes it.
    /// </summary>
    static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
        foreach (string d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
    }

    /// <summary>
    /// With pack false the 素材包 folder is never made.
    /// </summary>
    static void OpenEditor(string name, bool pack = true)
    {
        string files = Path.Combine(Harness.Fresh(), "GameFile");
        level = Path.Combine(files, "我的游戏", name);
        Copy(Harness.Data(name), level);
        if (pack) Copy(Harness.Data("AG_EditPack"), Path.Combine(files, "素材包", "AG_EditPack"));
        // The main menu runs a few frames before the editor path is set, as it does when the hall
        // opens the editor.
        Scene.LoadScene("MainMenu", 0);
        Engine.Run(5);
        GameEditor.loadFilePath = level;
        Scene.ToEditorScene();
        Engine.Run(10);
    }

    static void Click(string text)
    {
        // First throws when no Text carries exactly that label, so a missing button fails the test
        // here. Invoking onClick skips pointer events, and the step gives the panel a frame to
        // react.
        Object.FindObjectsOfType<Text>().First(t => t.text == text).GetComponentInParent<Button>().onClick.Invoke();
        Engine.Step();
    }

    /// <summary>A click of the left button on that point of the level.</summary>
    static void ClickGrid(float x, float y) => DragGrid(x, y, x, y);

    /// <summary>The left button pressed on one point of the level and let go on another.</summary>
    static void DragGrid(float ax, float ay, float bx, float by)
    {
        // Press and release fall in separate frames, so the editor sees the button go down at the
        // first point and up at the second.
        Input.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(ax, ay)));
        Input.SetKey(KeyCode.Mouse0, true);
        Engine.Step();
        Input.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(bx, by)));
        Input.SetKey(KeyCode.Mouse0, false);
        Engine.Step();
    }

    static void Escape()
    {
        // The key is released without a further step, so the next Click's step is the frame that
        // sees the release.
        Input.SetKey(KeyCode.Escape, true);
        Engine.Step();
        Input.SetKey(KeyCode.Escape, false);
    }

    static PlaceUnit Placed(string id) => PlaceUnitManager.GetPlaceUnit(id);

    [Fact]
    public void ThePlacePanelListsTheLevelsOwnUnitsAClickPlacesOneAndTheListsMiniMapAndPackFollow()
    {
        OpenEditor("AG_EditPlace");
        Click("自制");
        Click("自制砖块");
        ClickGrid(3.3f, 2.0f);
        PlaceUnit pu = Placed("U1");
        Assert.Equal("AGEBlock", pu.UD.id);
        Assert.Equal(new Vector2(3.52f, 2.24f), pu.GetPos());
        Assert.Contains(pu.pud, LevelManager.CurrentLevel.ld.puda.pudArray);
        Assert.Contains(Object.FindObjectsOfType<Text>(), t => t.text == "自制砖块[1]");

        UI_MiniMap mm = Object.FindObjectOfType<UI_MiniMap>();
        // A pointer 80 pixels right of the minimap's centre should move the camera and the range
        // image as the asserts below state.
        mm.OnPointerDown(new PointerEventData(EventSystem.current) { position = mm.transform.position + new Vector3(80, 0) });
        Engine.Step();
        float w = Tool.CameraOrthographicSizeToWorldSize(mm.LevelCamera).x;
        Assert.Equal(3.2f + w / 4, Camera.main.transform.position.x, 2); // a quarter of the map right of its middle
        Assert.Equal(80f, mm.displayRangeImage.rectTransform.anchoredPosition.x, 2);

        Click("素材包");
        Click("EditPack");
        // Choosing the pack redraws the already placed unit F0 with the pack's sprite, whose rect
        // is 2 pixels wide.
        Assert.Equal(2f, Placed("F0").GetComponent<SpriteRenderer>().sprite.rect.width);
    }

    [Fact]
    public void NodesPlacedOnThePathLayerAndAltClicksChainThePathThatTheGearThenFollows()
    {
        OpenEditor("AG_EditPath");
        Click("特殊");
        Click("路径节点");
        // Picking the path node switches the editor to the Path layer.
        Assert.Equal("Path", GameEditor.Layer);
        // Each new node becomes the one the previous one points to, giving the chain G1 → U1 → U2.
        ClickGrid(3.3f, 3.3f);
        ClickGrid(5.5f, 3.7f);
        Assert.Equal("U1", UI_GameEditor.GetPointing(Placed("G1")).ID);
        Assert.Equal("U2", UI_GameEditor.GetPointing(Placed("U1")).ID);
        // With U2 selected, an Alt-click on U1's cell makes U2 point back to U1, closing the loop.
        Click("路径节点 U2");
        Input.SetKey(KeyCode.LeftAlt, true);
        ClickGrid(3.3f, 3.3f);
        Input.SetKey(KeyCode.LeftAlt, false);
        Assert.Equal("U1", UI_GameEditor.GetPointing(Placed("U2")).ID);

        Click("测试");
        Engine.Run(180);
        UnitManager um = UnitManager.GetInstance();
        PathNode n1 = um.GetUnit("U1").GetComponent<PathNode>(), n2 = um.GetUnit("U2").GetComponent<PathNode>();
        Assert.Same(n2, n1.Next);
        Assert.Same(n1, n2.Next);
        Assert.Equal(4.78f, um.GetUnit("G1").GetPos().x, 1); // at U2 after 2.56 s, then back towards U1
    }

    [Fact]
    public void ATestRunPlaysTheEditedLevelAndItsMenuAndWinPanelComeBackToTheEditorWithNothingSaved()
    {
        OpenEditor("AG_EditPlace");
        Click("自制");
        Click("自制砖块");
        ClickGrid(3.3f, 2.0f);
        // The test run plays the edited, unsaved level in Test mode, with the placed unit present.
        Click("测试");
        Engine.Run(60);
        Assert.Equal(GameLoadInfo.GameLoadMode.Test, Game.gli.loadMode);
        Assert.Equal("AGEBlock", UnitManager.GetInstance().GetUnit("U1").UD.id);

        Input.SetKey(KeyCode.Escape, true);
        Engine.Step();
        Input.SetKey(KeyCode.Escape, false);
        // Returning from the pause menu rebuilds the editor with U1 still placed.
        Click("返回编辑器");
        Engine.Run(10);
        Assert.True(Scene.IsEditorScene);
        Assert.NotNull(Placed("U1"));

        Click("测试");
        Engine.Run(60);
        Input.SetKey(KeyCode.D, true);
        Engine.Run(150);
        Input.SetKey(KeyCode.D, false);
        Engine.Run(30);
        // The win panel's Return also leads back to the editor.
        Object.FindObjectOfType<UI_WinPanel>().Return();
        Engine.Run(10);
        Assert.True(Scene.IsEditorScene);
        Assert.NotNull(Placed("U1"));
        // The level file is unchanged from the source, so neither test run nor either return wrote
        // the level.
        Assert.Equal(File.ReadAllText(Path.Combine(Harness.Data("AG_EditPlace"), "LevelDataArray.json")), File.ReadAllText(Path.Combine(level, "LevelDataArray.json")));
    }

    [Fact]
    public void PullAndTilePlaceOneUnitScaledOverTheDraggedCellsTileDrawsItTiled()
    {
        OpenEditor("AG_EditPlace");
        Click("障碍");
        Click("墙1");
        Click("拉升");
        // The drag covers a 3 by 2 block of cells. Pull makes one unit U1 and scales it by (3, 2),
        // as the asserts show, and no U3 exists.
        DragGrid(0.5f, 2.5f, 1.7f, 3.1f);
        Click("平铺");
        DragGrid(2.5f, 2.5f, 3.7f, 3.1f);
        PlaceUnit pull = Placed("U1"), tile = Placed("U2");
        Assert.Null(Placed("U3"));
        // Rounding to hundredths keeps float noise out of the compared position.
        Assert.Equal((0.96f, 2.56f), (Mathf.Round(pull.GetPos().x * 100) / 100, Mathf.Round(pull.GetPos().y * 100) / 100));
        Assert.Equal(new Vector2(3, 2), pull.pud.scale.ToVector2());
        Assert.Equal(new Vector2(3, 2), (Vector2)pull.transform.localScale);
        Assert.Equal((2.88f, 2.56f), (Mathf.Round(tile.GetPos().x * 100) / 100, Mathf.Round(tile.GetPos().y * 100) / 100));
        Assert.Equal(new Vector2(3, 2), tile.pud.scale.ToVector2());
        Assert.Equal(SpriteDrawMode.Tiled, tile.GetComponent<SpriteRenderer>().drawMode);
    }

    [Fact]
    public void PlayersAreMadeAtTheGameStartATestStartsAtTheTestStartContinuesWhereLeftAndEscapeLeavesTheEditor()
    {
        OpenEditor("AG_EditPlace");
        Click("特殊");
        Click("游戏起点");
        ClickGrid(3.6f, 1.7f);
        Click("测试起点");
        ClickGrid(4.2f, 1.0f);
        Click("测试");
        Engine.Run(10);
        // Ten frames into the test, the player's x is 3.52, the game start's cell.
        Assert.Equal(3.52f, Unit.GetPlayerUnit().GetPos().x, 2);
        Engine.Run(90);
        // By frame 100 the player stands at 4.16, the test start's cell.
        Assert.Equal(4.16f, Unit.GetPlayerUnit().GetPos().x, 2);
        Input.SetKey(KeyCode.A, true);
        Engine.Run(30);
        Input.SetKey(KeyCode.A, false);
        Engine.Run(30);
        // The position after walking left is where 继续测试 should resume.
        Vector2 left = Unit.GetPlayerUnit().GetPos();
        Escape();
        Click("返回编辑器");
        Engine.Run(10);

        Click("继续测试");
        Engine.Run(100);
        // Continuing puts the player back where the last run left it, not at the test start.
        Assert.Equal(left.x, Unit.GetPlayerUnit().GetPos().x, 2);
        Escape();
        Click("返回编辑器");
        Engine.Run(10);
        Assert.True(Scene.IsEditorScene);
        // From the editor, Escape and 返回主菜单 lead to the main menu.
        Escape();
        Click("返回主菜单");
        Engine.Run(10);
        Assert.True(Scene.IsMainMenuScene);
    }

    [Fact]
    public void OnAFreshHomeThePackPanelOpensAndListsNoPack()
    {
        // No pack is copied, so the panel can show only its fixed boxes.
        OpenEditor("AG_EditPlace", false);
        Click("素材包");
        UI_SelectBoxPanel sbp = Object.FindObjectOfType<UI_SelectBoxPanel>();
        Assert.Equal(new[] { "下载", "默认", "取消选择" }, sbp.GetComponentsInChildren<UI_SelectBox>().Select(sb => sb.GetComponentInChildren<Text>().text));
    }
}
