/*
 * Shows and hides one shared help popup while the player setting showPopupHelpBool is on.
 * ShowPopUpHelp takes the help text from the nearest PopupHelperUnit on the target or its parents.
 * It then places the panel at the target's height and depth, popupXOffSet units left of the aux
 * panel.
 */
using UnityEngine;
using TMPro;

public class PopupHelpManager : MonoBehaviour
{
    public int popupXOffSet;
    public GameObject popupPanel;
    public TMP_Text popupText;
    public UIController UIController;
    public DataController.DataController dataController;
    public GameObject auxPanelObject;

    public void ShowPopUpHelp(Transform helpTarget)
    {
        if (dataController.playerSettings.showPopupHelpBool)
        {
            popupPanel.SetActive(true);

            // chamge our text to the elements text field
            PopupHelperUnit popupTarget = helpTarget.GetComponentInParent<PopupHelperUnit>();
            this.popupText.text = popupTarget.helpText;

            // Our new popup positions
            Vector3 newPostion = helpTarget.position;
            // Only x is replaced, so the popup lines up vertically with the hovered element but
            // sits at a fixed horizontal spot.
            newPostion.x = auxPanelObject.transform.position.x - popupXOffSet;
            popupPanel.transform.position = newPostion;
        }
    }

    public void HidePopUpHelp()
    {
        // With the setting off this does nothing, so a popup shown while the setting was on stays
        // active.
        if (dataController.playerSettings.showPopupHelpBool)
        { 
            popupPanel.SetActive(false);
        }
    }
}

public class PopUpHelpSupplierText
{
    public string popupTextToShow;
}
