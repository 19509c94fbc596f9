using UnityEngine;

/// <summary>
/// 动画分类
/// </summary>
public class Category : MonoBehaviour
{

}
