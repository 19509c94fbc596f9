/*
 * Builds game searches from editable rule rows and sends them to the server. SearchRules holds one
 * type, operator and value, plus label tables for menus. GameSearchInfo collects rules, routing
 * the sort key and the reverse flag into their own fields. GameSearch.Search stamps the user ID
 * and sends the info as a [GS] request. UI_GameSearchPanel creates editors for each rule and
 * writes edits straight back into the rule objects. On search, it copies rules with a non-empty
 * value into a new GameSearchInfo for the linked file panel, then locks the button for three
 * seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using System;

#pragma warning disable 168
public class SearchRules
{
	public string type;//要查找的类型
	public string op;//比较符
	public string value;//值的内容
	public bool isText;//判断是否纯文本（比如名字和作者）
	//下面是比较符号对应的中文
	[JsonIgnore]
	private static Dictionary<string,string> searchRulesTextDic = new Dictionary<string,string>
	{
		{"c","包含"},
		{"name","名字"},
		{"author","作者"},
		{"id","ID"},
		{"fans","粉丝数"},
		{"lc","点赞数"},
		{"dc","下载数"},
		{"cc","通关数"},
		{"ccr","通关率"},
		{"ta","平均时间"},
		{"da","平均死亡"},
		{"ct","创建时间"},
		{"ut","更新时间"},
		{"ss","排序方式"},
		{"useReverse","倒序"},
	};
	[JsonIgnore]
	public static Dictionary<string,string> operatorModeTextDic = new Dictionary<string,string>
	{
		{">",">"},
		{">=",">="},
		{"<","<"},
		{"<=","<="},
		{"=","="},
		{"!=","!="},
	};
	/// <summary>
	/// Reduced operator set offered for text rules: equal, not equal, and contains under key c.
	/// </summary>
	[JsonIgnore]
	public static Dictionary<string,string> operatorModeTextDic_Simplify = new Dictionary<string,string>
	{
		{"=","="},
		{"!=","!="},
		{"c","包含"},
	};
	//排序模式
	[JsonIgnore]
	public static Dictionary<string,string> sortModeTextDic = new Dictionary<string,string>
	{
		{"ct","创建时间"},
		{"ut","更新时间"},
		{"fans","粉丝数"},
		{"lc","点赞数"},
		{"dc","下载数"},
		{"cc","通关数"},
		{"ccr","通关率"},
		{"ta","平均时间"},
		{"da","平均死亡"},
		{"tag","标签"},
	};
	[JsonIgnore]
	public static Dictionary<string,string> sortModeTextDic_Local = new Dictionary<string,string>
	{
		{"ct","创建时间"},
		{"ut","更新时间"},
		{"name","名字"},
		{"author","作者"},
		{"id","ID"},
	};

	public SearchRules(){}
	public SearchRules(string type,string op=null,string value=null)
	{
		SetSearchRules(type,op,value);
	}
	public string GetTypeName()
	{
		return GetSearchRulesText(type);
	}
	public string GetOPName()
	{
		return GetSearchRulesText(op);
	}
	//设置搜索规则，值，和比较符
	public void SetSearchRules(string type,string op=null,string value=null)
	{
		// Only these types count as plain text. The flag selects the reduced operator menu, and it
		// selects the input-only row when no operator is given.
		if(type=="path"||type=="name"||type=="author"||type=="id")
		{
			isText = true;
		}
		this.type = type;
		this.op = op;
		this.value = value;
	}
	public void SetSearchRules(SearchRules sr)
	{
		if(sr!=null)
		{
			SetSearchRules(sr.type,sr.op,sr.value);
		}
	}
	//得到搜索规则的规则文本
	public string GetSearchRulesText(string key)
	{
		// Unknown keys come back unchanged, so an operator such as >= is shown as itself while c
		// shows the contains label.
		if(searchRulesTextDic.ContainsKey(key))
		{
			return searchRulesTextDic[key];
		}
		return key;
	}
}
#region GameSearchInfo
public class GameSearchInfo
{
	public List<SearchRules> srList;//搜索规则和对应值
	public string label;
	public string type;
	public int td;//差值模式
	public string ss;//排序方式
	public bool useReverse = true;
	public int index;
	public int count;
	public string userID;
	public void AddSearchRules(SearchRules sr)
	{
		if(sr == null)
			return;
		// The sort key and reverse flag are stored as fields rather than as list entries.
		if(sr.type == "ss")
		{
			ss = sr.value;
			return;
		}
		if(sr.type=="useReverse")
		{
			// Only the exact string True, as produced by bool.ToString, sets reverse; anything
			// else clears it.
			useReverse = (sr.value=="True")?true:false;
			return;
		}
		if(srList == null)
			srList = new List<SearchRules>();
		srList.Add(sr);
	}
}
#endregion
//搜索游戏
#region GameSearch
public class GameSearch
{
	//type搜索类型，名称，作者，ID；op比较符；value值
	//例如：名称 作者 ID 中包含XXX则抓下来
	//例如：发布时间之前XXX的抓下来
	//例如：粉丝数大于XXX发布时间大于XXX通关率大于XXX标签包含什么的抓下来

	/// <summary>
	/// 搜索游戏。游戏文件,作者,id,多重搜素务必通过搜素规律
	/// </summary>
	/// <param name="gsi">搜索信息</param>
	/// <param name="callback">回调函数</param>
	public static void Search(GameSearchInfo gsi,ClientControl.D_Callback_JTI callback)
	{
		// A null info returns before sending, so the callback is never invoked.
		if(gsi == null)
			return;
		JsonTI ti = new JsonTI();
		// The user ID is written into the caller's own info object before it is attached to the
		// request.
		gsi.userID = User.GetUserID();
		ti.gsi = gsi;
		ti.type = "[GS]";
		ClientControl.Send(ti,callback);
	}
}
#endregion
//搜索面板
#region UI_GameSearchPanel
public class UI_GameSearchPanel:MonoBehaviour
{
	public GridLayoutGroup grid;
	public Button searchButton;
	Text searchText;
	public Button addButton;
	GameSearchInfo gsi;
	float searchMinTime = 3;
	RectTransform rt;
	RectTransform gridRt;
	float searchMinTime_;
	UI_GameFielSelectPanel gfsp;//这个面板用于关联（搜索拿到的数据或显示在此界面）
	List<UI_EditFrame> efList = new List<UI_EditFrame>();//存储编辑框和按钮
	Vector2 lastGridRtSize;
	void Start()
	{
		rt = GetComponent<RectTransform>();
		gridRt = grid.GetComponent<RectTransform>();
		//搜索按键
		searchButton.onClick.AddListener(OnClickSearchButton);
		searchText = searchButton.GetComponentInChildren<Text>();
		//添加搜索规则的按键
		addButton.onClick.AddListener(OnClickAddButton);
		// Default rows are name and author as input-only fields, sort by update time, and reverse
		// order on.
		AddSearchRulesButton(new SearchRules("name"));
		AddSearchRulesButton(new SearchRules("author"));
		AddSearchRulesButton(new SearchRules("ss",null,"ut"));
		AddSearchRulesButton(new SearchRules("useReverse",null,"True"));
	}
	public static UI_GameSearchPanel Create(Transform parent,UI_GameFielSelectPanel gfsp=null)
	{
		UI_GameSearchPanel gsp = OBJ.CreateUI("UI/UI_GameSearchPanel",parent).GetComponent<UI_GameSearchPanel>();
		gsp.gfsp = gfsp;
		return gsp;
	}
	#region Normal
	public void Open()
	{
		gameObject.SetActive(true);
	}
	public void Close()
	{
		gameObject.SetActive(false);
	}
	void Update()
	{
		if(lastGridRtSize!=gridRt.sizeDelta)
		{
			lastGridRtSize = gridRt.sizeDelta;
			// Panel height tracks the grid height plus 100, checked each frame and applied only on
			// change.
			rt.sizeDelta = new Vector2(rt.sizeDelta.x,lastGridRtSize.y+100);
		}
		if(searchMinTime_>0)
		{
			searchMinTime_-=Time.deltaTime;
			if(searchMinTime_<=0)
			{
				searchButton.interactable = true;
				searchText.text = "查找";
			}
			else
			{
				// The countdown label truncates, so 2.7 seconds left shows 2; at zero the button
				// is re-enabled.
				searchText.text = "查找("+(int)searchMinTime_+")";
			}
		}
	}
	#endregion
	#region 添加搜索规则按键方法
	//添加搜索规则
	void OnClickAddButton()
	{
		// Conditions are offered from the sort-mode table, and each option's text value carries
		// the rule key.
		UI_SelectBoxPanel sbp = UI_SelectBoxPanel.Create("添加搜索条件");
		sbp.E_OnSelect = AddSearchCondition;
		foreach(string key in SearchRules.sortModeTextDic.Keys)
		{
			UI_SelectBox ui = sbp.Add(SearchRules.sortModeTextDic[key]);
			ui.SetTextValue(key);
		}
		sbp.AddCanacel();
	}
	void AddSearchCondition(UI_SelectBox sb)
	{
		string st = sb.GetTextValue();
		if(st!=null&&st.Length>0)
		{
			// The default operator depends on type: contains for text, at most for the time and
			// average fields, and at least for the rest. For example, fans starts as >=.
			if(st.Equals("name")||st.Equals("author")||st.Equals("id"))
			{
				AddSearchRulesButton(new SearchRules(st,"c"));
			}
			else if(st.Equals("ta")||st.Equals("da")||st.Equals("ct")||st.Equals("ut"))
			{
				AddSearchRulesButton(new SearchRules(st,"<="));
			}
			else
			{
				AddSearchRulesButton(new SearchRules(st,">="));
			}

		}
	}
	//根据搜索规则创建对应的编辑栏
	void AddSearchRulesButton(SearchRules sr)
	{
		// Each row nests every part under the previous one: title, optional operator button, input
		// field, then a clear or delete button. efList receives the input field, or the sort
		// button or reverse toggle. These are the nodes whose value is the SearchRules read at
		// search time.
		if(sr == null)
			return;
		if(sr.type == "ss")
		{
			UI_EditFrame sortFrame = UI_EditFrame.Create(grid.transform,sr.GetTypeName());
			sortFrame = UI_EditFrame.CreateButton(sortFrame.transform,sr.GetSearchRulesText(sr.value),OnClickSortButton);
			sortFrame.value = sr;
			efList.Add(sortFrame);
			return;
		}
		if(sr.type == "useReverse")
		{
			UI_EditFrame toggleFrame = UI_EditFrame.CreateToggle(grid.transform,sr.GetTypeName(),OnClickReverseToggle);
			toggleFrame.SetNodeOffset(new Vector2(38,0));
			// The toggle starts from the rule's string value; only True turns it on.
			toggleFrame.toggle.isOn = sr.value=="True";
			toggleFrame.value = sr;
			efList.Add(toggleFrame);
			return;
		}
		//纯文本且没有比较符时只显示输入框
		bool onlyInput = sr.isText && sr.op == null;
		UI_EditFrame titleFrame = UI_EditFrame.Create(grid.transform,sr.GetTypeName());
		UI_EditFrame node = null;
		if(!onlyInput)
		{
			node = UI_EditFrame.CreateButton(titleFrame.transform,sr.GetOPName(),OnClickOperatorButton);
			node.value = sr;
		}
		if(node == null)
			node = titleFrame;
		// The input field goes under the operator button when there is one, and under the title
		// otherwise.
		node = UI_EditFrame.CreateInputField(node.transform,string.Empty,OnInfoInputEnd,InputField.ContentType.Standard);
		if(onlyInput)
			node.SetInputFieldWidth(145);
		node.value = sr;
		node.inputField.placeholder.GetComponent<Text>().text = string.Empty;
		efList.Add(node);
		UI_EditFrame buttonFrame;
		// Both the clear and delete buttons point at the input field node, which holds the rule.
		if(onlyInput)
		{
			buttonFrame = UI_EditFrame.CreateButton(node.transform,"清空",OnClickClearButton);
			buttonFrame.value = node;
		}
		else
		{
			buttonFrame = UI_EditFrame.CreateButton(node.transform,"删除",OnClickRemoveButton);
			buttonFrame.value = node;
		}
	}
	//倒序开关
	void OnClickReverseToggle(UI_EditFrame ef)
	{
		SearchRules sr = (SearchRules)ef.value;
		if(sr!=null)
		{
			// Stores True or False as text, matching the string test in AddSearchRules.
			sr.value = ef.toggle.isOn.ToString();
			Debug.Log(sr.value);
		}
	}
	//排序By按钮
	void OnClickSortButton(UI_EditFrame ef)
	{
		SearchRules sr = (SearchRules)ef.value;
		if(sr!=null)
		{
			UI_SelectBoxPanel sbp = UI_SelectBoxPanel.Create("排序模式");
			//当按下设置横式规则时的回调。
			sbp.E_OnSelect = OnSetSortEnd;
			foreach(string key in SearchRules.sortModeTextDic.Keys)
			{
				UI_SelectBox ui = sbp.Add(SearchRules.sortModeTextDic[key]);
				ui.SetTextValue(key);
				// Each option carries the sort row's frame, so OnSetSortEnd knows which row to
				// update.
				ui.SetValue(ef);
			}
			sbp.AddCanacel();
		}
	}
	void OnSetSortEnd(UI_SelectBox sb)
	{
		if(sb.GetValue() is UI_EditFrame)
		{
			UI_EditFrame ui = (UI_EditFrame)sb.GetValue();
			if(ui.value is SearchRules)
			{
				ui.SetTextContent(sb.GetText());
				((SearchRules)ui.value).value = sb.GetTextValue();
			}
		}
	}
	//清空内部值
	void OnClickClearButton(UI_EditFrame ef)
	{
		// Clearing sets the rule's value to null, so the row is skipped at search time.
		if(ef.value is UI_EditFrame)
		{
			UI_EditFrame ui = (UI_EditFrame)ef.value;
			if(ui!=null&&ui.value is SearchRules)
			{
				ui.inputField.text = string.Empty;
				((SearchRules)ui.value).value = null;
			}
		}
	}
	//删除本栏搜索规则
	void OnClickRemoveButton(UI_EditFrame ef)
	{
		if(ef.value is UI_EditFrame)
		{
			UI_EditFrame ui = (UI_EditFrame)ef.value;
			efList.Remove(ui);
			// Two parents up from the input field is the row's title frame, given the nesting
			// built in AddSearchRulesButton, so the whole row is destroyed. Delete buttons exist
			// only on rows with an operator button, which is what makes that climb land on the
			// title.
			Destroy(ui.transform.parent.parent.gameObject);
		}
	}
	void OnClickOperatorButton(UI_EditFrame ef)
	{
		SearchRules sr = (SearchRules)ef.value;
		if(sr!=null)
		{
			UI_SelectBoxPanel sbp = UI_SelectBoxPanel.Create("比较符");
			sbp.E_OnSelect = OnSetOperatorEnd;
			// Text rules get only =, != and contains; numeric rules get the full comparison set.
			if(sr.isText)
			{
				foreach(string key in SearchRules.operatorModeTextDic_Simplify.Keys)
				{
					UI_SelectBox ui = sbp.Add(SearchRules.operatorModeTextDic_Simplify[key]);
					ui.SetTextValue(key);
					ui.SetValue(ef);
				}
			}
			else
			{
				foreach(string key in SearchRules.operatorModeTextDic.Keys)
				{
					UI_SelectBox ui = sbp.Add(SearchRules.operatorModeTextDic[key]);
					ui.SetTextValue(key);
					ui.SetValue(ef);
				}
			}
			sbp.AddCanacel();
		}
	}
	void OnSetOperatorEnd(UI_SelectBox sb)
	{
		if(sb.GetValue() is UI_EditFrame)
		{
			UI_EditFrame ui = (UI_EditFrame)sb.GetValue();
			if(ui.value is SearchRules)
			{
				ui.SetTextContent(sb.GetText());
				((SearchRules)ui.value).op = sb.GetTextValue();
			}
		}
	}
	void OnInfoInputEnd(UI_EditFrame ef)
	{
		if(ef.value is SearchRules)
		{
			SearchRules sr = (SearchRules)ef.value;
			// Typed text goes into the rule when editing ends. An emptied field leaves an empty
			// string, which the search also skips.
			sr.value = ef.inputField.text;
		}
	}
	#endregion
	//开始搜索
	void OnClickSearchButton()
	{
		//设置搜素信息
		gsi = new GameSearchInfo();
		//添加搜素信息
		for(int i=0;i<efList.Count;i++)
		{
			UI_EditFrame ue = efList[i];
			if(ue.value is SearchRules)
			{
				// Rules are added by reference, so the search info shares the same objects the
				// rows edit.
				SearchRules sr = (SearchRules)ue.value;
				if(sr.value!=null&&sr.value.Length>0)
					AddSearchRules(sr);
			}
		}
		SearchStart(gsi);
	}
	public void SearchStart(GameSearchInfo gsi)
	{
		// The three-second cooldown starts even when no file panel is linked; without one, nothing
		// else happens.
		searchMinTime_ = searchMinTime;
		searchButton.interactable = false;
		if(gfsp!=null)
			gfsp.Load_Find(new GameFileFindInfo(){gsi = gsi},0,-1);
	}
	void AddSearchRules(SearchRules sr)
	{
		// Requires gsi, which OnClickSearchButton creates fresh before its loop, so rules from an
		// earlier search do not carry over.
		if(sr == null||gsi ==null)
			return;
		if(sr.type == "ss")
		{
			gsi.ss = sr.value;
			return;
		}
		if(sr.type=="useReverse")
		{
			gsi.useReverse =(sr.value=="True"?true:false);
			return;
		}
		if(gsi.srList == null)
			gsi.srList = new List<SearchRules>();
		gsi.srList.Add(sr);
	}
}
#endregion
