using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 场景
/// Loads the game's scenes by name: "MainMenu" (the main menu), "Game" (a level being played) and
/// "GameEditor_" (the level editor). A load is deferred to the end of the frame (after the delay, in
/// real time, during which the loading scene "Load" shows), so the caller can still set what the new
/// scene reads (Game.gli). Then every root object that DontDestroyOnLoad does not keep is destroyed at
/// once (the old Game's OnDisable runs first), the
/// new scene's root objects are made in code as the scene held them, ES_OnLoadSceneEnd is raised, and
/// in the game scene the game is started (Game.GameStart).
/// </summary>
public static class Scene
{
    public const string MainMenuScene = "MainMenu";
    public const string GameScene = "Game";
    public const string EditorScene = "GameEditor_";
    public const string LoadingScene = "Load";

    /// <summary>
    /// What a load of the game scene takes along: the game data that becomes GameData's instance when
    /// the scene is made (none keeps the current one).
    /// </summary>
    public class GameSceneLoadInfo
    {
        public GameData gameGD;
    }

    /// <summary>
    /// Raised when a scene has been made (after its objects' Awake, before the game starts).
    /// </summary>
    public static event Data.D_Void ES_OnLoadSceneEnd;

    /// <summary>
    /// The delay (seconds) of the last scene change asked for.
    /// </summary>
    public static float goToTime_S = 0f;

    static string currentScene;
    static string loadingScene;
    static GameSceneLoadInfo loadingInfo;
    static SceneLoader loader;

    public static bool IsGameScene
    {
        get { return currentScene == GameScene; }
    }

    public static bool IsMainMenuScene
    {
        get { return currentScene == MainMenuScene; }
    }

    public static bool IsEditorScene
    {
        get { return currentScene == EditorScene; }
    }

    /// <summary>
    /// A scene change has been asked for and has not happened yet.
    /// </summary>
    public static bool IsLoadScene
    {
        get { return loadingScene != null; }
    }

    /// <summary>
    /// Loads the scene of that name after delay seconds (at the end of that frame). A later call before
    /// it happens replaces it.
    /// </summary>
    public static void LoadScene(string name, float delay = 0f)
    {
        Load(name, delay, null);
    }

    /// <summary>
    /// Loads the game scene at the end of the frame. The returned info's gameGD (or gd, when it is game
    /// data) becomes GameData's instance when the scene is made.
    /// </summary>
    public static GameSceneLoadInfo LoadGameScene(object gd = null)
    {
        GameSceneLoadInfo info = new GameSceneLoadInfo();
        info.gameGD = gd as GameData;
        Load(GameScene, 0f, info);
        return info;
    }

    /// <summary>
    /// Opens the level editor (GameEditor.loadFilePath names the game to edit).
    /// </summary>
    public static void ToEditorScene()
    {
        LoadScene(EditorScene, 0.01f);
    }

    static void Load(string name, float delay, GameSceneLoadInfo info)
    {
        if (name == null)
        {
            return;
        }
        if (!loader)
        {
            GameObject go = new GameObject("Scene");
            UnityEngine.Object.DontDestroyOnLoad(go);
            loader = go.AddComponent<SceneLoader>();
        }
        loadingScene = name;
        loadingInfo = info;
        goToTime_S = delay;
        loader.StopAllCoroutines();
        loader.StartCoroutine(loader.Load(name, delay, info));
    }

    /// <summary>
    /// Runs the deferred loads (kept over scene changes).
    /// </summary>
    class SceneLoader : MonoBehaviour
    {
        public IEnumerator Load(string name, float delay, GameSceneLoadInfo info)
        {
            if (delay > 0)
            {
                // The loading scene (LoadAnimation) takes the old scene's place for the delay.
                yield return new WaitForEndOfFrame();
                Switch(LoadingScene, null);
                yield return new WaitForSecondsRealtime(delay);
            }
            yield return new WaitForEndOfFrame();
            Switch(name, info);
        }
    }

    static void Switch(string name, GameSceneLoadInfo info)
    {
        // The old scene ends: its Game saves and lets go of its instance before the new one wakes.
        // What its objects make while they go (a timer, a box) goes with them.
        for (int pass = 0; pass < 3; pass++)
        {
            GameObject[] roots = UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects();
            if (roots.Length == 0)
            {
                break;
            }
            foreach (GameObject go in roots)
            {
                if (go)
                {
                    UnityEngine.Object.DestroyImmediate(go);
                }
            }
        }
        Game.E_GameStart_Delay -= OnGameStartDelay;

        currentScene = name;
        Time.timeScale = 1;
        if (info != null && info.gameGD != null)
        {
            GameData.SetInstance(info.gameGD);
        }

        try
        {
            if (name == MainMenuScene)
            {
                CreateMainMenuScene();
            }
            else if (name == GameScene)
            {
                CreateGameScene();
            }
            else if (name == EditorScene)
            {
                CreateEditorScene();
            }
            else if (name == LoadingScene)
            {
                CreateLoadingScene();
            }
            else
            {
                Debug.LogError("没有这个场景：" + name);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        if (loadingScene == name && loadingInfo == info)
        {
            loadingScene = null;
            loadingInfo = null;
        }

        if (ES_OnLoadSceneEnd != null)
        {
            ES_OnLoadSceneEnd();
        }

        if (name == GameScene && Game.GetInstance() != null)
        {
            Game.E_GameStart_Delay += OnGameStartDelay;
            Game.GetInstance().GameStart();
        }
    }

    #region 场景内容

    /// <summary>
    /// A root object made inactive, so its components are wired before they wake (as a scene holds them).
    /// </summary>
    static GameObject CreateRoot(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    static Camera CreateCamera(float size)
    {
        GameObject go = CreateRoot("Main Camera");
        go.tag = "MainCamera";
        go.transform.position = new Vector3(0, 0, -10);
        Camera cam = go.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = size;
        return cam;
    }

    static GameObject CreateCanvas(string name)
    {
        GameObject go = CreateRoot(name);
        go.AddComponent<Canvas>();
        return go;
    }

    static void CreateEventSystem()
    {
        CreateRoot("EventSystem").AddComponent<EventSystem>().gameObject.SetActive(true);
    }

    /// <summary>
    /// 主菜单: the start-up scan (Init), a camera, the menu (view UI/UI_MainMenu) on a canvas with the game
    /// hall (view UI/UI_GameHall) it opens and the account panel, and the event system.
    /// </summary>
    static void CreateMainMenuScene()
    {
        CreateRoot("Init").AddComponent<Init>().gameObject.SetActive(true);
        // The saved settings take effect (the FPS display, the frame rate limit) as when they are saved.
        ExtendedSetInfoData.Save();
        CreateCamera(GameCamera.DefaultOrthographicSize).gameObject.SetActive(true);
        GameObject canvas = CreateCanvas("Canvas");
        canvas.SetActive(true);
        CreateEventSystem();

        GameObject mmGO = OBJ.CreateUI("UI/UI_MainMenu", canvas.transform);
        UI_MainMenu mm = mmGO.GetComponent<UI_MainMenu>();
        GameObject ghGO = OBJ.CreateUI("UI/UI_GameHall", mmGO.transform);
        if (ghGO != null)
        {
            mm.gh = ghGO.GetComponent<UI_GameHall>();
            if (mm.net != null)
            {
                mm.net.gh = mm.gh;
            }
        }
        // The account panel (view UI/UI_UserPanel), which opens the player's levels in the hall.
        GameObject upGO = OBJ.CreateUI("UI/UI_UserPanel", mmGO.transform);
        if (upGO != null)
        {
            upGO.GetComponent<UI_UserPanel>().gameHall = mm.gh;
        }
    }

    /// <summary>
    /// 游戏场景: the Game with its GameTime, the camera that follows the players (GameCamera), a canvas for
    /// the game's UI with its resource panel, the event system, touch input and, on a phone, the on-screen
    /// keys. The game starts once they are made.
    /// </summary>
    static void CreateGameScene()
    {
        GameObject gameGO = CreateRoot("Game");
        Game game = gameGO.AddComponent<Game>();
        game.gameTime = gameGO.AddComponent<GameTime>();
        gameGO.SetActive(true);

        Camera cam = CreateCamera(GameCamera.DefaultOrthographicSize);
        cam.gameObject.AddComponent<GameCamera>();
        cam.gameObject.SetActive(true);

        GameObject canvas = CreateCanvas("Canvas");
        // The HUD's resource counters, listening before the game adds its resources.
        GameObject grp = new GameObject("UI_GameResourcePanel");
        grp.transform.SetParent(canvas.transform);
        grp.AddComponent<UI_GameResourcePanel>().grid = grp.AddComponent<UnityEngine.UI.GridLayoutGroup>();
        canvas.SetActive(true);
        CreateEventSystem();
        // Touches reach the units and the touch triggers; on a phone the on-screen keys play.
        XTouch.GetInstance();
        if (Data.GamePlatform == GamePlatform.Phone)
        {
            UI_VirtualKeyManager.Create(false);
        }
    }

    /// <summary>
    /// 加载场景: a camera, the tip (LoadAnimation.tipsText) on a canvas, the ground, the spike and the running
    /// character (LoadAnimation with its UnitAnimation, body and collider).
    /// </summary>
    static void CreateLoadingScene()
    {
        CreateCamera(GameCamera.DefaultOrthographicSize).gameObject.SetActive(true);
        GameObject canvas = CreateCanvas("Canvas");
        UnityEngine.UI.Text tips = new GameObject("TipsText").AddComponent<UnityEngine.UI.Text>();
        tips.transform.SetParent(canvas.transform);
        canvas.SetActive(true);
        GameObject ground = CreateRoot("Ground");
        ground.transform.position = new Vector3(0, -0.5f, 0);
        ground.AddComponent<BoxCollider2D>().size = new Vector2(10, 1);
        ground.SetActive(true);
        GameObject spike = CreateRoot("Spike");
        spike.transform.position = new Vector3(3, 0.19f, 0);
        spike.AddComponent<BoxCollider2D>().isTrigger = true;
        spike.SetActive(true);
        GameObject kid = CreateRoot("LoadAnimation");
        kid.transform.position = new Vector3(0, 0.5f, 0);
        kid.AddComponent<UnitAnimation>();
        kid.AddComponent<Rigidbody2D>();
        kid.AddComponent<BoxCollider2D>();
        LoadAnimation la = kid.AddComponent<LoadAnimation>();
        la.spike = spike;
        la.tipsText = tips;
        kid.SetActive(true);
    }

    /// <summary>
    /// 编辑器场景: the editor's camera (EditorControl), the camera over the whole level that the mini map
    /// shows, the mark that follows the pointer on the grid, the event system and, on an overlay canvas
    /// (centred on the screen), the editor's UI (view UI/GameEditor/UI_GameEditor).
    /// </summary>
    static void CreateEditorScene()
    {
        Camera cam = CreateCamera(GameCamera.DefaultOrthographicSize);
        cam.gameObject.AddComponent<EditorControl>();
        cam.gameObject.SetActive(true);
        Camera levelCam = CreateRoot("LevelCamera").AddComponent<Camera>();
        levelCam.gameObject.SetActive(true);
        CreateRoot("Cursor").AddComponent<FollowTouchMove>().gameObject.AddComponent<SpriteRenderer>().gameObject.SetActive(true);
        CreateEventSystem();

        GameObject canvas = CreateCanvas("Canvas");
        canvas.transform.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0);
        canvas.SetActive(true);
        UI_MiniMap mm = OBJ.CreateUI("UI/GameEditor/UI_GameEditor", canvas.transform).GetComponentInChildren<UI_MiniMap>();
        mm.WorldCamera = cam;
        mm.LevelCamera = levelCam;
    }

    #endregion

    /// <summary>
    /// When the game has started and no trigger of the game makes the players' characters (the trigger
    /// function SystemFunction.CreatePlayerUnit), they are made here, as that trigger would on the start.
    /// </summary>
    static void OnGameStartDelay()
    {
        Game.E_GameStart_Delay -= OnGameStartDelay;
        Game game = Game.GetInstance();
        GameData gd = GameData.GetInstance();
        if (game == null || gd == null || !IsGameScene)
        {
            return;
        }
        if (TriggerCreatesPlayerUnit(gd) || Unit.GetPlayerUnit() != null)
        {
            return;
        }
        game.CreatePlayerUnit();
    }

    /// <summary>
    /// Whether a trigger of the game calls SystemFunction.CreatePlayerUnit (looked for in the triggers'
    /// data as the game file keeps it).
    /// </summary>
    static bool TriggerCreatesPlayerUnit(GameData gd)
    {
        if (gd.tda == null)
        {
            return false;
        }
        try
        {
            string json = XJson.ToJson(gd.tda);
            return json != null && json.Contains("SystemFunction.CreatePlayerUnit");
        }
        catch (Exception e)
        {
            Debug.LogError("读取触发器失败：" + e.Message);
            return false;
        }
    }
}
