using Newtonsoft.Json;

/// <summary>
/// 函数数据组
/// A list of trigger functions run in order. JSON: {"fd": [ {"f": ..., "p": [...]}, ... ]}.
/// EventDataArray, ConditionDataArray and ActionDataArray give the list its role in a trigger.
/// </summary>
public class FunctionDataArray
{
    [JsonProperty("fd")]
    public FunctionData[] fdArray;

    /// <summary>
    /// Makes the list ready for use: an empty list where there is none.
    /// </summary>
    public void Set()
    {
        if (fdArray == null)
        {
            fdArray = new FunctionData[0];
        }
    }

    /// <summary>
    /// Resets what running left behind in every function.
    /// </summary>
    public virtual void Init()
    {
        if (fdArray == null)
        {
            return;
        }
        for (int i = 0; i < fdArray.Length; i++)
        {
            if (fdArray[i] != null)
            {
                fdArray[i].Init();
            }
        }
    }

    /// <summary>
    /// Runs every function in order, each with obj.
    /// </summary>
    public virtual void Run(object obj = null)
    {
        if (fdArray == null)
        {
            return;
        }
        for (int i = 0; i < fdArray.Length; i++)
        {
            if (fdArray[i] != null)
            {
                fdArray[i].Run(obj);
            }
        }
    }

    /// <summary>
    /// Whether every function of the list gives true (a trigger's conditions are declared with this
    /// base type); ConditionDataArray can join them by or instead.
    /// </summary>
    public virtual bool CheckingCondition()
    {
        return CheckConditions(false);
    }

    /// <summary>
    /// Tests the functions in order and stops as soon as the answer is known. An empty list holds.
    /// A result that is not a bool counts as true when it is not null (a destroyed object is null).
    /// </summary>
    protected bool CheckConditions(bool isOr)
    {
        if (fdArray == null)
        {
            return true;
        }
        bool any = false;
        for (int i = 0; i < fdArray.Length; i++)
        {
            if (fdArray[i] == null)
            {
                continue;
            }
            any = true;
            bool b = ToBool(fdArray[i].Run(null));
            if (isOr && b)
            {
                return true;
            }
            if (!isOr && !b)
            {
                return false;
            }
        }
        // And: all held. Or: none held, unless there was none to test.
        return !isOr || !any;
    }

    private static bool ToBool(object o)
    {
        if (o is bool)
        {
            return (bool)o;
        }
        if (o is UnityEngine.Object)
        {
            return (UnityEngine.Object)o;
        }
        return o != null;
    }

    /// <summary>
    /// Called when the owner (a skill) goes away: resets everything and forgets what the functions
    /// found. The functions themselves stay, since the same list may be used elsewhere.
    /// </summary>
    public void Delete()
    {
        Init();
        if (fdArray == null)
        {
            return;
        }
        for (int i = 0; i < fdArray.Length; i++)
        {
            if (fdArray[i] != null)
            {
                fdArray[i].Delete();
            }
        }
    }
}
