using Newtonsoft.Json;

/// <summary>
/// 条件组
/// A trigger's conditions, each a function giving a bool. JSON: {"fd": [ ... ], "or": false}.
/// </summary>
public class ConditionDataArray : FunctionDataArray
{
    /// <summary>
    /// false: every condition must hold (and); true: one is enough (or).
    /// </summary>
    [JsonProperty("or")]
    public bool isOr;

    /// <summary>
    /// Whether the conditions hold, joined by and or by or as isOr says (see
    /// FunctionDataArray.CheckConditions).
    /// </summary>
    public override bool CheckingCondition()
    {
        return CheckConditions(isOr);
    }
}
