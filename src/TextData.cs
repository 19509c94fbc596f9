/*
 * Turns text keys into display strings: a string starting with '@' loses the mark, and every
 * occurrence of each table key is replaced by its text through plain ordinal substring
 * replacement. GetText applies the world, help and tutorial tables, then dialogDic, and finally
 * swaps control placeholders such as <J> for the names of the keys bound for player 0. Because the
 * placeholders are swapped last, placeholders inside table texts get resolved too. Static tables
 * sit next to instance tables of a lazily created singleton, and the player used for key names is
 * cached in a static field.
 */
using System.Collections.Generic;
using UnityEngine;

public class TextData {

    /// <summary>
    /// Public and static, so it can be assigned from outside; when it is null, GetKeyText fetches
    /// player 0 and keeps it.
    /// </summary>
    public static Player player;

    /// <summary>
    /// Maps each placeholder to a control; the enum value is cast to int and passed to the player's
    /// key mapping to get the shown key name.
    /// </summary>
    Dictionary<string, ControlKey> keyDic = new Dictionary<string, ControlKey>(){
        {"<R>", ControlKey.Revive},
        {"<A>", ControlKey.Left},
        {"<D>", ControlKey.Right},
        {"<I>", ControlKey.Item},
        {"<J>", ControlKey.Jump},
        {"<O>", ControlKey.Interaction},
        {"<K>", ControlKey.UseItem},
        {"<N>", ControlKey.MJump},
    };

    /// <summary>
    /// Data.QG is concatenated into two texts when the static fields are initialized, so its value
    /// at that moment is what appears.
    /// </summary>
    static Dictionary<string, string> gameHelpDic = new Dictionary<string, string>()
    {
        {"<QG>", "123456789"},
        {"<ET_ET>", "欢迎使用编辑器教程\n左边：基础教程\n右边：进阶教程\n请从下往上查看教程关卡"},
        {"<ET_ELabel>", "更多"},
        {"<ET_EText>", "其实还有很多教程没弄出来_(:3」∠)_\n\n - 如果你想了解更多有关编辑器的信息\n - 在使用编辑器的时候遇到了什么问题\n - 想分享自己做的关卡\n - 想吹B\n<color=blue> - 欢迎进入Q群："+ Data.QG + "</color>\n\n如果你能将自己做的关卡给我玩，我会很开心的"},
        {"<ET_Create>", "基础操作\n创建物体"},
        {"<ET_Move>", "移动物体"},
        {"<ET_Delete>", "删除物体"},
        {"<ET_Rotate>", "旋转物体"},
        {"<ET_Pointer>", "设置物体指向"},
        {"<ET_Path>", "设置路径"},
        {"<ET_Depth>", "设置深度"},
        {"<ET_Skill>", "设置技能"},
        {"<ET_Attribute>", "设置物体属性"},
        {"<ET_Welcome>", "欢迎进入编辑器关卡！\n把这个关卡完善并到达终点吧！"},
        {"<ET_ToEditor>", "按下 [ESC] 键打开菜单\n点击 [返回到编辑器] 进入编辑器模式"},
        {"<T_TELabel>", "关于触发编辑器"},
        {"<T_TEText>", "触发编辑器还属于不完善阶段，使用时可能会出现BUG。\n\n - 如果你想学习如何使用触发编辑器\n - 或使用时遇到了问题\n - 又或者你需要更多的功能\n\n欢迎进入Q群： <color=blue>"+Data.QG+"</color> 讨论"},
        {"<Death>", "按下 [<R>] 键重生"},
    };

    /// <summary>
    /// Many texts embed keyDic placeholders such as &lt;J&gt; or &lt;O&gt;; they are resolved only
    /// because GetText calls GetKeyText after all table lookups.
    /// </summary>
    static Dictionary<string, string> gameWorldDic = new Dictionary<string, string>() {
        {"<MoveHelp>", "按下 [<A>] [<D>] 键进行左右移动"},
        {"<JumpHelp>", "按下 [<J>] 键进行跳跃"},
        {"<JumpHelp2>", "长按 [<J>] 键可以跳的更高"},
        {"<JumpHelp3>", "多次按下 [<J>] 键可以进行连跳"},
        {"<MultiplayerHelp>", "按下 [F2] - [F12] 可以加入新玩家\n(测试阶段)"},
        {"<HideHelp>", "或许你可以试试寻找隐藏道路\n(普通关卡均有)"},
        {"<ButtonHelp>", "有的时候你需要[激活按钮]才能继续前进"},
        {"<SiltHelp>", "[淤泥方块]\n你在上面可以攀爬"},
        {"<JumpPlatformHelp>", "[能量球]\n在上面可以进行无限跳跃"},
        {"<BossLevelHelp>", "[追逐战]\n此关卡下不能使用道具\n并且你只能一条命到达终点"},
        {"<StarHelp>", "你发现了一颗星星！\n星星能将你的通关评分提高一级"},
        {"<KLHelp>", "请不要使用正常的思维游玩此类关卡"},
        {"<1-K2>", "其实中间2个刺是假的"},
        {"<1-K3>", "有的人活着\n但是他已经死了"},
        {"<PassCondition>", "开启下一个区域\n需要 <color=yellow>[星星]</color> 20个 "},
        {"<PassCondition2>", "开启下一个区域\n需要 <color=yellow>[星星]</color> 60个 "},
        {"<PassCondition3>", "开启下一个区域\n需要 <color=yellow>[星星]</color> 100个 "},
        {"<GoldHelp>", "多收集金币总是好的！"},
        {"<StarHelp_World>", "每通过一个 [关卡] \n都能获得 1-6 个 <color=yellow>[星星]</color>\n(通关评分越高获得的 <color=yellow>[星星]</color> 越多)"},
        {"<Shop>", "商店"},
        {"<ItemHelp>", "按下 [<I>] 键打开物品栏\n按下 [<O>] 键可以使用物品"},
        {"<L>", "[普通关卡]"},
        {"<EL>", "[编辑器关卡]"},
        {"<CL>", "[挑战关卡]"},
        {"<KL>", "[坑向关卡]"},
        {"<KLTB>", "开启需要\n完成所有 [坑向关卡] "},
        {"<CLTB>", "开启需要\n完成所有 [挑战关卡] "},
        {"<OLTB>", "开启需要\n完成所有 [普通关卡] "},
        {"<LoadGameHelp>", "挑战关卡可以解锁更多编辑器上的内容！"},
        {"<InteractionHelp>","按下 [<O>] 键进行交互"},
        {"<LevelLock>", "关卡未解锁"},
        {"<InteractionEditor>", "按下 [<O>] 键进入编辑器模式"},
        {"<InteractionLoadGame>", "按下 [<O>] 键挑战关卡"},
        {"<InteractionTrade>", "按下 [<O>] 键进行交易"},
        {"<InteractionTransmit>", "按下 [<O>] 键进行传送"},
        {"<InteractionWin>", "按下 [<O>] 键完成关卡"},
        {"<InteractionInfoBox>", "按下 [<O>] 键查看信息"},
        {"<InteractionTreasureBox>", "按下 [<O>] 键开启宝箱！"},
        {"<InteractionItem>", "按下 [<O>] 键拾取物品！"},
        {"<Revive>", "按下 [<R>] 键重生"},
        {"<End>", "很高兴你能玩到这里！\n恭喜你通关啦！"},
    };

    /// <summary>
    /// An instance table, built when the singleton is created; GetEditorTutorialText searches only
    /// this table.
    /// </summary>
    Dictionary<string, string> editorTutorialDic = new Dictionary<string, string>() {
        {"<Move_Run>", "欢迎进入编辑器模式！我会教你一些基本的操作。"},
        {"<Move_Move>",  "按住 [鼠标右键] 然后拖拽可以移动镜头"},
        {"<Move_Scale>",  "滑动 [鼠标滚轮] 可以拉伸或缩小镜头显示范围"},

        {"<CreateUnit_Run>",  "很好，接下来教你如何在游戏中放置物体"},
        {"<CreateUnit_SelectObject>", "选中一个 [放置对象] 的类型"},
        {"<CreateUnit_PlaceStart>", "在场景中点击"},
        {"<CreateUnit_PlaceEnd>", "你已经完成了物体的创建！\n\n点击左上角 [T] 标志的按钮可以返回到游戏。"},
        {"<CreateUnit_DeleteHelp>", "提示：当你选中了 [放置对象] 后再按住 [Shift] 点击其他物体可以将其删除"},

        {"<MoveUnit_Run>", "欢迎进入编辑器模式！这次教你如何移动物体"},
        {"<MoveUnit_SelectObjectStart>", "从场景中框选物体"},
        {"<MoveUnit_SelectObject>", "移动物体有两种方式\n①：直接拖动物体\n②：在 [属性面板] 中点击移动按钮,快捷键为 [M]"},

        {"<Delete_Run>", "欢迎进入编辑器模式！这次将教你如何删除物体"},
        {"<Delete_Explain>", "删除对象有2种方式，请从以下方式中选择一种\n\n①：在场景中选择要删除的物体\n②：选中任意一个 [放置对象] 的类型"},
        {"<Delete_1>", "接下来在 [属性面板] 中点击删除按钮即可！快捷键是 [Delete] "},
        {"<Delete_2>", "接下来按住 [Shift] 在场景中点击想要删除的对象！"},
        {"<Delete_End>", "OK!点击左上角 [T] 标志的按钮可以返回到游戏。"},

        {"<Rotate_Run>", "欢迎进入编辑器模式！这次将教你如何旋转物体"},
        {"<Rotate_Explain>", "请在场景中选择要旋转的物体"},
        {"<Rotate>", "接下来在 [属性面板] 中点击旋转按钮即可！快捷键是 [C] "},

        {"<Pointer_Run>", "欢迎进入编辑器模式！这次将教你如何设置物体指向\n\n - 指向的具体说明请看右边帮助"},
        {"<Pointer_SelectObject>", "请从场景中选中一个物体"},
        {"<Pointer_SetStart>", "按住 [alt] 键点击场景中其他物体"},
        {"<ET_PointerHelpLabel>", "关于指向"},
        {"<ET_PointerHelp>", "<b>指向表示一个物体与另一个物体的关联</b>\n\n - 选择物体后按住 [alt] 键点击其他物体进行设置。\n - 重复指向相同的物体或者连按2次 [alt] 取消指向。\n\n\n<b>具体作用：</b>\n\n①：当一些具有特殊技能的物体(如按钮，传送门等)设置了指向之后会与指向目标产生关联\n<color=blue>(比如你踩了按钮会破坏按钮的指向目标，你进入了传送门会传送到传送门的指向目标等)</color>\n\n②：若没有特殊技能的物体设置了指向则会将指向目标认作父节点<color=blue>(跟随指向目标一起移动、旋转、缩放)</color>"},

        {"<Skill_Run>", "欢迎进入编辑器模式！这次将教你如何设置物体技能\n\n - 技能的具体说明请看右边帮助"},
        {"<Skill_SelectObject>", "请从场景中选中一个物体"},
        {"<Skill_SelectSkillPanel>", "从 [属性面板] 中选择技能"},
        {"<Skill_ADSkill>", "添加或删除一个技能"},
        {"<ET_SkillHelpLabel>", "关于技能"},
        {"<ET_SkillHelp>", "<b>拥有技能的物体将会具有特殊属性\n下面介绍4种技能</b>\n\n - 虚假单位：拥有这个技能的物体将变为可穿透\n - 碰撞伤害：当玩家碰撞后会造成伤害\n - 初始隐藏：游戏开始时物体将变为隐藏的\n - 碰撞显示：物体在发生碰撞的时候才会显示"},

        {"<Depth_Run>", "欢迎进入编辑器模式！这次将教你如何设置深度\n\n - 深度的具体说明请看右边帮助"},
        {"<Depth_SetStart>", "点击右上角 [深度按钮] 来改变深度\n\n快捷键为小键盘中 [左] [右] 方向键"},
        {"<Depth_Set>", "现在请将深度调整为 [1] \n\n - 当前深度请在右边查看"},
        {"<Depth_DeleteObject>", "把挡在出口道路上的物体删除了吧！"},
        {"<ET_DepthHelpLabel>", "关于深度"},
        {"<ET_DepthHelp>", "<b>深度表示物体间的层次关系，按下小键盘中 [左] [右] 方向键改变深度</b>\n\n - 你可以把深度想象为楼层，0(默认深度)是地面，1是地下一层，-1是地上一层。\n - 在相同深度的大部分物体不能放在一起，而在不同深度的物体则可以放在一起"},

        {"<Path_Run>", "欢迎进入编辑器模式！这次将教你如何设置路径\n\n - 路径的具体说明请看右边帮助"},
        {"<Path_Select>", "在 [放置对象] 中选择 [路径节点] "},
        {"<Path_Place>", "在场景中放置3个以上的 [路径节点] \n\n - 按住 [alt] 键在放置可以直接设置指向"},
        {"<Path_Pointer>", "设置 [路径节点] 的指向"},
        {"<ET_PathHelpLabel>", "关于路径"},
        {"<ET_PathHelp>", "<b>路径一般用于设置物体的移动轨迹，其移动轨迹跟你设置的指向有关。</b>\n\n - 物体想要跟随路径移动的话必须要有 [路径移动] 技能，并且物体下方需要有一个路径节点。"},

        {"<ET_End>", "你已经完成了教程！\n\n点击左上角 [测试按钮] 可以返回到游戏。"},
        {"<ET_ReHelpLabel>", "弄错了？"},
        {"<ET_ReHelp>", "点击左上角 [重置按钮] 可以重置到游戏初始状态"},
    };

    /// <summary>
    /// Starts empty; GetDialogText applies whatever entries it holds, and with none it returns its
    /// input unchanged.
    /// </summary>
    private Dictionary<string, string> dialogDic = new  Dictionary<string, string>();

    private static TextData instance;

    /// <summary>
    /// Created on first access, which also builds keyDic, editorTutorialDic and dialogDic.
    /// </summary>
    private static TextData Instance {
        get {
            if (instance == null) {
                instance = new TextData();
            }
            return instance;
        }
    }

    /// <summary>
    /// Same '@' rule as GetText, but it searches only editorTutorialDic and does no key-name
    /// substitution; for example "@&lt;Rotate_Explain&gt;" becomes that entry's text, while text
    /// without '@' is returned as is.
    /// </summary>
    public static string GetEditorTutorialText(string key) {
        if (key == null || key.Length <= 0 || key[0] != '@') {
            return key;
        }
        key = key.Substring(1);

        return GetText(key, Instance.editorTutorialDic);
    }

    public static string GetText(string str) {
        // null, empty and strings not starting with '@' pass through unchanged.
        if (str == null || str.Length <= 0 || str[0] != '@') {
            return str;
        }
        str = str.Substring(1);

        // Order matters: table texts go in first, so their embedded placeholders are there for
        // GetKeyText to replace. Example: "@<Death>" becomes "<Death>", gameHelpDic turns it into
        // a text containing [<R>], and GetKeyText puts the Revive key's name there. Text inserted
        // by one table is also searched by the tables after it.
        str = GetText(str, gameWorldDic);
        str = GetText(str, gameHelpDic);
        str = GetText(str, Instance.editorTutorialDic);
        str = GetDialogText(str);
        str = GetKeyText(str);

        return str;
    }

    public static string GetDialogText(string str) {
        foreach (string key in Instance.dialogDic.Keys) {
            str = str.Replace(key, Instance.dialogDic[key]);
        }
        return str;
    }

    /// <summary>
    /// For each placeholder, asks player 0's input for the bound key name; if no player or no input
    /// is found, the placeholders stay in the text.
    /// </summary>
    public static string GetKeyText(string str) {
        foreach (string key in Instance.keyDic.Keys) {
            ControlKey ck = Instance.keyDic[key];
            // The lookup is inside the loop, so it is retried for each placeholder while no player
            // is cached.
            if (player == null) {
                player = PlayerManager.GetPlayer(0);
            }

            if (player) {
                var pi = player.GetPlayerInput();
                if (pi != null) {
                    str = str.Replace(key, pi.K.GetKeyCodeName((int)ck));
                }
            }
        }
        return str;
    }

    /// <summary>
    /// Replaces every occurrence of every key, in the dictionary's enumeration order; str must be
    /// non-null when dic has entries, since string.Replace is called on it.
    /// </summary>
    public static string GetText(string str, Dictionary<string, string> dic) {
        foreach (string key in dic.Keys) {
            str = str.Replace(key, dic[key]);
        }
        return str;
    }
}
