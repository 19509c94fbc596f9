/*
 * Collects notices into one lazily created panel. Add spawns a new UI_UnlockFrame_New in its grid
 * for each call.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_UnlockPanel_New : MonoBehaviour
{
    public GridLayoutGroup grid;

    static UI_UnlockPanel_New instance;

    private static UI_UnlockPanel_New GetInstance()
    {
        // Unity's null check is also true after the panel has been destroyed, so the next Add
        // creates a fresh one.
        if (instance == null)
        {
            instance = OBJ.CreateUI("UI/UI_UnlockPanel_New").GetComponent<UI_UnlockPanel_New>();
        }
        return instance;
    }
    public static void Add(string label, string text)
    {
        UI_UnlockFrame_New it = UI_UnlockFrame_New.Create(GetInstance().grid.transform);
        it.SetLabel(label);
        it.SetText(text);
    }
}
