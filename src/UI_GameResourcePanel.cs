/*
 * Keeps one UI_GameResourceFrame per game resource in a grid, following the add, revise and delete
 * events of GameResourceManager from Awake on. Frames are matched to events by reference to their
 * GameResourceData.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable 168
public class UI_GameResourcePanel : MonoBehaviour
{
	public GridLayoutGroup grid;
	List<UI_GameResourceFrame> list = new List<UI_GameResourceFrame>();
	void Awake()
	{
		GameResourceManager.GetInstance().E_AddGameResourceData += OnAddGameResourceData;
		GameResourceManager.GetInstance().E_ReviseGameResource += OnReviseGameResource;
		GameResourceManager.GetInstance().E_DeleteGameResource += OnDeleteGameResource;
	}
	/// <summary>
	/// 设置资源条是否可见
	/// </summary>
	/// <param name="grf">Grf.</param>
	void SetGameResourceFrameActive(UI_GameResourceFrame grf)
	{
		if(grf == null)
			return;
		GameResourceData grd = grf.grd;
		if(grd == null)
			return;
		// A frame is hidden while its value is 0 and there is no positive base value. Revisions
		// re-run this check, so a hidden frame reappears when either value changes.
		if(grd.value == 0&& grd.baseValue<=0)
		{
			grf.gameObject.SetActive(false);
		}
		else
		{
			grf.gameObject.SetActive(true);
		}
	}
	void OnAddGameResourceData(GameResourceData grd)
	{
		UI_GameResourceFrame grf = UI_GameResourceFrame.Create(grd,grid.transform);
		//创建时设置是否活动，方便失活后数值改变无法响应
		SetGameResourceFrameActive(grf);
		list.Add(grf);
	}
	void OnReviseGameResource(GameResourceData grd)
	{
		for(int i=0;i<list.Count;i++)
		{
			// There is no break here, so every frame bound to this data is updated; delete removes
			// only the first match.
			if(list[i].grd == grd)
			{
				SetGameResourceFrameActive(list[i]);
				list[i].SetValue();
				list[i].SetIcon(grd.icon);
			}
		}
	}
	void OnDeleteGameResource(GameResourceData grd)
	{
		for(int i=0;i<list.Count;i++)
		{
			if(list[i].grd == grd)
			{
				Destroy(list[i].gameObject);
				list.RemoveAt(i);
				break;
			}
		}
	}
}
