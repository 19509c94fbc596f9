/*
 * Shows one row of a game-file list with file, game and author text columns, and reads a
 * difficulty from the base class's obj when that holds a GameInfoData. Create instantiates the
 * prefab and passes the name to Set. OnUpdate re-splits the column widths whenever the row is
 * resized, and a key selection is handled like a click.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
#pragma warning disable 168
public class UI_GameFileSelectFrame:UI_SelectFrame
{
	public Text fileNameText; //FileName
	public Text gameNameText; //GameName
	public Text authorNameText; //Author
	public GameFileInfo gfi = null;
	public float totalDays;
	private RectTransform rt;
	private Vector2 size;
	public string rla; //roleListAlias,权限指令
	private string fileName;

	public static UI_GameFileSelectFrame Create(string name,Transform parent)
	{	
		UI_GameFileSelectFrame ui = OBJ.CreateUI("UI/Game/GameFileSelectFrame",parent).GetComponent<UI_GameFileSelectFrame>();
		ui.Set(name);
		return ui;
	}
	public override void OnAwake()
	{
		base.OnAwake();
		rt = GetComponent<RectTransform>();
	}
	public override void OnUpdate()
	{
		base.OnUpdate();
		// Runs only on a size change. Afterwards size is reset to the true sizeDelta, so the next
		// frame compares against the real size and not the adjusted width.
		if(size!=rt.sizeDelta)
		{
			size = rt.sizeDelta;
			// Example: a width of 600 with the file column at x 10 and the author column at x 400
			// gives 990, so each column is set to about 326.7.
			size.x = size.x-fileNameText.rectTransform.anchoredPosition.x+authorNameText.rectTransform.anchoredPosition.x;
			fileNameText.rectTransform.sizeDelta = new Vector2(size.x*0.33f,fileNameText.rectTransform.sizeDelta.y);
			gameNameText.rectTransform.sizeDelta = new Vector2(size.x*0.33f,gameNameText.rectTransform.sizeDelta.y);
			authorNameText.rectTransform.sizeDelta = new Vector2(size.x*0.33f,authorNameText.rectTransform.sizeDelta.y);
			size = rt.sizeDelta;
		}
	}
	/// <summary>
	/// 得到该文件的游戏难易度,如果没有的话返回Null。
	/// OBJ CreateFunction_Plane得到该文件对象后使用。
	/// </summary>
	/// <returns>The game difficulty.</returns>
	public string GetGameDifficulty()
	{
		if(obj is GameInfoData)
		{
			GameInfoData gid = (GameInfoData)obj;
			return gid.gd;
		}
		return null;
	}
	public void SetSortText(string text)
	{
		// Writes only the visible first column; GetFileName still returns whatever SetFileName
		// stored.
		fileNameText.text = text;
	}
	public void SetFileName(string value)
	{
		fileName = value;
	}
	public string GetFileName()
	{
		return fileName;
	}
	public string GetAuthorName()
	{
		return authorNameText.text;
	}
	public string GetGameName()
	{
		return gameNameText.text;
	}
	public override void OnUseKeySelectNode(UI_Node n)
	{
		OnClick();
	}
}
