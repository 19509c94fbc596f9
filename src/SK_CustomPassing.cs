using UnityEngine;

/// <summary>
/// 自定义闯关
/// The skill of the hidden unit "CustomPassing"; it has no behaviour of its own, as its archive part
/// (GameArchiveData.cpad, CustomPassingArchiveData) holds nothing.
/// </summary>
[SkillInfo(Name = "自定义闯关")]
public class SK_CustomPassing : Skill
{
}
