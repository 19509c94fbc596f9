/*
 * Mirrors this component's enabled state onto the GameObjects of the listed components: enabling
 * it activates them and disabling it deactivates them. Unity's bool conversion skips slots that
 * are null or destroyed.
 */
using UnityEngine;

/// <summary>
/// 联动组件，同步组件开启和关闭
/// </summary>
public class AssociatedComponent : MonoBehaviour
{
    public MonoBehaviour[] associatedComponent;

    private void OnEnable()
    {
        for (int i = 0; i < associatedComponent.Length; i++)
        {
            if (associatedComponent[i])
            {
                associatedComponent[i].gameObject.SetActive(true);
            }
        }
    }

    private void OnDisable()
    {
        for (int i = 0; i < associatedComponent.Length; i++)
        {
            if (associatedComponent[i])
            {
                associatedComponent[i].gameObject.SetActive(false);
            }
        }
    }
}
