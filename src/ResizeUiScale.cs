/*
 * Lets a drag change the whole UI's scale: each drag event nudges the canvas scaler's scale factor
 * up or down by a fixed step, stores it as masterUiScale, has every ResizePanel in the scene
 * recompute its size limits, and saves the preferences.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using GameController;
using DataController;

public class ResizeUiScale : MonoBehaviour, IPointerDownHandler, IDragHandler
{
    public float currentScaleFactor;
    public GameController.GameController gameController;
    public DataController.DataController dataController;
    public float microAdjustmentValue, dampener;
    void Start()
    {
        // Zero from the inspector counts as unset, so defaults of 0.01 per drag event and 0.95
        // damping are filled in.
        if(microAdjustmentValue == 0)
        {
            microAdjustmentValue = .01f;
        }
        if (dampener == 0)
        {
            dampener = .95f;
        }
        currentScaleFactor = dataController.playerSettings.masterUiScale;
    }
    public void OnPointerDown(PointerEventData data)
    {
        gameController.debugText.text = "[ RESIZING UI ]";
    }

    public void OnDrag(PointerEventData data)
    {
        // Only the sign of the vertical delta matters; a positive dampener keeps it, so upward
        // movement grows the scale and zero or downward movement shrinks it.
        if ((data.delta * dampener).y <= 0)
        {
            currentScaleFactor -= microAdjustmentValue;
        }
        else
        {
            currentScaleFactor += microAdjustmentValue;
        }

        // currentScaleFactor is clamped in place, so a drag back changes the scale at once.
        currentScaleFactor = Mathf.Clamp(currentScaleFactor, 0.4f, 1.5f);
        gameController.canvasScaler.scaleFactor = currentScaleFactor;

        dataController.playerSettings.masterUiScale = gameController.canvasScaler.scaleFactor;

        // UpdateScaleLimits divides the screen size by masterUiScale, so it must run after the new
        // scale is stored above.
        ResizePanel[] resizePanels = FindObjectsOfType<ResizePanel>();
        foreach (ResizePanel resizePanel in resizePanels)
        {
            resizePanel.UpdateScaleLimits();
        }

        dataController.SavePlayerPreferences();
    }

}
