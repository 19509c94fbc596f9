/*
 * Spawns the top frame prefab under a given parent; Close destroys that parent, and the frame goes
 * with it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_TopFrame : MonoBehaviour
{
    public static UI_TopFrame Create(Transform parent)
    {
        UI_TopFrame it = OBJ.CreateUI("UI/UI_TopFrame", parent).GetComponent<UI_TopFrame>();
        return it;
    }
    public void Close()
    {
        Destroy(transform.parent.gameObject);
    }
}
