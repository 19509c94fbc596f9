/*
 * Keeps the catalogue of player skins in a lazily created singleton that survives scene loads. The
 * first GetInstance call builds the component and runs Load. Load fills gsList with fixed entries,
 * then restores the last chosen skin and each skin's saved colour from InternalData.
 * SetCurrentGameSkin writes the choice back to the same store. Load_Server later flags some skins
 * as activated based on the logged-in account ID. The character animation set through
 * SetCharacterAnimationData is held separately from the chosen skin.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameSkinManager : MonoBehaviour {

    /// <summary>
    /// A snapshot of a skin holding only its name and colour, used as the value stored in
    /// InternalData.
    /// </summary>
    public class GameSkinData
    {
        public string name;             // 名字
        public ColorData color;         // 颜色信息

        public GameSkinData()
        {

        }

        public static GameSkinData Create(GameSkin gs)
        {
            GameSkinData r = new GameSkinData();

            r.name = gs.name;

            // 颜色信息
            if (gs.color != default(Color))
            {
                // A colour equal to default(Color), which SetColor uses for white, is stored as a
                // null colour, so Load skips restoring it.
                r.color = ColorData.Create(gs.color);
            }
            else
            {
                r.color = null;
            }


            return r;
        }


    }

    /// <summary>
    /// Runtime description of one skin. ad supplies its sprite and animation; the default entry has
    /// no ad, so GetSprite returns null and SetColor does nothing for it.
    /// </summary>
    public class GameSkin
    {
        public delegate bool D_UC();    // 获取解锁状态委托


        public string name = null;      // 名字
        public string text = null;      // 描述
        public AnimationData ad = null; // 动画数据

        public Color color;             // 颜色

        public int al = 0;              // 动画层  

        public string ucTest = null;    // 玩家可见的解锁条件描述
        public D_UC uc = null;          // 解锁条件（为空时表示默认解锁,该条件为实时解锁）
        public bool useColor = false;   // 是否允许图片变色处理

        public bool isActivate;         // 是否为特殊皮肤
        public bool isHide;             // 皮肤介绍是否隐藏实际皮肤名字 (即对某些未拥有玩家隐藏)


        public GameSkin()
        {
            
        }

        /// <summary>
        /// 获取皮肤图标
        /// </summary>
        /// <returns>The sprite.</returns>
        public Sprite GetSprite()
        {
            if(ad != null)
            {
                return ad.GetSprite();
            }

            return null;
        }

        /// <summary>
        /// 设置皮肤颜色
        /// </summary>
        /// <param name="c">颜色.</param>
        public void SetColor(Color c)
        {
            // Without animation data the colour is not stored at all, so a saved colour for such a
            // skin is dropped.
            if (ad == null) return;

            // 如果是白色则设置颜色为默认颜色(即传入值为空)
            if(c == Color.white)
            {
                // Example: SetColor(Color.white) stores (0,0,0,0) and passes that same value to
                // ad.color; any other colour passes through unchanged.
                color = default(Color);
            }
            else
            {
                color = c;
            }



            ad.color = color;
        }


    }


    private static GameSkinManager instance;
    private GameSkin gs;                            // 当前皮肤信息

    /// <summary>
    /// Static, so the server pass runs at most once per process even across instances.
    /// </summary>
    private static bool isLoadEnd_Server = false;   // 是否已经加载过服务器皮肤

    /// <summary>
    /// The insertion order in Load is the order callers see through GSList.
    /// </summary>
    private List<GameSkin> gsList = new List<GameSkin>();

    private AnimationData characterAnimationData = null;        // 角色当前指定的动画数据

    public List<GameSkin> GSList
    {
        get
        {
            return gsList;
        }
    }

    /// <summary>
    /// 加载服务器账号的皮肤相关信息
    /// </summary>
    public bool Load_Server()
    {
        if (isLoadEnd_Server) return false;
        if (User.GetUserInfo() == null) return false;

        // The flag is raised only after user info exists, so a call made before login returns
        // false and can be retried later.
        isLoadEnd_Server = true;

        // IDs with the S_ prefix activate the robot skin; one specific ID also activates the
        // cat-ear skin.
        if(User.GetUserID() != null && User.GetUserID().StartsWith("S_"))
        {
            GameSkin gs = GetGameSkin("小机器人");
            if(gs != null)
            {
                gs.isActivate = true;
            }


            if(User.GetUserID().Equals("S_00000000000000001"))
            {
                gs = GetGameSkin("猫耳散人");
                if (gs != null)
                {
                    gs.isActivate = true;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// 获取皮肤
    /// </summary>
    /// <param name="name">名字.</param>
    /// <returns>The game skin.</returns>
    private GameSkin GetGameSkin(string name)
    {
        // Linear search on the exact, case-sensitive name; the first match wins, and null comes
        // back when no skin has that name.
        for(int i=0;i<gsList.Count; i++)
        {
            if (gsList[i].name.Equals(name)) return gsList[i];
        }

        return null;
    }

    private void Load()
    {



        // Every skin's animation is looked up by key from this one loaded array.
        AnimationDataArray ada = new AnimationDataArray();
        ada.LoadData();


        GameSkin gs;


        // 添加 默认 皮肤
        gs = new GameSkin();
        // This entry has no animation data; SetCurrentGameSkin treats its name as clearing the
        // selection.
        gs.name = "默认";
        gs.text = "不使用角色皮肤，根据关卡自动设置";
        gsList.Add(gs);

        gs = new GameSkin();
        gs.name = "猫耳散人";
        gs.text = "送给林老师\n\n由 <color=yellow>[墨鱼]</color> 创作";
        gs.ad = ada.GetAnimationData("Player3");
        gs.isHide = true;
        gsList.Add(gs);

        gs = new GameSkin();
        gs.name = "小机器人";
        gs.text = "Steam皮肤\n由 <color=yellow>[青柚]</color> 创作\n感谢您的购买";
        gs.ad = ada.GetAnimationData("Player_Robot");
        gs.isHide = true;
        gsList.Add(gs);

        gs = new GameSkin();
        gs.name = "散人";
        gs.text = "以 <color=yellow>[云游客]</color> 为原型由 <color=yellow>[Lumi]</color> 创作";
        gs.ad = ada.GetAnimationData("Player");
        gsList.Add(gs);

        gs = new GameSkin();
        gs.name = "Kid";
        gs.text = "<color=yellow>I Wanna Be The Guy</color>\n本家角色";
        gs.ad = ada.GetAnimationData("Player_Kid");
        gsList.Add(gs);

        gs = new GameSkin();
        gs.name = "散娘";
        gs.text = "由 <color=yellow>[Lumi]</color> 创作";
        gs.ad = ada.GetAnimationData("Player2");
        gsList.Add(gs);

        gs = new GameSkin();
        gs.name = "线条Kid";
        gs.text = "线条版的kid";
        gs.ad = ada.GetAnimationData("Player_LKid");
        gs.al = 1;
        gs.useColor = true;
        gsList.Add(gs);

        gs = new GameSkin();
        gs.name = "线条散人";
        gs.text = "线条版的散人";
        gs.ad = ada.GetAnimationData("Player6");
        gs.al = 2;
        gs.useColor = true;
        gsList.Add(gs);



        gs = new GameSkin();
        gs.name = "冰雪散人";
        gs.text = "由 <color=yellow>[霜叶]</color> 创作";
        gs.ad = ada.GetAnimationData("Player4");
        gs.al = 3;
        gsList.Add(gs);

        gs = new GameSkin();
        gs.name = "剑客散人";
        gs.text = "由 <color=yellow>[Kestrel]</color> 创作";
        gs.ad = ada.GetAnimationData("Player5");
        gs.al = 4;
        gsList.Add(gs);

        gs = new GameSkin();
        gs.name = "纯色散人";
        gs.text = "纯色的散人";
        gs.ad = ada.GetAnimationData("Player7");
        gs.al = 5;
        gs.useColor = true;
        gsList.Add(gs);

        gs = new GameSkin();
        gs.name = "小刺";
        gs.text = "由 <color=yellow>[青柚]</color> 创作";
        gs.ad = ada.GetAnimationData("Player_Spike");
        gs.al = 6;
        gsList.Add(gs);

        gs = new GameSkin();
        gs.name = "纯色Kid";
        gs.text = "纯色的Kid";
        gs.ad = ada.GetAnimationData("Player_WKid");
        // The unlock check is bound to this instance's method, so it queries the achievement
        // system each time it is called.
        gs.uc = GetUnlockWKidState;
        gs.ucTest = "需达成服务器成就\n[萌新进阶]";
        gs.useColor = true;
        gsList.Add(gs);





        //加载玩家上一次选择的皮肤
        GameSkinData gsd = InternalData.Load<GameSkinData>("[GSD]");
        // 加载玩家上一次压的颜色数据
        for (int i = 0; i < gsList.Count; i++)
        {
            // Each skin's colour lives under its own key built from its name, e.g. [GSD_散人]; a
            // missing entry or null colour leaves that skin's colour unset.
            GameSkinData gsd2 = InternalData.Load<GameSkinData>("[GSD_" + gsList[i].name + "]");
            if (gsd2 != null)
            {
                if (gsd2.color != null)
                {
                    gsList[i].SetColor(gsd2.color.ToColor());
                }
            }



            // Colour restoration above still runs when no skin was saved; only the selection match
            // is skipped.
            if (gsd == null) continue;

            // 判断两个皮肤是否为同一个
            if (gsList[i].name.Equals(gsd.name))
            {
                // If several entries shared the saved name, the last would win; with no match gs
                // stays null, meaning no skin is chosen.
                this.gs = gsList[i]; 
            }
        }

    }


    /// <summary>
    /// 获取纯色Kid是否解锁
    /// </summary>
    /// <returns><c>true</c> 已解锁, <c>false</c> 未解锁.</returns>
    private bool GetUnlockWKidState()
    {
        return AchievementSystem.GetInstance().IsUnlock("AB");
    }


    /// <summary>
    /// 获取实例
    /// </summary>
    /// <returns>The instance.</returns>
    public static GameSkinManager GetInstance()
    {
        if (instance == null)
        {
            instance = new GameObject("GameSkinManager").AddComponent<GameSkinManager>();

            // Load runs before the instance is handed out, so every caller sees a filled list.
            instance.Load();

            // 过场景时不会被销毁
            DontDestroyOnLoad(instance);
        }

        return instance;
    }

    /// <summary>
    /// 设置当前皮肤
    /// </summary>
    /// <param name="gs">皮肤.</param>
    public void SetCurrentGameSkin(GameSkin gs)
    {
        // 如果选择默认则不设置皮肤
        if(gs != null && gs.name.Equals("默认"))
        {
            // Choosing the default entry goes through the null branch, so gs becomes null and the
            // saved selection is deleted rather than storing the default.
            SetCurrentGameSkin(null);
            return;
        }

        this.gs = gs;

        // 保存玩家当前选择的皮肤
        if (gs != null)
        {
            // Only the name and colour are persisted; Load matches by name on the next start.
            GameSkinData gsd = GameSkinData.Create(gs);
            InternalData.Save("[GSD]", gsd);
        }
        else
        {
            InternalData.Delete("[GSD]");
        }
    }

    /// <summary>
    /// 获取当前皮肤
    /// </summary>
    /// <returns>The current game skin.</returns>
    public GameSkin GetCurrentGameSkin()
    {
        return gs;
    }

    /// <summary>
    /// 获取角色指定的动画数据(游戏实际使用)
    /// </summary>
    /// <returns>The current animation data.</returns>
    public AnimationData GetCharacterAnimationData()
    {
        // Returns whatever SetCharacterAnimationData last set, independent of the chosen skin; it
        // is null until then.
        return characterAnimationData;
    }

    /// <summary>
    /// 获取角色指定的动画名(游戏实际使用)
    /// </summary>
    /// <returns>The current animation name.</returns>
    public string GetCharacterAnimationName()
    {
        if (characterAnimationData == null) return null;

        return characterAnimationData.name;
    }


    /// <summary>
    /// 设置角色指定的动画数据(供关卡编辑器使用)
    /// </summary>
    public void SetCharacterAnimationData(AnimationData ad)
    {
        characterAnimationData = ad;
    }



}
