/*
 * Holds inspector references to a select panel and two path toggles.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_PathAttributePanel : MonoBehaviour {

    public UI_SelectPanel sp;
    public Toggle pathLoopToggle;
    public Toggle pathMoveToggle;
}
