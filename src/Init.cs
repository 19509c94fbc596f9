/*
 * On Awake it ensures the XTouch instance exists and calls IO.GetAllGameDirectory with null
 * arguments; OnSetTriggerEnd overwrites slot 0 of GameData's trigger array.
 */
using UnityEngine;

public class Init : MonoBehaviour {

	void Awake () {
        XTouch.GetInstance();

        IO.GetAllGameDirectory(null, null);
    }
	
	void Start () {
        
    }

    void Update () {



    }
    
    /// <summary>
    /// 读档点委托
    /// </summary>
    /// <param name="td">一个读档点触发数据</param>
    void OnSetTriggerEnd(TriggerData td)
    {
        GameData gd = GameData.GetInstance();
        gd.tda.tdArray[0] = td;
    }
    
}
