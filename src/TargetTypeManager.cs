using System;

/// <summary>
/// 目标类型管理
/// Matches a unit's target types (a comma list such as "Obstacle,Player,CU") against a query:
/// "Player,Monster" matches when any type is present, "&amp;PU,Obstacle,!Box" only when all terms hold,
/// and "!Box" holds when the type is absent. An empty query matches every unit.
/// </summary>
public class TargetTypeManager
{
    static readonly char[] separator = new char[] { ',' };

    /// <summary>
    /// 检测目标类型
    /// </summary>
    /// <param name="unitTypes">the unit's types, comma separated</param>
    /// <param name="query">the wanted types</param>
    public static bool Detection(string unitTypes, string query)
    {
        if (string.IsNullOrEmpty(query))
        {
            return true;
        }
        query = query.Trim();
        bool all = false;
        if (query.StartsWith("&"))
        {
            all = true;
            query = query.Substring(1);
        }
        string[] types = unitTypes == null ? new string[0] : unitTypes.Split(separator, StringSplitOptions.RemoveEmptyEntries);
        string[] terms = query.Split(separator, StringSplitOptions.RemoveEmptyEntries);
        if (terms.Length == 0)
        {
            return true;
        }
        for (int i = 0; i < terms.Length; i++)
        {
            string term = terms[i].Trim();
            bool not = false;
            if (term.StartsWith("!"))
            {
                not = true;
                term = term.Substring(1).Trim();
            }
            bool result = Contains(types, term) != not;
            if (all && !result)
            {
                return false;
            }
            if (!all && result)
            {
                return true;
            }
        }
        return all;
    }

    static bool Contains(string[] types, string type)
    {
        for (int i = 0; i < types.Length; i++)
        {
            if (types[i].Trim() == type)
            {
                return true;
            }
        }
        return false;
    }
}
