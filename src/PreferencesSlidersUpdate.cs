/*
 * Binds the preferences panel's sliders, toggles and text fields to dataController.playerSettings,
 * writing each change into the settings and saving at once through SavePlayerPreferences. Start
 * looks up the DataController, GameController and UIController in the scene, so the handlers that
 * touch settings need Start to have run first. Distance changes also redraw grid lines, zoom
 * changes refresh the map and fire the height and home-location events, and the panel's save
 * button closes the settings panel and resets the game controller's timeRemaining.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using GameController;
using DataController;

public class PreferencesSlidersUpdate : MonoBehaviour
{
    public Slider AUXZoomSlider, searchDistanceSlider, prefPanelRefreshSlider;
    public TMP_Text searchDistanceSliderReadout, prefPanelRefreshSliderReadout;
    /// <summary>
    /// refreshMultiplier and distanceMultiplier are the step sizes the refresh and distance sliders
    /// snap to.
    /// </summary>
    public int dataSourceState, refreshMultiplier = 5, distanceMultiplier = 50;
    public GameObject typeListHeader;
    public Toggle internetFeedToggle, directFeedIP_UiToggle, directFeedUUID_UiToggle;
    public GameController.GameController gameController;
    public DataController.DataController dataController;
    public UIController uIController;
    public TMP_InputField directFeedIpAddressInput, directFeedUUIDAddressInput;
    public GameObject searchRadiusBox;


    void Start()
    {
        dataController = FindObjectOfType<DataController.DataController>();
        gameController = FindObjectOfType<GameController.GameController>();
        uIController = FindObjectOfType<UIController>();
    }

    public void RefreshSliderOnDrag()
    {
        // Snaps the slider to the nearest multiple of refreshMultiplier before storing it: with a
        // step of 5, a drag to 23 gives 23 / 5 = 4.6, rounded to 5, times 5 = 25.
        prefPanelRefreshSlider.value = Mathf.Round(prefPanelRefreshSlider.value / refreshMultiplier) * refreshMultiplier;
        prefPanelRefreshSliderReadout.text = prefPanelRefreshSlider.value.ToString();
        dataController.playerSettings.refreshInterval = (int)prefPanelRefreshSlider.value;
        dataController.SavePlayerPreferences();
    }

    public void SearchDistanceOnDrag()
    {
        // Same snapping with distanceMultiplier: at 50, a value of 130 gives 2.6, rounded to 3, so
        // 150 is shown and stored as playerSearchDst.
        searchDistanceSlider.value = Mathf.Round(searchDistanceSlider.value / distanceMultiplier) * distanceMultiplier;
        searchDistanceSliderReadout.text = (Mathf.Round(searchDistanceSlider.value / distanceMultiplier) * distanceMultiplier).ToString();
        dataController.playerSettings.playerSearchDst = (int)searchDistanceSlider.value;
        dataController.SavePlayerPreferences();
        // Redraws the grid lines so the shown search area follows the new distance.
        RenderSearchDistanceBox();
    }

    public void RenderSearchDistanceBox()
    {
        // The grids are fetched for the stored player position even while the box is hidden; only
        // the drawing is skipped then.
        GeoGrid[] geoGrids = dataController.GetGeoGrids(dataController.playerSettings.playerLat, dataController.playerSettings.playerLon);
        if (searchRadiusBox.activeSelf)
        {
            gameController.ShowGridLines(geoGrids);
        }
    }

    public void ShowSearchDistanceBox()
    {
        searchRadiusBox.SetActive(true);
    }

    public void HideSearchDistanceBox()
    {
        searchRadiusBox.SetActive(false);
    }

    public void DirectFeedToggleSwitchCheck()
    {
        // The direct-feed choices are exclusive: IP wins if both toggles are on, and if neither is
        // on the internet feed toggle is switched on and both direct-feed flags are cleared.
        if (directFeedIP_UiToggle.isOn)
        {
            dataController.playerSettings.directFeedReceiverIPBool = true;
            dataController.playerSettings.directFeedUUIDBool = false;
        }
        else if (directFeedUUID_UiToggle.isOn)
        {
            dataController.playerSettings.directFeedReceiverIPBool = false;
            dataController.playerSettings.directFeedUUIDBool = true;
        }

        if (!directFeedIP_UiToggle.isOn && !directFeedUUID_UiToggle.isOn)
        {
            internetFeedToggle.isOn = true;
            dataController.playerSettings.directFeedReceiverIPBool = false;
            dataController.playerSettings.directFeedUUIDBool = false;
        }

        uIController.SyncAcLabelBtnImageColors();
        dataController.SavePlayerPreferences();
    }

    public void DirectFeedIpAddressChange()
    {
        dataController.playerSettings.directFeedIpAddress = directFeedIpAddressInput.text;
        dataController.SavePlayerPreferences();
    }

    public void DirectFeedUUIDAddressChange()
    {
        dataController.playerSettings.directFeedUUIDAddress = directFeedUUIDAddressInput.text;
        dataController.SavePlayerPreferences();
    }

    public void MapZoomOnDrag() //sync a zoom for the map with the slider value.
    {
        // mapzoom takes the slider value as is, with no snapping, unlike refresh and distance.
        dataController.playerSettings.mapzoom = AUXZoomSlider.value;
        gameController.UpdateMap(); // have to fire this to refresh the map after change
        gameController.heightFactorChangeEvent.Invoke();
        gameController.homeLocationChangeEvent.Invoke();
        dataController.SavePlayerPreferences();
    }

    public void SavePreferences()
    {
        dataController.SavePlayerPreferences();
    }

    public void SavePreferenceFromPanelButtonClick()
    {
        // Reads the distance slider again so the stored distance matches it even if no drag
        // handler ran; the int cast drops any fraction.
        dataController.playerSettings.playerSearchDst = (int)searchDistanceSlider.value;
        gameController.SettingsPanelDisplay.SetActive(false);
        dataController.SavePlayerPreferences();
        // Set after saving, so timeRemaining starts again from the refresh interval just saved.
        gameController.timeRemaining = dataController.playerSettings.refreshInterval;

    }
}
