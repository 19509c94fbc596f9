/*
 * Drives the loading-screen scene: a character runs in place while copies of a spike slide toward
 * it from the right, and touching one makes it hop. Start shows a random tip and either builds the
 * running animation or, for short scene transitions, hides the character. FixedUpdate picks the
 * clip from the rigidbody's velocity, spawns a new spike after a random 1–2 second wait, and moves
 * every spike left.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LoadAnimation : MonoBehaviour {

    private UnitAnimation ani;
    private Rigidbody2D r2d;

    // 尖刺
    public GameObject spike;

    // 游戏角色动画
    public Sprite[] runAni;
    public Sprite[] jumpUpAni;
    public Sprite[] jumpFallAni;

    // 尖刺数组
    private List<GameObject> spikeList = new List<GameObject>();

    

    // 创建尖刺的等待时间
    private float createSpikeTime;
    /// <summary>
    /// Bounds of the random spawn interval in seconds; the float Random.Range can return either
    /// end.
    /// </summary>
    private float createSpikeTime_Min = 1.0f;
    private float createSpikeTime_Max = 2.0f;

    // 创建尖刺的等待时间记录
    private float createSpikeTime_ = 0.0f;

    // 加载信息
    public Text tipsText;
    private string[] tips = new string[] {"通了 <color=yellow>[Give Up]</color> 你就是个正式的萌新啦！",
                                          "你可以在 <color=yellow>[自定义游戏]</color> 里体验玩家自制关卡",
                                          "在设置里可以修改按键",
                                          "散人干不死！",
                                          "据说作者每次更新都会为 <color=yellow>[bug]</color> 添加一些兄弟姐妹",
                                          "其实作者也是个菜鸡",
                                          "输入 <color=yellow>[ly + 空格 + 内容]</color> 可以在关卡中进行留言"};
	// Use this for initialization
	void Start () {
        ani = GetComponent<UnitAnimation>();
        r2d = GetComponent<Rigidbody2D>();


        // Integer Random.Range excludes the maximum, so the index is always a valid position in
        // tips.
        tipsText.text = tips[Random.Range(0, tips.Length)];
        


        // 修改重力（提高跳跃高度，否则跳的太高关卡衔接时可能会产生bug）
        Physics2D.gravity = new Vector2(0, -9.8f);


        // 由于场景跳转太快，这里关闭动画的显示，避免动画突然出现
        if(Scene.goToTime_S <= 0.25f)
        {
            // ani sits on this same GameObject, so deactivating it also stops this component's
            // FixedUpdate and trigger callbacks. The preset spike then stays parked at x = 0 and
            // no new ones spawn.
            ani.gameObject.SetActive(false);
            spike.transform.position = new Vector2(0, spike.transform.position.y);
        }
        else
        {
            // 当场景跳转较慢时让游戏动画“跑”起来
            SetKidAnimation();
        }




        // 在 spikeList 添加预设中的尖刺
        spikeList.Add(spike);

        // 设置创建尖刺的随机时间
        createSpikeTime = Random.Range(createSpikeTime_Min, createSpikeTime_Max);
    }

    void FixedUpdate()
    {
      


        // 控制奔跑动画的播放
        string currentAniName = ani.GetCurrentAnimationName();
        string aniName = string.Empty;
        // Zero velocity means grounded and running; rising or falling selects the matching jump
        // clip.
        if (r2d.velocity == Vector2.zero)
        {
            // 在地上跑
            aniName = "MoveRight";
        }
        else if (r2d.velocity.y > 0)
        {
            aniName = "JumpUp";
        }
        else if (r2d.velocity.y < 0)
        {
            aniName = "JumpFall";
        }
        
        // Replaying only on a change keeps the clip from restarting every physics step.
        if(currentAniName != aniName)
        {
            ani.Play(aniName, true);
        }


        // 计算下一个 尖刺 的创建时间
        if (createSpikeTime_ < createSpikeTime)
        {
            // Example: with a 1.5 s target and a 0.02 s fixed step, a spike appears after 75
            // steps; then the timer resets and a new target is drawn.
            createSpikeTime_ += Time.fixedDeltaTime;

            if(createSpikeTime_ >= createSpikeTime)
            {
                // 创建 尖刺 
                GameObject c1 = Instantiate<GameObject>(spike);
                // New spikes always start at the fixed point (3, 0.19), whatever the preset's
                // position.
                c1.transform.position = new Vector3(3,0.19f);
                spikeList.Add(c1);

                // 重新计算下一个 尖刺 的创建时间
                createSpikeTime_ = 0;
                createSpikeTime = Random.Range(createSpikeTime_Min, createSpikeTime_Max);
            }
        }


        // 移动 尖刺
        for (int i = 0; i < spikeList.Count; i++)
        {
            // Every spike, the preset included, moves left at 2 units per second; spikes are not
            // removed from the list here.
            spikeList[i].transform.Translate(new Vector3(-2 * Time.fixedDeltaTime, 0, 0));
        }
    }

    void OnTriggerEnter2D(Collider2D c2d)
    {
        // A jump is allowed only while running, so a spike touched mid-air adds no second impulse.
        if (ani.GetCurrentAnimationName() != "MoveRight") return;

        r2d.AddForce(new Vector2(0, 4), ForceMode2D.Impulse);
    }

    /// <summary>
    /// 设置当前角色动画为KID
    /// </summary>
    private void SetKidAnimation()
    {
        List<AnimationInfoData> l = new List<AnimationInfoData>();
        AnimationInfoData aid;


        // The three clips come from the inspector sprite arrays; the jump clips have priority 2,
        // above the run clip's 1.
        aid = new AnimationInfoData();
        aid.name = "MoveRight";
        aid.SetSpriteArray(runAni);
        aid.priority = 1;
        aid.playTime = 0.30f;
        aid.tag = "Move";
        l.Add(aid);

        aid = new AnimationInfoData();
        aid.name = "JumpUp";
        aid.iconPath = new string[] { "SanRen_Jump1", "SanRen_Jump2" };
        aid.SetSpriteArray(jumpUpAni);
        aid.priority = 2;
        aid.playTime = 0.10f;
        aid.tag = "Jump";
        l.Add(aid);

        aid = new AnimationInfoData();
        aid.name = "JumpFall";
        aid.SetSpriteArray(jumpFallAni);
        aid.playTime = 0.10f;
        aid.priority = 2;
        aid.tag = "Jump";
        l.Add(aid);
        


        AnimationData ad = new AnimationData();
        ad.aidArray = l.ToArray();

        ani.SetAnimationData(ad);
    }




}
