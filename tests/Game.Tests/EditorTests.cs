using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The level editor (issue 15) on the levels of Data/AG_Edit*, opened after the main menu as the game hall's
/// 编辑关卡 opens it (GameEditor.loadFilePath, Scene.ToEditorScene).
/// </summary>
public class EditorTests
{
    static string level;

    static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
        foreach (string d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
    }

    static void OpenEditor(string name)
    {
        string files = Path.Combine(Harness.Fresh(), "GameFile");
        level = Path.Combine(files, "我的游戏", name);
        Copy(Harness.Data(name), level);
        Copy(Harness.Data("AG_EditPack"), Path.Combine(files, "素材包", "AG_EditPack"));
        Scene.LoadScene("MainMenu", 0);
        Engine.Run(5);
        GameEditor.loadFilePath = level;
        Scene.ToEditorScene();
        Engine.Run(10);
    }

    static void Click(string text)
    {
        Object.FindObjectsOfType<Text>().First(t => t.text == text).GetComponentInParent<Button>().onClick.Invoke();
        Engine.Step();
    }

    /// <summary>A click of the left button on that point of the level.</summary>
    static void ClickGrid(float x, float y)
    {
        Input.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(x, y)));
        Input.SetKey(KeyCode.Mouse0, true);
        Engine.Step();
        Input.SetKey(KeyCode.Mouse0, false);
        Engine.Step();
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
        mm.OnPointerDown(new PointerEventData(EventSystem.current) { position = mm.transform.position + new Vector3(80, 0) });
        Engine.Step();
        float w = Tool.CameraOrthographicSizeToWorldSize(mm.LevelCamera).x;
        Assert.Equal(3.2f + w / 4, Camera.main.transform.position.x, 2); // a quarter of the map right of its middle
        Assert.Equal(80f, mm.displayRangeImage.rectTransform.anchoredPosition.x, 2);

        Click("素材包");
        Click("EditPack");
        Assert.Equal(2f, Placed("F0").GetComponent<SpriteRenderer>().sprite.rect.width);
    }

    [Fact]
    public void NodesPlacedOnThePathLayerAndAltClicksChainThePathThatTheGearThenFollows()
    {
        OpenEditor("AG_EditPath");
        Click("特殊");
        Click("路径节点");
        Assert.Equal("Path", GameEditor.Layer);
        ClickGrid(3.3f, 3.3f);
        ClickGrid(5.5f, 3.7f);
        Assert.Equal("U1", UI_GameEditor.GetPointing(Placed("G1")).ID);
        Assert.Equal("U2", UI_GameEditor.GetPointing(Placed("U1")).ID);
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
        Click("测试");
        Engine.Run(60);
        Assert.Equal(GameLoadInfo.GameLoadMode.Test, Game.gli.loadMode);
        Assert.Equal("AGEBlock", UnitManager.GetInstance().GetUnit("U1").UD.id);

        Input.SetKey(KeyCode.Escape, true);
        Engine.Step();
        Input.SetKey(KeyCode.Escape, false);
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
        Object.FindObjectOfType<UI_WinPanel>().Return();
        Engine.Run(10);
        Assert.True(Scene.IsEditorScene);
        Assert.NotNull(Placed("U1"));
        Assert.Equal(File.ReadAllText(Path.Combine(Harness.Data("AG_EditPlace"), "LevelDataArray.json")), File.ReadAllText(Path.Combine(level, "LevelDataArray.json")));
    }
}
