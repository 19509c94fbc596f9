/*
 * Collection of item records that also supplies the built-in items. The constructor fixes the
 * element type to ItemData and starts with an empty array. LoadInternalData first runs the base
 * loading and then builds each built-in item in its own block, registering it through
 * AddInternalData. GetItemData looks any item up by its id string.
 */
using UnityEngine;

public class ItemDataArray : DataArray
{
    public ItemDataArray()
    {
        SetType<ItemData>();
        da = new ItemData[0];
    }

    public override void LoadInternalData()
    {
        // Base loading runs before any built-in item is added.
        base.LoadInternalData();

        //存档点
        {
            var tempItem = new ItemData();
            // iconPath holds a sprite name that SpriteManager.GetSprite resolves when
            // ItemData.GetSprite is first called.
            tempItem.iconPath = "Savepoint";
            tempItem.name = "存档旗帜";
            // The id is the lookup key used by GetItemData, and each built-in id here is distinct.
            tempItem.id = "SaveBanner";
            tempItem.canUseCount = 1;
            tempItem.worldLevelSharing = true;
            tempItem.useConfirm = true;
            tempItem.text = "使用后可以在任意位置保存一次";
            tempItem.relatedSkills = new SkillAssociationData[]
            {
            SkillAssociationData.Create("SK_SaveSpawnPoint")
            };
            // Only this item sets a use charge time; the others keep the default 0.
            tempItem.useStorageTime = 1;
            AddInternalData(tempItem);
        }

        //探测器1
        {
            var tempItem = new ItemData();
            tempItem.iconPath = "TrueGems";
            tempItem.name = "真视宝石";
            tempItem.id = "Detector";
            tempItem.canUseCount = 1;
            tempItem.worldLevelSharing = true;
            tempItem.useConfirm = true;
            tempItem.text = "使用后显示当前关卡中所有隐藏";
            tempItem.relatedSkills = new SkillAssociationData[]
            {
            SkillAssociationData.Create("SK_Detector")
            };
            AddInternalData(tempItem);
        }

        //跳转保存点
        {
            var tempItem = new ItemData();
            tempItem.iconPath = "Arrow";
            tempItem.name = "跳转保存点";
            tempItem.id = "SkipSavepoint";
            tempItem.canUseCount = 1;
            tempItem.worldLevelSharing = true;
            tempItem.useConfirm = true;
            tempItem.text = "使用后直接跳转到下一个存档点";
            tempItem.relatedSkills = new SkillAssociationData[]
            {
            SkillAssociationData.Create("SK_SkipSavepoint")
            };
            AddInternalData(tempItem);
        }

        //闪耀的星星
        {
            var tempItem = new ItemData();
            tempItem.iconPath = "Star";
            tempItem.name = "闪耀的星星";
            tempItem.id = "Gold_Flash";
            tempItem.canUseCount = 1;
            // This item cannot be used, unlike every other built-in item, and it has no related
            // skill.
            tempItem.canUse = false;
            tempItem.worldLevelSharing = true;
            tempItem.text = "你每有一个 [闪耀的星星] 都能使你通过关卡后额外获得一个金币";
            AddInternalData(tempItem);
        }

        //手枪
        {
            var tempItem = new ItemData();
            tempItem.iconPath = "IW_Pistol";
            tempItem.name = "手枪";
            tempItem.id = "Pistol";
            // skillAddToUnit is set only on the pistol, portal gun and sprint items.
            tempItem.skillAddToUnit = true;
            tempItem.relatedSkills = new SkillAssociationData[]
            {
            SkillAssociationData.Create("SK_BulletLaunch"),
            };
            // -1 is the count given to the pistol, portal gun, level portal, mini save, sprint and
            // camera items, while the first four items get 1.
            tempItem.canUseCount = -1;
            tempItem.canUse = true;
            tempItem.worldLevelSharing = true;
            tempItem.text = "使用后可以发出一颗子弹";
            // Repeated use is enabled with a cdTime of 0.25; the same 0.25 is reused by the portal
            // gun, sprint and camera items.
            tempItem.canCU = true;
            tempItem.cdTime = 0.25f;
            tempItem.unCDTimeFT = true;
            AddInternalData(tempItem);
        }

        //传送枪
        {
            var tempItem = new ItemData();
            tempItem.iconPath = "PortalGun";
            tempItem.name = "传送枪";
            tempItem.id = "PortalGun";
            tempItem.skillAddToUnit = true;
            tempItem.relatedSkills = new SkillAssociationData[]
            {
            SkillAssociationData.Create("SK_BulletLaunch"),
            };
            // These three calls give the portal gun field overrides for SK_BulletLaunch that the
            // pistol does not have, even though both use the same skill id. The differences
            // between the two items therefore come from these values plus the icon and text. Each
            // name must match a field of SK_BulletLaunch.
            tempItem.relatedSkills[0].Oada.Add(typeof(SK_BulletLaunch), "maxUnitCount", 1);
            tempItem.relatedSkills[0].Oada.Add(typeof(SK_BulletLaunch), "createUnitData", "IW_LevelPortal");
            tempItem.relatedSkills[0].Oada.Add(typeof(SK_BulletLaunch), "maxCreateUnitCount", 2);
            tempItem.canUseCount = -1;
            tempItem.canUse = true;
            tempItem.worldLevelSharing = true;
            tempItem.text = "使用后可以发出一颗子弹，子弹碰撞后会生成传送门";
            tempItem.canCU = true;
            tempItem.cdTime = 0.25f;
            tempItem.unCDTimeFT = true;
            AddInternalData(tempItem);
        }

        //关卡传送器
        if (true)
        {
            var tempItem = new ItemData();
            tempItem.iconPath = "LevelPortal";
            tempItem.name = "关卡传送器";
            tempItem.id = "LevelPortal";
            // This item has no related skill; relatedScript names its behavior instead.
            tempItem.relatedScript = "LevelPortal";
            tempItem.canUseCount = -1;
            tempItem.canUse = true;
            tempItem.worldLevelSharing = true;
            tempItem.text = "使用后可以传送到之前去过的关卡";
            AddInternalData(tempItem);
        }

        //迷你存档
        if (true)
        {
            var tempItem = new ItemData();
            tempItem.iconPath = "IW_Save";
            tempItem.name = "迷你存档";
            tempItem.id = "MiniSave";
            // Uses the same save skill as the first item, but with count -1 instead of 1 and no
            // confirmation or charge time.
            tempItem.relatedSkills = new SkillAssociationData[]
            {
            SkillAssociationData.Create("SK_SaveSpawnPoint"),
            };
            tempItem.canUseCount = -1;
            tempItem.canUse = true;
            tempItem.worldLevelSharing = true;
            tempItem.text = "使用后可以在任意位置保存一次(无次数限制)";
            AddInternalData(tempItem);
        }

        if (true)
        {
            // Sprint pairs skillAddToUnit with a 0.25 cooldown, like the pistol but without
            // repeated use.
            var tempItem = new ItemData();
            tempItem.iconPath = "Sprint";
            tempItem.name = "冲刺";
            tempItem.id = "Sprint";
            tempItem.relatedSkills = new SkillAssociationData[]
            {
            SkillAssociationData.Create("SK_Sprint"),
            };
            tempItem.skillAddToUnit = true;
            tempItem.canUseCount = -1;
            tempItem.canUse = true;
            tempItem.worldLevelSharing = true;
            tempItem.text = "使用后向前方冲刺";
            tempItem.unCDTimeFT = true;
            tempItem.cdTime = 0.25f;
            AddInternalData(tempItem);
        }

        if (true)
        {
            // The camera item shares the sprint's cooldown settings but leaves skillAddToUnit
            // false.
            var tempItem = new ItemData();
            tempItem.iconPath = "Camera";
            tempItem.name = "设置镜头模式";
            tempItem.id = "SetCamera";
            tempItem.relatedSkills = new SkillAssociationData[]
            {
                SkillAssociationData.Create("SK_SetCamera"),
            };
            tempItem.canUseCount = -1;
            tempItem.canUse = true;
            tempItem.worldLevelSharing = true;
            tempItem.text = "切换镜头到玩家或者关卡上";
            tempItem.unCDTimeFT = true;
            tempItem.cdTime = 0.25f;
            AddInternalData(tempItem);
        }
    }

    public ItemData GetItemData(string id)
    {
        // Lookup by id goes through the base GetData; for example, GetItemData("Pistol") targets
        // the pistol record built above.
        return GetData<ItemData>(id);
    }
}
