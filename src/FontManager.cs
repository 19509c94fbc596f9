/*
 * Lazy singleton built from the Tool/FontManager resource via OBJ.Create, exposing the default
 * font set on that object.
 */
using UnityEngine;

public class FontManager : MonoBehaviour
{
    public Font defaultFont;

    private static FontManager instance;
    public static FontManager GetInstance()
    {
        if (instance == null)
        {
            instance = OBJ.Create("Tool/FontManager", null).GetComponent<FontManager>();
        }
        return instance;
    }
}
