/*
 * Holds a single inspector reference to a select panel.
 */
using UnityEngine;

public class UI_PathPanel : MonoBehaviour {

    public UI_SelectPanel  sp;
    
}
