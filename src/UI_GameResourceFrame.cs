/*
 * Shows one game resource as a value line, optionally followed by base and max values, next to
 * either an icon or a name. It pulses the value text when the resource changes. SetValue starts a
 * short scale animation, and Update writes the new text when that animation ends; when animation
 * is off, Update refreshes the text every frame. SetText skips work when value, max and base are
 * unchanged since its last write.
 */
using UnityEngine;
using UnityEngine.UI;
 #pragma warning disable 168
public class UI_GameResourceFrame :MonoBehaviour
{
	public GameResourceData grd;
	public Image image;
	public Text text;
	public Text nameText;

	AnimationCurve ac;
	float acTime = 0.5f;
	float acTime_ = 1;
	private float lastGrdValue = 0;
	private float lastGrdMaxValue = 0;
	private float lastGrdBaseValue = 0;
	private bool isInit = true;

	void Awake () 
	{
		ac = new AnimationCurve();
		// The scale curve is 1 at the start, peaks at 1.5 at 70% of the run and returns to 1 at
		// the end. With acTime 0.5 the pulse lasts half a second, and acTime_ at 1 means idle.
		ac.AddKey(0,1);
		ac.AddKey(0.7f,1.5f);
		ac.AddKey(1,1);
	}
	void Update () 
	{
		if(grd == null)
			return;
		if(!grd.useAnimation || isInit)
		{
			SetText();
			isInit = false;
			return;
		}
		if(acTime_<1)
		{
			acTime_+=Time.deltaTime/acTime;
			text.transform.localScale = new Vector3(ac.Evaluate(acTime_),ac.Evaluate(acTime_),ac.Evaluate(acTime_));
			if(acTime_>=1)
			{
				SetText();
			}
		}
		isInit = false;
	}
	public void SetValue()
	{
		//下一次修改时应满足下一次修改除此次修改之前已经完毕修改动画,应满足变化大于25%进行一次修改
		if(acTime_>=1||(acTime_<1&&acTime_>0.25f))
		{
			// A restart in the middle of a pulse writes the pending text first, so a change is not
			// skipped. Within the first 25% of a pulse the request is ignored.
			if(acTime_<1&&acTime_>0.25f)
			{
				SetText();
			}
			acTime_=0;

		}
	}
	public void SetText()
	{
		//如果数据一样，则不进行后续计算
		if(lastGrdValue == grd.value && lastGrdMaxValue == grd.maxValue && lastGrdBaseValue == grd.baseValue)
			return;
		lastGrdValue = grd.value;
		lastGrdMaxValue = grd.maxValue;
		lastGrdBaseValue = grd.baseValue;
		if(grd.valueText!=null)
		{
			text.text = grd.valueText;
		}
		else
		{
			if(grd.sm == GameResourceData.ShowMode.Common)
			{
				text.text = grd.value.ToString();
			}
			else
			{
				// Time mode shows minutes and seconds once the value reaches 60: 125 gives 2:5,
				// while 45 is shown as 45.
				int timer = (int)grd.value/60;
				if(timer<=0)
				{
					text.text = grd.value.ToString();
				}
				else
					text.text = timer+":"+(int)grd.value%60;
			}
		}
		if(grd.baseValue>0)
		{
			if(grd.sm == GameResourceData.ShowMode.Common)
			{
				text.text+=" / "+grd.baseValue;
			}
			else
			{
				int timer = (int)grd.baseValue/60;
				if(timer<=0)
				{
					text.text+=" / "+grd.baseValue;
				}
				else
					text.text+=" / "+timer+":"+(int)grd.baseValue%60;
			}
			if(grd.value>=grd.baseValue)
				text.color = grd.OverstepBaseValueColor;
			else
				text.color = grd.defaultColor;
		}
		if(grd.maxValue>0)
		{
			if(grd.sm == GameResourceData.ShowMode.Common)
			{
				text.text+=" / <color=red>"+grd.maxValue+"</color>";
			}
			else
			{
				int timer = (int)grd.maxValue/60;
				if(timer<=0)
				{
					text.text+=" / <color=red>"+grd.maxValue+"</color>";
				}
				else
					text.text+=" / <color=red>"+timer+":"+(int)grd.maxValue%60+"</color>";
			}
			// The max check runs after the base check, so its color wins when both apply.
			if((grd.value>=grd.maxValue&&!grd.canOverstepMaxValue) ||grd.value>grd.maxValue)//大于不加动画
				text.color = grd.OverstepMaxValueColor;
			else
				text.color = grd.defaultColor;
		}
	}
	public void SetIcon(Sprite sp)
	{
		image.sprite = sp;
	}
	public Sprite GetIcon()
	{
		return image.sprite;
	}
	public void SetName(string name)
	{
		nameText.text = name;
		//名字长度
		if(grd.useIcon == false)//不适用icon时，重置Text的坐标位置
		{
			// Without an icon, the name is sized to its text and the value is placed 11 units past
			// it.
			nameText.rectTransform.sizeDelta = new Vector2(nameText.preferredWidth,nameText.rectTransform.sizeDelta.y);
			text.rectTransform.anchoredPosition = new Vector2(nameText.preferredWidth+11,text.rectTransform.anchoredPosition.y);
		}
	}
	public void SetUseIcon(bool be)
	{
		nameText.gameObject.SetActive(!be);
		image.gameObject.SetActive(be);
	}
	public static UI_GameResourceFrame Create(GameResourceData grd,Transform parent)
	{
		
		UI_GameResourceFrame ui = OBJ.CreateUI("UI/UI_ResourceFrame",parent).GetComponent<UI_GameResourceFrame>();
		// grd must be assigned first, because SetName and SetText read it.
		ui.grd = grd;
		ui.SetIcon(grd.icon);
		ui.SetName(grd.name);
		ui.SetUseIcon(grd.useIcon);
		ui.SetText();
		return ui;
	}
}
