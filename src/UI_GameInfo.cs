/*
 * Shows a single, lazily created popup describing one game file, with start and restart buttons.
 * Open loads the basic and extended info from the file, fills the texts and scales the popup in;
 * Close scales it out and deactivates it when the tween ends. While that close tween is pending,
 * Open and both buttons do nothing. Starting invokes De_OnStartGame, loads the file into GameData
 * and switches scene; restarting also clears the saved archive.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
#pragma warning disable 168
public class UI_GameInfo : UI_Root
{
	public Image icon;
	public Text gameName;
	public Text gameDescribe;
	public Button startButton;
	public Button restartButton;
	private string gamePath;
	//=========Global=========
	private static UI_GameInfo instance = null;
	private static bool isOpen = false;
	private XTween closeXT;
	//=========
	public delegate void D_OnStartGame();
	public D_OnStartGame De_OnStartGame;
	public static UI_GameInfo GetInstance()
	{
		//是否已有实例
		if(instance==null)
		{
			// Created with no parent on first access. The static Open, Set and Close members all
			// go through here, so any of them can create the popup.
			instance = OBJ.CreateUI("UI/UI_GameInfo",null).GetComponent<UI_GameInfo>();
		}
		return instance;
	}
	public override void OnAwake()
	{
		startButton.onClick.AddListener(StartGame);
		restartButton.onClick.AddListener(RestartGame);
	}
	public static bool IsOpen 
	{
		get 
		{
			return isOpen;
		}
	}
	void OnEnable()
	{
		isOpen = true;
	}
	void OnDisable()
	{
		isOpen = false;
	}
	//===============
	public override void RClose()
	{
		base.RClose();
		Close();
	}
	public static void Close()
	{
		GetInstance().closeXT = XTween.CreateUIScale_End(GetInstance().gameObject,0.5f);
		GetInstance().closeXT.E_OnRunEnd += GetInstance().Close_;
	}
	void Close_(XTween xt)
	{
		// Clearing the tween reference is what lets Open and the buttons respond again.
		closeXT = null;
		gameObject.SetActive(false);
	}
	public static void Open(string path)
	{
		GameInfoData gid = GameEditor.GameFileToData<GameInfoData>(path);
		ExtendedGameInfoData egid = GameEditor.GameFileToData<ExtendedGameInfoData>(path);
		Open(gid,egid);
	}
	public static void Open(GameInfoData gid,ExtendedGameInfoData egid)
	{
		if(GetInstance().closeXT != null)
			return;
		if(gid!=null)
		{
			Set(gid);
			// Without extended info, the icon, description and button labels keep whatever the
			// previous Open left.
			if(egid!=null)
				Set(egid);
			GetInstance().gameObject.SetActive(true);
			GetInstance().gamePath = gid.GetFileFullPath();
			XTween.CreateUIScale(GetInstance().gameObject,0.5f);//动画
		}
	}
	public static void Set(GameInfoData gid)
	{
		GetInstance().gameName.text = gid.name+" - [<color=#FF0033>"+gid.author+"</color>]";
	}
	public static void Set(ExtendedGameInfoData egid)
	{
		GetInstance().icon.sprite = SpriteManager.GetSprite(egid.iconPath);
		GetInstance().gameDescribe.text = egid.describe;
		// An existing archive for this id relabels the start button to continue and shows restart;
		// otherwise restart is hidden.
		if(GameArchive.ArchiveIsExists(egid.id))
		{
			GetInstance().startButton.GetComponentInChildren<Text>().text = "继续游戏";
			GetInstance().restartButton.gameObject.SetActive(true);
		}
		else
		{
			GetInstance().startButton.GetComponentInChildren<Text>().text = "开始游戏";
			GetInstance().restartButton.gameObject.SetActive(false);
		}
	}
	
	//================
	public void StartGame()
	{
		//只要是正在关闭就不能响应开始响应
		if(closeXT)
			return;
		if(De_OnStartGame!=null)
		{
			De_OnStartGame();
		}
		//将游戏数据写入GameData中
		GameData.SetInstance(GameEditor.GameFileToGameData(gamePath));
		//跳转在公示中
		Scene.LoadGameScene();
	}
	/// <summary>
	/// GameData is set before the archive is cleared because Clear is given that newly set
	/// instance.
	/// </summary>
	public void RestartGame()
	{
		//只要是正在关闭就不能响应开始响应
		if(closeXT)
			return;
		if(De_OnStartGame!=null)
		{
			De_OnStartGame();
		}
		//将游戏数据写入GameData中
		GameData.SetInstance(GameEditor.GameFileToGameData(gamePath));
		//清除档案
		GameArchive.Clear(GameData.GetInstance());
		//跳转在公示中
		Scene.LoadGameScene();
	}
}
