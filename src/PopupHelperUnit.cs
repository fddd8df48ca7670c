/*
 * Lets a UI element ask the scene's PopupHelpManager to show or hide help. Start finds the manager
 * and caches the transform that ShowPopUpHelp will receive. The manager then reads helpText from
 * this component through that transform.
 */
using UnityEngine;
using GameController;

public class PopupHelperUnit : MonoBehaviour
{
    public string helpText;
    private PopupHelpManager popupHelpManager;
    private Transform self;
    private GameController.GameController gameController;
    // Start is called before the first frame update
    void Start()
    {
        gameController = FindObjectOfType<GameController.GameController>();
        popupHelpManager = FindObjectOfType<PopupHelpManager>();
        // GetComponentInParent checks this object first, and every object has a Transform, so self
        // is this object's own transform.
        self = GetComponentInParent<Transform>();
    }

    public void PopUpTheHelp()
    { 
        popupHelpManager.ShowPopUpHelp(self);
    }

    public void PopDownTheHelp()
    {
        popupHelpManager.HidePopUpHelp();
    }
}
