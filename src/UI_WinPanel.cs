/*
 * Shows the end-of-level panel, forcing a pause while it is enabled and resuming on disable. Start
 * wires the buttons and decides whether the next-level button is offered. SetMinShowTime keeps
 * every button disabled until a countdown in Update runs out. From here the player can rate the
 * level through a UI_SelectBoxPanel, retry, go on to the next level (downloading it first if
 * needed), return to the game world or editor, or quit.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_WinPanel : MonoBehaviour {
  public Text labelText;
  public Text contentText;

  public GridLayoutGroup grid;

  public Button returnButton;
  public Button nextButton;

  public Button evaluateButton;
  public Button reButton;

  private float minShowTime;

  private bool isLike;
  private bool isDisLike;

  private bool isNextLevelStart;

  private GameData.NextGameInfo ngi;

  void Start() {
    returnButton.onClick.AddListener(Return);
    nextButton.onClick.AddListener(NextLevel);
    reButton.onClick.AddListener(ReLevel);
    evaluateButton.onClick.AddListener(OnClickEvaluateButton);
    SetEvaluateButton();

    // Next is hidden when there is no next game or GameWorld.levelReturnInfo is set. Otherwise it
    // is shown and gets focus.
    if (GameData.GetInstance().GetNextGameInfo(false) == null || GameWorld.levelReturnInfo != null) {
      nextButton.gameObject.SetActive(false);
    } else {
      nextButton.gameObject.SetActive(true);
      UI_NodeManager nm = GetComponent<UI_NodeManager>();
      if (nm) {
        nm.SetCurrentNode(nextButton.GetComponent<UI_Node>());
      }
    }
  }
  private void Update() {
    if (minShowTime > 0) {
      // Unscaled time keeps the countdown independent of Time.timeScale.
      minShowTime -= Time.unscaledDeltaTime;
      if (minShowTime <= 0) {
        SetMinShowTime(0);
      }
    }
  }
  public void SetMinShowTime(float time) {
    minShowTime = time;
    if (minShowTime <= 0) {
      returnButton.interactable = true;
      reButton.interactable = true;
      // Rating is allowed only for a signed-in user who is not the author of the current level.
      if (User.GetUserInfo() == null || GameData.GetInstance().gid.user == User.GetUserID()) {
        evaluateButton.interactable = false;
      } else {
        evaluateButton.interactable = true;
      }
      nextButton.interactable = true;
    } else {
      returnButton.interactable = false;
      reButton.interactable = false;
      evaluateButton.interactable = false;
      nextButton.interactable = false;
    }
  }
  private void OnEnable() {
    Game.Pause_Force();
    XTween xt = XTween.CreateUIScale(gameObject, 0.5f);
  }
  private void OnDisable() {
    Game.Recovery();
  }

  public static UI_WinPanel Create() {
    UI_WinPanel wp = OBJ.CreateUI("UI/Game/UI_WinPanel", null).GetComponent<UI_WinPanel>();
    return wp;
  }
  private void SetEvaluateButton() {
    evaluateButton.gameObject.SetActive(false);
    // The button stays hidden for Belvanex-path games, when no user is signed in, or when there is
    // no server game info. Otherwise it starts from the stored like and dislike state.
    if (!GameData.GetInstance().gid.IsBelvanexPath && User.GetUserInfo() != null) {
      ServerGameInfo sgi = GameData.GetInstance().GetServerGameInfo();
      if (sgi != null) {
        evaluateButton.gameObject.SetActive(true);
        isLike = sgi.isLike;
        isDisLike = sgi.isDisLike;
      }
    }
  }
  private void OnClickEvaluateButton() {
    UI_SelectBoxPanel pi = UI_SelectBoxPanel.Create("评价关卡");
    pi.E_OnSelect += OnClickEvaluateButtonEnd;
    UI_SelectBox sb = pi.Add("赞");
    if (isLike) {
      sb.SetTextColor(Color.blue);
    } else {
      sb.SetTextColor(Color.black);
    }
    sb = pi.Add("踩");
    if (isDisLike) {
      sb.SetTextColor(Color.red);
    } else {
      sb.SetTextColor(Color.black);
    }
    pi.AddCanacel();
  }
  private void OnClickEvaluateButtonEnd(UI_SelectBox sb) {
    JsonTI jti = new JsonTI();
    // Indexes follow the add order in OnClickEvaluateButton: 0 is like and 1 is dislike; the
    // cancel box never calls this. The matching local flag flips, and the request carries the game
    // id as label and the user id as content.
    if (sb.index == 0) {
      jti.type = "<Like>";
      isLike = !isLike;
    } else if (sb.index == 1) {
      jti.type = "<DisLike>";
      isDisLike = !isDisLike;
    }
    jti.label = GameData.GetInstance().gid.id;
    jti.content = User.GetUserInfo().id;
    ClientControl.Send(jti);
  }

  public void SetContent(string content) {
  }
  public UI_WinInfoFrame AddInfo(string content) {
    UI_WinInfoFrame wif = UI_WinInfoFrame.Create(grid.transform);
    wif.SetContent(content);
    return wif;
  }

  public void ReLevel() {
    UI_Confirmed.Create("再次挑战？", "确定要再次挑战吗？", ReLevel_);
  }
  private void ReLevel_() {
    Game.Restart();
  }
  public void NextLevel() {
    // Prevents the next level from starting twice once loading has begun.
    if (isNextLevelStart) {
      return;
    }
    if (ngi == null) {
      ngi = GameData.GetInstance().GetNextGameInfo(true);
    }
    if (ngi != null) {
      Debug.Log(ngi.gamePath);
      GameData gd = GameEditor.GameFileToGameData(ngi.gamePath);
      // If the level file is missing but an id is known, gameID is cleared before the download.
      // The retry from OnDownEnd then either loads the file or stops, and does not download again.
      if (gd == null && ngi.gameID != null) {
        string id = ngi.gameID;
        ngi.gameID = null;
        sdp = UI_ServerDownPanel.Create(id, ngi.gamePath, OnDownEnd);
      } else if (gd != null) {
        isNextLevelStart = true;
        GameArchiveArrayData gaa = GameArchiveArray.Load(gd);
        if (gaa == null) {
          gaa = GameArchiveArrayData.Create();
        }
        gd.gameArchiveDataArray = gaa;
        gd.gameArchiveIndex = 0;
        // The finished level's clearance is saved before the next level replaces the GameData
        // instance.
        GameWorld.SaveClearanceData(GameData.GetInstance(), ngi);
        GameData.SetInstance_NextGame(gd);
        // The flag is read before the scene load and written back after it, together with the
        // World load mode.
        bool useWorldItem = Game.gli.unUseWroldItem;
        Scene.LoadGameScene();
        Game.gli.loadMode = GameLoadInfo.GameLoadMode.World;
        Game.gli.unUseWroldItem = useWorldItem;
      }
    }
  }

  private UI_ServerDownPanel sdp;
  private void OnDownEnd(UI_ServerDownPanel sdp_) {
    if (sdp != null) {
      sdp.Close();
    }
    NextLevel();
  }

  public void Return() {
    // In multiplayer only this panel is removed. In test mode the editor reopens at the tested
    // level and camera position. Otherwise clearance is saved and the world is loaded when a
    // separate world exists, and the game quits if not.
    if (Game.IsMultiplayerModeRun()) {
      DestroyObject(gameObject);
    } else {
      if (Game.gli.loadMode == GameLoadInfo.GameLoadMode.Test) {
        GameEditor.useLevelId = LevelManager.CurrentLevel.ld.id;
        GameEditor.usePos = Camera.main.transform.position;
        Scene.LoadScene("GameEditor_", 0.01f);
      } else {
        if (GameWorld.gameWorldData != null && GameWorld.gameWorldData != GameData.GetInstance()) {
          GameWorld.SaveClearanceData(GameData.GetInstance(), ngi);

          GameWorld.ToGameWorld();
        } else {
          Game.Quit();
        }
      }
    }
  }
}
