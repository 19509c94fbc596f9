using Newtonsoft.Json;

/// <summary>
/// 技能关联数据: a skill that a unit or item carries (id = the skill's class name) and the values its public
/// fields take (oada), applied when the skill is added.
/// </summary>
public class SkillAssociationData
{
    public string id;
    /// <summary>
    /// Null until something is set, so an association without values saves as just its id.
    /// </summary>
    public ObjectAttributesDataArray oada;

    public SkillAssociationData() { }

    public static SkillAssociationData Create(string id)
    {
        return new SkillAssociationData { id = id };
    }

    /// <summary>
    /// oada, made on first use.
    /// </summary>
    [JsonIgnore]
    public ObjectAttributesDataArray Oada
    {
        get
        {
            if (oada == null)
            {
                oada = new ObjectAttributesDataArray();
            }
            return oada;
        }
    }

    /// <summary>
    /// The skill's data from the current game; a skill the game does not know gives data of the same name.
    /// </summary>
    [JsonIgnore]
    public SkillData SD
    {
        get
        {
            SkillData sd = null;
            GameData gd = GameData.GetInstance();
            if (gd != null && gd.sda != null && id != null)
            {
                bool b = gd.sda.closeNullError;
                gd.sda.closeNullError = true;
                sd = gd.sda.GetSkillData(id);
                gd.sda.closeNullError = b;
            }
            if (sd == null)
            {
                sd = new SkillData { id = id, type = id, name = id };
            }
            return sd;
        }
    }
}
