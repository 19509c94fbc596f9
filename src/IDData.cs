/*
 * Maps each data type to a short prefix and keeps one counter per prefix. The static constructor
 * fills the shared typeNameDic once. Each new instance then seeds idDic with 0 for all ten
 * prefixes, so adding a type needs only one more entry in that table.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class IDData
{
    public int currentID;
    public Dictionary<string, long> idDic = new Dictionary<string, long>();
    public static Dictionary<Type, string> typeNameDic;

    static IDData()
    {
        Dictionary<Type, string> temp = new Dictionary<Type, string>();
        temp.Add(typeof(Unit), "U");
        temp.Add(typeof(UnitData), "UD");
        temp.Add(typeof(LevelData), "L");
        temp.Add(typeof(SpriteData), "SP");
        temp.Add(typeof(SkillData), "S");
        temp.Add(typeof(ItemData), "I");
        temp.Add(typeof(GameBackgroundData), "GBD");
        temp.Add(typeof(AudioData), "AU");
        temp.Add(typeof(AnimationData), "A");
        temp.Add(typeof(TriggerData), "T");
        typeNameDic = temp;
    }

    public IDData()
    {
        foreach (string name in typeNameDic.Values)
        {
            idDic.Add(name, 0);
        }
    }
}
