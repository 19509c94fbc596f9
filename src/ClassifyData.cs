using System.Collections.Generic;

/// <summary>
/// 分类数据: one classify of a data array (the editor lists objects by it); the id is the classify text.
/// </summary>
public class ClassifyData
{
    public string id;
    public string name;

    public ClassifyData() { }

    /// <summary>
    /// The distinct classifies of these entries, in the order they first appear; entries without one are skipped.
    /// </summary>
    public static ClassifyData[] Create(ObjectData[] ods)
    {
        List<ClassifyData> list = new List<ClassifyData>();
        HashSet<string> set = new HashSet<string>();
        if (ods != null)
        {
            for (int i = 0; i < ods.Length; i++)
            {
                if (ods[i] == null || string.IsNullOrEmpty(ods[i].classify) || !set.Add(ods[i].classify))
                {
                    continue;
                }
                list.Add(new ClassifyData { id = ods[i].classify, name = ods[i].classify });
            }
        }
        return list.ToArray();
    }
}
