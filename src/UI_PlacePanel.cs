/*
 * Keeps one panel of panelArray active according to the value chosen in sp: Unit opens the first
 * panel and Path the second. Other values change nothing.
 */
using UnityEngine;

public class UI_PlacePanel : MonoBehaviour {

    public UI_SelectPanel sp;
    public GameObject[] panelArray;
    private GameObject currentPanel;

    private void Awake() {
        sp.E_OnSelect += new UI_SelectPanel.D_OnSelect(OnSelect);
    }

    private void OnSelect(UI_SelectFrame sf) {
        if (sf.value == "Unit") {
            Open(panelArray[0]);
            
        }
        else if (sf.value == "Path") {
            Open(panelArray[1]);
        }
    }

    private void Open(GameObject panel) {
        // Reselecting the open panel returns early; otherwise every other entry is deactivated.
        if (panel == currentPanel) {
            return;
        }
        currentPanel = panel;
        for (int i = 0; i < panelArray.Length; i++) {
            if (panel == panelArray[i]) {
                panelArray[i].gameObject.SetActive(true);
            }
            else {
                panelArray[i].gameObject.SetActive(false);
            }
        }
        
    }

   
}
