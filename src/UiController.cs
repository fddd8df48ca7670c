/*
 * Drives the traffic view's on-screen controls. Button handlers flip a flag in
 * dataController.playerSettings, show or hide the matching panel and recolour the pressed button;
 * most then save preferences, and some fire a GameController event or start a coroutine on another
 * manager. In the other direction, when GameController raises uiChangeRequiringUpdateEvent,
 * SyncUiToCurrentSettings rebuilds panel visibility, slider and text values, button colours, map
 * position and preference fields from the saved settings. Handlers that use the managers looked up
 * in Start depend on Start having run. Coroutines started here, including ones that belong to
 * other managers, run on this component, so PreferencePanelButton's StopAllCoroutines ends all of
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Crosstales.FB;
using Mapbox.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

/// <summary>
/// Holds Inspector references to the panels, sliders, readouts and button images it drives. Values
/// shown in the UI are copied from dataController.playerSettings, which remains the source of truth
/// and is what SavePlayerPreferences writes.
/// </summary>
public class UIController : MonoBehaviour
{
    /// <summary>
    /// Shown and hidden together with playerSettings.jumperState, both at sync time and by
    /// AUXJumpToAirCraftToggleChange.
    /// </summary>
    public GameObject jumper;
    /// <summary>
    /// A copy of playerSettings.jumperState taken in SyncUiValues; nothing in this class reads it
    /// back.
    /// </summary>
    public bool UijumperStateBool;

    /// <summary>
    /// Start overwrites the ones it looks up. sceneChooser, popupHelpManager, cameraMover and
    /// flightHistoryProcessing are not looked up, so they must be set in the Inspector.
    /// </summary>
    public GameController.GameController gameController;
    public DataController.DataController dataController;
    public SkyGlassCombuLicenseManager skyGlassCombuLicenseManager;
    public SceneChooser sceneChooser;
    public PopupHelpManager popupHelpManager;
    public NewCameraMover cameraMover;
    public FlightHistoryProcessing flightHistoryProcessing;
    public LoadRapidApiAdsbxData LoadRapidApiAdsbxData; // The Mil Opts feed
    public LoadAdsbxApisData LoadAdsbxApisData; // The Civ Opts feed
    public PreferencesSlidersUpdate preferencesSlidersUpdate;
    public MapZoom mapZoom;
    public TypeListManager typeListManager;
    /// <summary>
    /// Private, so it is filled only by Start or by the null check in SyncUiPanelStates.
    /// </summary>
    private WatchListManager watchListManager;
    /// <summary>
    /// Null until watchlist auto refresh is first switched on in this session.
    /// </summary>
    private IEnumerator watchListAutoRefresh; // the running watchlist auto refresh, kept to stop it
    private EmergencyListManager emergencyListManager;
    private TrafficDataManager trafficDataManager;
    public TimeTravelMode timeTravelMode;

    //-----------------------------------------button prefabs
    public GameObject acTypeButtonPrefab;




    [HeaderAttribute("AUX PANELS")]
    public GameObject auxilaryPanel;
    public GameObject experimentalPanel;
    public GameObject timeTravelPanel;
    public GameObject acLabelsUIPanel;
    public GameObject searchPanel;
    public GameObject declutterPanel;
    public GameObject popupHelpPanel;
    public GameObject mapOptionsPanel;
    public GameObject locationChangePanel;
    public GameObject HudMdfImagePanel;
    public GameObject HudMdfButtonsPanel;
    /// <summary>
    /// Only its deeperDeetsPanel is used, by HudDeeperDeetsButtonPress.
    /// </summary>
    public HudElements hudElements;
    public GameObject favCamsPanel;
    public GameObject traceLengthPanel;
    /// <summary>
    /// Shared by both auto refresh modes: SyncUiPanelStates shows it while either flag is on.
    /// </summary>
    public GameObject autoRefreshAuxPanel;
    public GameObject heightFactorPanel;
    public GameObject mouseDampeningSliderPanel;
    public GameObject UiScaleSliderPanel;
    public GameObject trafficScalerSliderPanel;
    public GameObject airspaceButtonPanel;
    /// <summary>
    /// Hidden in Start and by CloseTraceColorPicker; nothing in this class shows it.
    /// </summary>
    public GameObject traceColorPickerObjectPanel;

    [HeaderAttribute("LIST PANELS")]
    public GameObject TypeListPanel;
    public GameObject WatchListPanel;
    public GameObject FlightHistoryPanel;
    public GameObject EmergencyPanel;
    public GameObject TFRmainPanel;
    public GameObject TFRdeetsPanel;
    [HeaderAttribute("TMP Readouts")]
    public TMP_Text traceLengthSliderTextReadout;
    /// <summary>
    /// Its text is taken as the hex code of the aircraft shown in the HUD, both for watchlist
    /// toggling and for the flight history lookup.
    /// </summary>
    public TMP_Text icaoFromHud;
    public TMP_Text timeTravelStartDate;
    [HeaderAttribute("TMP Inputs")]
    public TMP_InputField searchInputfieldText;
    public TMP_InputField testingInputFieldText;
    public TMP_InputField watchlistAddFromInput;
    [HeaderAttribute("SLIDERS")]
    public Slider trafficScalerSlider;
    public Slider heightFactorSlider;
    public Slider mouseSensitivitySlider;
    public Slider traceLengthSlider;
    /// <summary>
    /// SetAllToggleChange makes it non-interactable while load-all is on.
    /// </summary>
    public Slider uiSearchDistanctSlider;
    /// <summary>
    /// Snapped to a multiple of preferencesSlidersUpdate.refreshMultiplier wherever this class sets
    /// it.
    /// </summary>
    public Slider autoRefreshAuxSlider;
    [HeaderAttribute("Button Images")]
    public Image auxPanelButtonImage;
    public Image popupHelpButtonImage;
    public Image locationChangeAuxPanelButtonImage;
    public Image feedSourceMainUiImage;
    public Image autoRefreshImage;
    public Image milFlagButtonImage;
    public Image searchPanelButtonImage;
    public Image showTraceButtonImage;
    public Image showJumpterAudButtonImage;
    /// <summary>
    /// Turns grey rather than the off colour while mil mode keeps the declutter panel closed.
    /// </summary>
    public Image showLabelnDeclutterImage;
    public Image timeTravelModeAuxButtonImage;
    public Image typeListPanelAuxButtonImage;
    public Image watchListAuxButtonImage;
    public Image flightHistoryAuxButtonImage;
    public Image uiSliderPanelButtonImage;
    public Image mapOptionsAuxButtonImage;
    public Image acLabelCallImage;
    public Image acLabelTypeButtonImage;
    public Image acLabelStatsButtonImage;
    public Image acLabelIconButtonImage;
    public Image acLabelNormiesImage;
    public Image acLabelsMilOpsImage;
    public Image acLabelsMaskedImage;
    public Image acLabelEmergencyImage;
    public Image autoRefrshWatchListImage;
    public Image typePanelIsolateModeButton;
    public Image hudMfdMakeFavButtonImage;
    public Image hudMfdDeeperDeetsButtonImage;
    public Image hudMfdFlightHistoryButtonImage;
    public Image addToWatchListInputHexButton;



    [HeaderAttribute("TEXT FIELDS / INPUTS")]
    public TMP_Text uiSeachDistanceReadout;
    public TMP_InputField uiSearchLocInputField;
    public TMP_Text uiSearchReadoutLat;
    public TMP_Text uiSeachReadoutLon;
    public TMP_Text TFRdeetsPanelText;
    public TMP_Text autoRefreshAuxReadout;

    [HeaderAttribute("Other")]
    public Toggle loadAllSearchDistanceToggle;
    /// <summary>
    /// Per-category colours for the four label filter buttons, set in the Inspector. The other
    /// buttons take their on/off colours from UiColors instead.
    /// </summary>
    public Color32 buttonColorNormies;
    public Color32 buttonColorMil;
    public Color32 buttonColorMasked;
    public Color32 buttonColorEmer;
    public Color32 buttonColorOff;

    /// <summary>
    /// Found in Start; supplies the shared on/off colours and the three feed-source colours.
    /// </summary>
    public UiColors uiColors;




    [HeaderAttribute("Preferences Panel")]
    public TMP_Text prefsPanel_fileSavePathText;
    public TMP_Text prefPanel_DirectFeedIpInput;
    public TMP_Text prefPanel_DirectFeedUUIDInput;


    /// <summary>
    /// Mirrors of the saved direct feed flags, refreshed in SyncUiValues.
    /// </summary>
    public bool directFeedReceiverIPBool;
    public bool directFeedReceiverUUIDBool;


    /// <summary>
    /// Looks up the scene components first, then subscribes to GameController's events, so those
    /// events reach no handler here if they are raised before Start runs. FindObjectOfType returns
    /// the first active object of the type, or null when there is none.
    /// </summary>
    private void Start()
    {
        gameController = FindObjectOfType<GameController.GameController>();
        dataController = FindObjectOfType<DataController.DataController>();
        skyGlassCombuLicenseManager = FindObjectOfType<SkyGlassCombuLicenseManager>();
        LoadRapidApiAdsbxData = FindObjectOfType<LoadRapidApiAdsbxData>();
        LoadAdsbxApisData = FindObjectOfType<LoadAdsbxApisData>();

        watchListManager = FindObjectOfType<WatchListManager>();
        typeListManager = FindObjectOfType<TypeListManager>();
        emergencyListManager = FindObjectOfType<EmergencyListManager>();
        trafficDataManager = FindObjectOfType<TrafficDataManager>();
        timeTravelMode = FindObjectOfType<TimeTravelMode>();

        preferencesSlidersUpdate = FindObjectOfType<PreferencesSlidersUpdate>();
        mapZoom = FindObjectOfType<MapZoom>();

        uiColors = FindObjectOfType<UiColors>();



        // Every settings-wide refresh goes through this one listener.
        gameController.uiChangeRequiringUpdateEvent.AddListener(SyncUiToCurrentSettings);
        // The four label switches raise this event; the listener recomputes the combined labels
        // flag.
        gameController.trafficLabelsChangeEvent.AddListener(SyncGlobalLabelsState);


        traceColorPickerObjectPanel.SetActive(false);


    }

    /// <summary>
    /// Rebuilds the whole UI from saved settings in a fixed order: values, panel visibility, button
    /// colours, map, then preference fields.
    /// </summary>
    public void SyncUiToCurrentSettings()
    {
        SyncUiValues();
        SyncUiPanelStates();
        SyncAcLabelBtnImageColors();
        SetupFlatMap();
        SyncPreferencePanelValues();
        // Fired last, after SyncUiValues has applied masterUiScale to the canvas scaler, so scale
        // listeners see the restored values.
        gameController.elementScaleChangeEvent.Invoke();
    }

    /// <summary>
    /// Panel visibility comes straight from the saved flags. FlightHistoryPanel, EmergencyPanel and
    /// the HUD buttons panel are left as they are.
    /// </summary>
    public void SyncUiPanelStates()
    {
        jumper.SetActive(dataController.playerSettings.jumperState);
        auxilaryPanel.SetActive(dataController.playerSettings.auxPanelBool);
        experimentalPanel.SetActive(dataController.playerSettings.experimentalPanelShowingBool);
        timeTravelPanel.SetActive(dataController.playerSettings.timeTravelModelActiveBool);
        locationChangePanel.SetActive(dataController.playerSettings.locationPanelbool);
        mapOptionsPanel.SetActive(dataController.playerSettings.showMapOptionsPanelBool);
        searchPanel.SetActive(dataController.playerSettings.searchPanelBool);
        traceLengthPanel.SetActive(dataController.playerSettings.showTracesPanelBool);
        // Either auto refresh mode needs the interval slider, so the panel stays visible while at
        // least one of the two flags is on.
        if (dataController.playerSettings.autoRefreshBool || dataController.playerSettings.autoRefreshWatchListBool)
        {
            autoRefreshAuxPanel.SetActive(true);
        }
        else
        {
            autoRefreshAuxPanel.SetActive(false);
        }
        declutterPanel.SetActive(dataController.playerSettings.declutterPaneBool);
        // One flag drives all three slider panels, the same grouping ShowUiSliders uses.
        UiScaleSliderPanel.SetActive(dataController.playerSettings.uiSlidersPanelBool);
        mouseDampeningSliderPanel.SetActive(dataController.playerSettings.uiSlidersPanelBool);
        heightFactorPanel.SetActive(dataController.playerSettings.uiSlidersPanelBool);
        WatchListPanel.SetActive(dataController.playerSettings.watchlistPanelShowingBool);
        // A visible watchlist panel gets its aircraft buttons rebuilt by a coroutine that runs on
        // this component.
        if (dataController.playerSettings.watchlistPanelShowingBool)
        {
            // Looked up again so that a call made before Start has filled the private field still
            // finds the manager.
            if (watchListManager == null)
            {
                watchListManager = FindObjectOfType<WatchListManager>();
            }
            StartCoroutine(watchListManager.RebuildWatchlistAcButtonList());
        }
        popupHelpPanel.SetActive(dataController.playerSettings.showPopupHelpBool);
        TypeListPanel.SetActive(dataController.playerSettings.typeListPanelShowingBool);
    }

    /// <summary>
    /// The four label-filter buttons take their own colours from this component; all other buttons
    /// use the shared on/off colours from UiColors, except the declutter button, grey in mil mode.
    /// </summary>
    public void SyncAcLabelBtnImageColors()
    {
        if (dataController.playerSettings.auxPanelBool)
        {
            auxPanelButtonImage.color = uiColors.buttonColorOn;
        }
        else
        {
            auxPanelButtonImage.color = uiColors.buttonColorOff;
        }

        if (dataController.playerSettings.showPopupHelpBool)
        {
            popupHelpButtonImage.color = uiColors.buttonColorOn;
        }
        else
        {
            popupHelpButtonImage.color = uiColors.buttonColorOff;
        }
        if (dataController.playerSettings.locationPanelbool)
        {
            locationChangeAuxPanelButtonImage.color = uiColors.buttonColorOn;
        }
        else
        {
            locationChangeAuxPanelButtonImage.color = uiColors.buttonColorOff;
        }
        if (dataController.playerSettings.autoRefreshBool)
        {
            autoRefreshImage.color = uiColors.buttonColorOn;
        }
        else
        {
            autoRefreshImage.color = uiColors.buttonColorOff;
        }
        if (dataController.playerSettings.autoRefreshWatchListBool)
        {
            autoRefrshWatchListImage.color = uiColors.buttonColorOn;
        }
        else
        {
            autoRefrshWatchListImage.color = uiColors.buttonColorOff;
        }
        if (dataController.playerSettings.milFlag)
        {
            milFlagButtonImage.color = uiColors.buttonColorOn;
        }
        else
        {
            milFlagButtonImage.color = uiColors.buttonColorOff;
        }

        if (dataController.playerSettings.timeTravelModelActiveBool)
        {
            timeTravelModeAuxButtonImage.color = uiColors.buttonColorOn;
        }
        else
        {
            timeTravelModeAuxButtonImage.color = uiColors.buttonColorOff;
        }

        if (dataController.playerSettings.jumperState)
        {
            showJumpterAudButtonImage.color = uiColors.buttonColorOn;
        }
        else
        {
            showJumpterAudButtonImage.color = uiColors.buttonColorOff;
        }
        // An open declutter panel keeps the on colour even in mil mode; grey appears only when
        // declutter is off and mil mode is on.
        if (dataController.playerSettings.declutterPaneBool)
        {
            showLabelnDeclutterImage.color = uiColors.buttonColorOn;
        }
        else if (dataController.playerSettings.milFlag)
        {
            showLabelnDeclutterImage.color = Color.gray;
        }
        else
        {
            showLabelnDeclutterImage.color = uiColors.buttonColorOff;
        }
        if (dataController.playerSettings.searchPanelBool)
        {
            searchPanelButtonImage.color = uiColors.buttonColorOn;
        }
        else
        {
            searchPanelButtonImage.color = uiColors.buttonColorOff;
        }
        if (dataController.playerSettings.showTracesPanelBool)
        {
            showTraceButtonImage.color = uiColors.buttonColorOn;
        }
        else
        {
            showTraceButtonImage.color = uiColors.buttonColorOff;
        }

        if (dataController.playerSettings.watchlistPanelShowingBool)
        {
            watchListAuxButtonImage.color = uiColors.buttonColorOn;
        }
        else
        {
            watchListAuxButtonImage.color = uiColors.buttonColorOff;
        }
        if (dataController.playerSettings.typeListPanelShowingBool)
        {
            typeListPanelAuxButtonImage.color = uiColors.buttonColorOn;
        }
        else
        {
            typeListPanelAuxButtonImage.color = uiColors.buttonColorOff;
        }
        if (dataController.playerSettings.flightHistoryPanelShowingBool)
        {
            flightHistoryAuxButtonImage.color = uiColors.buttonColorOn;
        }
        else
        {
            flightHistoryAuxButtonImage.color = uiColors.buttonColorOff;
        }

        if (dataController.playerSettings.hudMfdDeeperDeetsShowingBool)
        {
            hudMfdDeeperDeetsButtonImage.color = uiColors.buttonColorOn;
        }
        else
        {
            hudMfdDeeperDeetsButtonImage.color = uiColors.buttonColorOff;
        }
        if (dataController.playerSettings.showMapOptionsPanelBool)
        {
            mapOptionsAuxButtonImage.color = uiColors.buttonColorOn;
        }
        else
        {
            mapOptionsAuxButtonImage.color = uiColors.buttonColorOff;
        }
        if (dataController.playerSettings.uiSlidersPanelBool)
        {
            uiSliderPanelButtonImage.color = uiColors.buttonColorOn;
        }
        else
        {
            uiSliderPanelButtonImage.color = uiColors.buttonColorOff;
        }
        if (dataController.playerSettings.acLabelCallGlobalState)
        {
            acLabelCallImage.color = uiColors.buttonColorOn;
        }
        else
        {
            acLabelCallImage.color = uiColors.buttonColorOff;
        }
        if (dataController.playerSettings.acLabelTypeGlobalState)
        {
            acLabelTypeButtonImage.color = uiColors.buttonColorOn;
        }
        else
        {
            acLabelTypeButtonImage.color = uiColors.buttonColorOff;
        }
        if (dataController.playerSettings.acLabelStatsGlobalState)
        {
            acLabelStatsButtonImage.color = uiColors.buttonColorOn;
        }
        else
        {
            acLabelStatsButtonImage.color = uiColors.buttonColorOff;
        }
        if (dataController.playerSettings.acLabelIconGlobalState)
        {
            acLabelIconButtonImage.color = uiColors.buttonColorOn;
        }
        else
        {
            acLabelIconButtonImage.color = uiColors.buttonColorOff;
        }
        if (dataController.playerSettings.acLabelsNormies)
        {
            acLabelNormiesImage.color = buttonColorNormies;
        }
        else
        {
            acLabelNormiesImage.color = buttonColorOff;
        }
        if (dataController.playerSettings.acLabelsMilOps)
        {
            acLabelsMilOpsImage.color = buttonColorMil;
        }
        else
        {
            acLabelsMilOpsImage.color = buttonColorOff;
        }
        if (dataController.playerSettings.acLabelsMasked)
        {
            acLabelsMaskedImage.color = buttonColorMasked;
        }
        else
        {
            acLabelsMaskedImage.color = buttonColorOff;
        }
        if (dataController.playerSettings.acLabelsEmergnecy)
        {
            acLabelEmergencyImage.color = buttonColorEmer;
        }
        else
        {
            acLabelEmergencyImage.color = buttonColorOff;
        }

        // Direct feed takes precedence only outside mil mode. IP or UUID on with mil off gives the
        // direct feed colour and returns early. Mil on gives the mil colour whatever the direct
        // feed flags are. Otherwise the internet feed colour is used. The early return skips
        // nothing only while this block stays last in the method.
        if (dataController.playerSettings.directFeedReceiverIPBool || dataController.playerSettings.directFeedUUIDBool)
        {
            if (!dataController.playerSettings.milFlag)
            {
                feedSourceMainUiImage.color = uiColors.buttonColorDirectFeedMode;
                return;
            }
        }
        if (dataController.playerSettings.milFlag)
        {
            feedSourceMainUiImage.color = uiColors.buttonColorMilOpsMode;
        }
        else
        {
            feedSourceMainUiImage.color = uiColors.buttonColorInternetFeedMode;
        }
    }

    /// <summary>
    /// Pushes saved numbers and strings into sliders and readouts. Several groups are copied only
    /// while their panel flag is on, so a caller opening a panel must set its flag before calling,
    /// as ShowLocationChangeButtonPressed does.
    /// </summary>
    public void SyncUiValues()
    {
        directFeedReceiverIPBool = dataController.playerSettings.directFeedReceiverIPBool;
        directFeedReceiverUUIDBool = dataController.playerSettings.directFeedUUIDBool;
        UijumperStateBool = dataController.playerSettings.jumperState;



        // A null saved address leaves the input's current text untouched.
        if (dataController.playerSettings.directFeedIpAddress != null)
        {
            preferencesSlidersUpdate.directFeedIpAddressInput.text = dataController.playerSettings.directFeedIpAddress;
        }

        if (dataController.playerSettings.directFeedUUIDAddress != null)
        {
            preferencesSlidersUpdate.directFeedUUIDAddressInput.text = dataController.playerSettings.directFeedUUIDAddress;
        }

        // Mouse sensitivity and canvas scale are applied even when the slider panel is hidden;
        // only the slider positions depend on uiSlidersPanelBool.
        gameController.mouseSensitivityGlobal = dataController.playerSettings.mouseSensitivityFactor;
        gameController.canvasScaler.scaleFactor = dataController.playerSettings.masterUiScale;

        if (dataController.playerSettings.uiSlidersPanelBool)
        {
            heightFactorSlider.value = dataController.playerSettings.relativeAltitudeMasterFactor;
            mouseSensitivitySlider.value = dataController.playerSettings.mouseSensitivityFactor;
            trafficScalerSlider.value = dataController.playerSettings.trafficScaleFactor;
        }


        gameController.LocationReadoutText.text = dataController.playerSettings.playerHomeLocString;
        if (dataController.playerSettings.locationPanelbool)
        {
            uiSeachDistanceReadout.text = dataController.playerSettings.playerSearchDst.ToString();
            uiSearchDistanctSlider.value = dataController.playerSettings.playerSearchDst;
            uiSearchReadoutLat.text = dataController.playerSettings.playerLat.ToString();
            uiSeachReadoutLon.text = dataController.playerSettings.playerLon.ToString();

            // An empty or null home string is replaced in the settings object itself with a
            // prompt. The jumper readout below and later readouts show that prompt too, and it is
            // not saved here.
            if (dataController.playerSettings.playerHomeLocString == "" || dataController.playerSettings.playerHomeLocString == null)
            {
                dataController.playerSettings.playerHomeLocString = "ENTER A NEW LOCATION";
            }
            uiSearchLocInputField.text = dataController.playerSettings.playerHomeLocString;
        }
        // Produces a three-line readout: the home string, then "lat: " with the latitude, then
        // "lon: " with the longitude. The coordinates use the default ToString of the stored
        // values.
        if (dataController.playerSettings.jumperState)
        {
            cameraMover.locationReadout.text =
                    dataController.playerSettings.playerHomeLocString +
                    "\nlat: " + dataController.playerSettings.playerLat +
                    "\nlon: " + dataController.playerSettings.playerLon;
        }

        mapZoom.mapSlider.value = dataController.playerSettings.mapzoom;
        // The stored seconds are decoded once for the GameController and again for the slider, so
        // both end up holding the same decoded depth.
        if (dataController.playerSettings.showTracesPanelBool)
        {
            gameController.TraceDepthChange(gameController.TraceHistoryDepthDecode(dataController.playerSettings.traceHistorySearchInSecs));
            traceLengthSlider.value = gameController.TraceHistoryDepthDecode(dataController.playerSettings.traceHistorySearchInSecs);
        }

        // Traffic auto refresh is resumed by setting isRoundActive. This method only ever sets it
        // to true, never to false.
        if (dataController.playerSettings.autoRefreshBool || dataController.playerSettings.autoRefreshWatchListBool)
        {
            UpdateAuxAutoRefreshSliderPanelValues();
            if (dataController.playerSettings.autoRefreshBool == true)
            {
                gameController.isRoundActive = true;
            }
        }

        // Assigning isOn raises the toggle's onValueChanged when the value actually changes.
        loadAllSearchDistanceToggle.isOn = dataController.playerSettings.loadAllToggleBool;
    }

    /// <summary>
    /// The saved lat/lon becomes the point of interest (lon in x, lat in y) before the map is
    /// redrawn at the saved zoom.
    /// </summary>
    public void SetupFlatMap()
    {
        // Example: lat 51.5 and lon -0.1 give cordsImport (51.5, -0.1) for UpdateMap and
        // poiVector2D (-0.1, 51.5). ResetMap swaps them back before its own UpdateMap calls.
        Vector2d cordsImport = new Vector2d(dataController.playerSettings.playerLat, dataController.playerSettings.playerLon);
        gameController.poiVector2D = new Vector2d(cordsImport.y, cordsImport.x);
        mapOptionsPanel.SetActive(dataController.playerSettings.showMapOptionsPanelBool);
        // The style is applied before UpdateMap redraws at the saved position and zoom.
        gameController.MapChangeStyle(dataController.playerSettings.currentMapStyle);
        gameController.goMap.UpdateMap(cordsImport, dataController.playerSettings.mapzoom);
        // utcOffset is refreshed from the time travel component every time the map is set up.
        gameController.utcOffset = gameController.timeTravelMode.GetHomeTimeOffset();
        // Draws the search distance box once the map has its position.
        preferencesSlidersUpdate.RenderSearchDistanceBox();
    }

    /// <summary>
    /// Runs the DataController coroutine on this component.
    /// </summary>
    public void ResetWatchListFromPreferencesButtonPress()
    {
        StartCoroutine(dataController.ResetWatchList());
    }
    /// <summary>
    /// Order: wipe the settings, clear traffic, show the login canvas, hide the settings panel
    /// (which also saves the wiped settings), then log out.
    /// </summary>
    public void ResetAllPrefsFromPreferencesButtonPress()
    {
        dataController.ResetaAllPrefs();
        gameController.ClearManually();
        gameController.loginCanvas.enabled = true;
        PreferencesCloseWoSave();
        skyGlassCombuLicenseManager.LogoutButtonPress();
    }

    /// <summary>
    /// Clears the list before hiding the panel. EmergencyPanelToggle, by contrast, only flips
    /// visibility and keeps the list.
    /// </summary>
    public void EmergencyPanelClose()
    {
        emergencyListManager.ClearEmerAcList();
        EmergencyPanel.SetActive(false);
    }

    /// <summary>
    /// The flag is saved before the scene load, so it is already stored when the new scene starts.
    /// </summary>
    public void SwitchToRoundMap()
    {
        dataController.playerSettings.isRoundMapBool = true;
        dataController.SavePlayerPreferences();
        sceneChooser.LoadScene("Traffic_RoundMap");
    }

    public void SwitchToFlatMap()
    {
        dataController.playerSettings.isRoundMapBool = false;
        dataController.SavePlayerPreferences();
        sceneChooser.LoadScene("Traffic_FlatMap");
    }
    public void EmergencyPanelToggle()
    {
        EmergencyPanel.SetActive(!EmergencyPanel.activeSelf);
    }
    /// <summary>
    /// Closes both TFR panels; nothing in this class opens them.
    /// </summary>
    public void TFRPanelClose()
    {
        TFRmainPanel.SetActive(false);
        TFRdeetsPanel.SetActive(false);
    }

    /// <summary>
    /// Isolate mode lives only on GameController and is not saved; ShowTypeListPanelSwitch also
    /// clears it.
    /// </summary>
    public void IsolateModeToggleChange(Image image)
    {
        if (gameController.isolateMode)
        {
            image.color = uiColors.buttonColorOff;
            gameController.isolateMode = false;
        }
        else
        {
            image.color = uiColors.buttonColorOn;
            gameController.isolateMode = true;
        }
    }

    /// <summary>
    /// Whichever way the panel goes, this resets isolate and type select modes, empties
    /// typePanelActiveTypesList, fires typeListModeChangeEvent and saves. Closing also clears both
    /// button lists and hides the aircraft list panel; opening refreshes the type buttons.
    /// </summary>
    public void ShowTypeListPanelSwitch(Image button)
    {
        if (dataController.playerSettings.typeListPanelShowingBool)
        {
            dataController.playerSettings.typeListPanelShowingBool = false;
            button.color = uiColors.buttonColorOff;
            StartCoroutine(typeListManager.ClearACTypeButtons()); // Ac Type Buttons live in the typePanel
            StartCoroutine(typeListManager.ClearACButtons());
            gameController.acListPanel.SetActive(false);
        }
        else
        {
            dataController.playerSettings.typeListPanelShowingBool = true;
            button.color = uiColors.buttonColorOn;
            StartCoroutine(typeListManager.RefreshTypeListButtons());
        }
        gameController.typeListPanel.SetActive(dataController.playerSettings.typeListPanelShowingBool);
        gameController.isolateMode = false;
        gameController.typeSelectMode = false;
        dataController.typePanelActiveTypesList.Clear();
        gameController.typeListModeChangeEvent.Invoke();
        dataController.SavePlayerPreferences();
    }

    /// <summary>
    /// Closing the watchlist also clears the saved watchlist auto refresh flag. This method changes
    /// the flag only; a loop held in watchListAutoRefresh is stopped only by
    /// RefreshWatchlistButtonListPress or by StopAllCoroutines.
    /// </summary>
    public void WatchListAuxPanelButtonPress()
    {
        if (dataController.playerSettings.watchlistPanelShowingBool)
        {
            dataController.playerSettings.watchlistPanelShowingBool = false;
            dataController.playerSettings.autoRefreshWatchListBool = false;
        }
        else
        {
            dataController.playerSettings.watchlistPanelShowingBool = true;
        }
        ShowWatchList();
    }

    /// <summary>
    /// Applies the current watchlistPanelShowingBool, so callers set the flag first.
    /// </summary>
    public void ShowWatchList()
    {
        if (dataController.playerSettings.watchlistPanelShowingBool)
        {
            dataController.playerSettings.watchlistPanelShowingBool = true;
            watchListAuxButtonImage.color = uiColors.buttonColorOn;
            WatchListPanel.SetActive(true);
            // Clear is started before Build, so clearing runs up to its first yield before
            // building begins.
            StartCoroutine(watchListManager.ClearFavAcButtons());
            StartCoroutine(watchListManager.BuildFavAcButtons());
        }
        else
        {
            dataController.playerSettings.watchlistPanelShowingBool = false;
            watchListAuxButtonImage.color = uiColors.buttonColorOff;
            StartCoroutine(watchListManager.ClearFavAcButtons());
            WatchListPanel.SetActive(false);
        }
        dataController.SavePlayerPreferences();

    }


    /// <summary>
    /// Toggles the HUD aircraft's watchlist membership using its hex text. Adding also rebuilds the
    /// watchlist buttons; removing does not.
    /// </summary>
    public void HudMfdAddToWatchList()
    {
        if (dataController.IsInWatchlistAc(icaoFromHud.text))
        {
            gameController.RemoveAcFromFavoriteListString(icaoFromHud.text);
            StartCoroutine(gameController.SaveFavoritesListtoPrefs());
            hudMfdMakeFavButtonImage.color = uiColors.buttonColorOff;
        }
        else
        {
            gameController.AddACtoFavoriteList(icaoFromHud.text);
            StartCoroutine(gameController.SaveFavoritesListtoPrefs());
            hudMfdMakeFavButtonImage.color = uiColors.buttonColorOn;
            StartCoroutine(watchListManager.RebuildWatchlistFromAdd());
        }
        dataController.SavePlayerPreferences();
    }

    /// <summary>
    /// The saved flag and the HUD buttons panel are flipped together.
    /// </summary>
    public void FlipHudMfdButtonPress()
    {
        if (dataController.playerSettings.hudMfdPanelShowingBool)
        {
            dataController.playerSettings.hudMfdPanelShowingBool = false;
            HudMdfButtonsPanel.SetActive(false);
        }
        else
        {
            dataController.playerSettings.hudMfdPanelShowingBool = true;
            HudMdfButtonsPanel.SetActive(true);
        }
        dataController.SavePlayerPreferences();
    }

    /// <summary>
    /// Only opens panels: each one is shown if its flag is off, and neither is ever closed here.
    /// The hex code is placed in the flight history input, and no search is started.
    /// </summary>
    public void HudFlightHistoryButtonPress()
    {
        if (!dataController.playerSettings.flightHistoryPanelShowingBool)
        {
            dataController.playerSettings.flightHistoryPanelShowingBool = true;
            FlightHistoryPanel.SetActive(true);
        }
        if (!dataController.playerSettings.timeTravelModelActiveBool)
        {
            dataController.playerSettings.timeTravelModelActiveBool = true;
            timeTravelPanel.SetActive(true);
        }
        flightHistoryProcessing.hexCodeInput.text = icaoFromHud.text;
        dataController.SavePlayerPreferences();
    }

    /// <summary>
    /// Keys off the panel's own activeSelf rather than the saved flag, so the flag follows whatever
    /// the panel currently shows.
    /// </summary>
    public void HudDeeperDeetsButtonPress(Image image)
    {
        if (!hudElements.deeperDeetsPanel.activeSelf)
        {
            hudElements.deeperDeetsPanel.SetActive(true);
            dataController.playerSettings.hudMfdDeeperDeetsShowingBool = true;
            image.color = uiColors.buttonColorOn;
        }
        else
        {
            hudElements.deeperDeetsPanel.SetActive(false);
            dataController.playerSettings.hudMfdDeeperDeetsShowingBool = false;
            image.color = uiColors.buttonColorOff;
        }
        dataController.SavePlayerPreferences();
    }

    /// <summary>
    /// Manual rebuild, using the same coroutine that SyncUiPanelStates uses.
    /// </summary>
    public void RebuildWatchlistButtonListPress()
    {
        StartCoroutine(watchListManager.RebuildWatchlistAcButtonList());
    }
    /// <summary>
    /// Off stops the loop that on started. The flag can be saved on from an earlier session, with
    /// no loop running.
    /// </summary>
    public void RefreshWatchlistButtonListPress()
    {
        if (dataController.playerSettings.autoRefreshWatchListBool)
        {
            dataController.playerSettings.autoRefreshWatchListBool = false;
            autoRefrshWatchListImage.color = uiColors.buttonColorOff;
            if (watchListAutoRefresh != null)
            {
                // Stops only the loop this component started and kept in watchListAutoRefresh.
                StopCoroutine(watchListAutoRefresh);
            }
        }
        else
        {
            dataController.playerSettings.autoRefreshWatchListBool = true;
            autoRefrshWatchListImage.color = uiColors.buttonColorOn;
            // The enumerator is stored before it is started, so the same instance can be stopped
            // later.
            watchListAutoRefresh = watchListManager.AutoRefreshWatchList();
            StartCoroutine(watchListAutoRefresh);
        }
        dataController.SavePlayerPreferences();
    }

    public void ShowAllWatchListTracesButtonPress()
    {
        StartCoroutine(watchListManager.ShowAllWatchListTraces());
    }

    /// <summary>
    /// Saves right after starting the coroutine, and the coroutine saves again when it finishes.
    /// </summary>
    public void AddToWatchlistFromHexInput(TMP_InputField hexInputField)
    {
        StartCoroutine(AddToWatchListFromInputCoroutine(hexInputField));
        dataController.SavePlayerPreferences();
    }

    /// <summary>
    /// Empty input and duplicates only post a message to debugText. A new hex code is added,
    /// echoed, cleared from the input, and then the coroutine waits for the watchlist rebuild to
    /// finish.
    /// </summary>
    public IEnumerator AddToWatchListFromInputCoroutine(TMP_InputField hexInputField)
    {
        if (hexInputField.text != "")
        {
            if (!dataController.IsInWatchlistAc(hexInputField.text))
            {
                gameController.AddACtoFavoriteList(hexInputField.text);
                // The message reads the input before the next line clears it.
                gameController.debugText.text = "[ Hex code [" + hexInputField.text + "] added to Watchlist ]";
                hexInputField.text = "";
                yield return StartCoroutine(watchListManager.RebuildWatchlistFromAdd());
            }
            else
            {
                gameController.debugText.text = "[ Hex code already in Watchlist ]";
            }
        }
        else
        {
            gameController.debugText.text = "[ Enter a hex code to add to the Watchlist ]";
        }
        dataController.SavePlayerPreferences();
    }

    public void ResetAddHexToWatchlistButtonColor()
    {
        addToWatchListInputHexButton.color = uiColors.buttonColorOff;
    }

    /// <summary>
    /// The float slider value is truncated, so 12.7 becomes 12.
    /// </summary>
    public void TracesDepthSliderChangeFromUI()
    {
        gameController.TraceDepthChange((int)traceLengthSlider.value);
        dataController.SavePlayerPreferences();
    }

    /// <summary>
    /// Snaps the slider to the nearest multiple of refreshMultiplier. For example, 37 with a
    /// multiplier of 10 gives 3.7, which rounds to 4, so 40 seconds.
    /// </summary>
    public void AutoRefreshAuxSliderChange()
    {
        autoRefreshAuxSlider.value =
            Mathf.Round(autoRefreshAuxSlider.value / preferencesSlidersUpdate.refreshMultiplier) * preferencesSlidersUpdate.refreshMultiplier;
        autoRefreshAuxReadout.text = "Auto Refresh: " + autoRefreshAuxSlider.value.ToString() + " sec";
        // The snapped value is stored as whole seconds.
        dataController.playerSettings.refreshInterval = (int)autoRefreshAuxSlider.value;
        dataController.SavePlayerPreferences();
    }

    /// <summary>
    /// Saved before the event fires, so listeners that read the settings see the new factor.
    /// </summary>
    public void HeightFactorSliderChange()
    {
        dataController.playerSettings.relativeAltitudeMasterFactor = heightFactorSlider.value;
        dataController.SavePlayerPreferences();
        gameController.heightFactorChangeEvent.Invoke();
    }

    /// <summary>
    /// Same order as the height factor: store, save, then raise elementScaleChangeEvent.
    /// </summary>
    public void TrafficCanvasScalerSliderChange()
    {
        dataController.playerSettings.trafficScaleFactor = trafficScalerSlider.value;
        dataController.SavePlayerPreferences();
        gameController.elementScaleChangeEvent.Invoke();
    }

    /// <summary>
    /// cameraMover applies the new factor before it is saved.
    /// </summary>
    public void MouseSensitivitySliderChange()
    {
        dataController.playerSettings.mouseSensitivityFactor = mouseSensitivitySlider.value;
        cameraMover.MouseSensitivityChange();
        dataController.SavePlayerPreferences();
    }

    /// <summary>
    /// Toggles the popupHelpManager's panel, not the popupHelpPanel field that SyncUiPanelStates
    /// uses.
    /// </summary>
    public void HelpButtonPressed(Image button)
    {
        if (dataController.playerSettings.showPopupHelpBool)
        {
            dataController.playerSettings.showPopupHelpBool = false;
            button.color = uiColors.buttonColorOff;
            popupHelpManager.popupPanel.SetActive(false);
        }
        else
        {
            dataController.playerSettings.showPopupHelpBool = true;
            popupHelpManager.popupPanel.SetActive(true);
            button.color = uiColors.buttonColorOn;
        }
        dataController.SavePlayerPreferences();
    }

    /// <summary>
    /// SyncUiValues fills the location readouts only while locationPanelbool is true, which is why
    /// the flag is set before it is called.
    /// </summary>
    public void ShowLocationChangeButtonPressed(Image button)
    {
        if (dataController.playerSettings.locationPanelbool)
        {
            dataController.playerSettings.locationPanelbool = false;
            locationChangePanel.SetActive(false);
            button.color = uiColors.buttonColorOff;
        }
        else
        {
            dataController.playerSettings.locationPanelbool = true;
            locationChangePanel.SetActive(true);
            SyncUiValues();
            button.color = uiColors.buttonColorOn;
        }
        dataController.SavePlayerPreferences();
    }

    /// <summary>
    /// Same effect as PreferencePanelButton.
    /// </summary>
    public void PreferecnesButtonPressed()
    {
        PreferencePanelButton();
    }

    /// <summary>
    /// Starts GameController's ResetRound coroutine on this component.
    /// </summary>
    public void AUXRefreshButtonPressed()
    {
        StartCoroutine(gameController.ResetRound());
    }

    public void AUXShowMapOptionPanel(Image button)
    {
        if (dataController.playerSettings.showMapOptionsPanelBool)
        {
            dataController.playerSettings.showMapOptionsPanelBool = false;
            mapOptionsPanel.SetActive(false);

            button.color = uiColors.buttonColorOff;
        }
        else
        {
            dataController.playerSettings.showMapOptionsPanelBool = true;
            mapOptionsPanel.SetActive(true);
            button.color = uiColors.buttonColorOn;
        }
        dataController.SavePlayerPreferences();
    }

    /// <summary>
    /// Redraws at zoom 16 and then at the saved zoom, converting poiVector2D (lon, lat) back to
    /// (lat, lon). The second call sets the final view.
    /// </summary>
    public void ResetMap()
    {
        gameController.debugText.text = "[ RESETTING MAP - PLEASE WAIT ]";

        gameController.goMap.UpdateMap(new Vector2d(gameController.poiVector2D.y, gameController.poiVector2D.x), 16);
        // The (int) cast drops any fraction of the saved zoom, so 14.8 becomes 14.
        gameController.goMap.UpdateMap(new Vector2d(gameController.poiVector2D.y, gameController.poiVector2D.x), (int)dataController.playerSettings.mapzoom);
        gameController.debugText.text = "[ RESETTING MAP - COMPLETE ]";
    }

    /// <summary>
    /// Time travel and flight history open and close as a pair, keyed off
    /// FlightHistoryPanel.activeSelf.
    /// </summary>
    public void AUXShowFlightHistoryPanel(Image button)
    {
        if (FlightHistoryPanel.activeSelf)
        {
            button.color = uiColors.buttonColorOff;
            dataController.playerSettings.timeTravelModelActiveBool = false;
            dataController.playerSettings.flightHistoryPanelShowingBool = false;
            timeTravelPanel.SetActive(false);
            FlightHistoryPanel.SetActive(false);
        }
        else
        {
            button.color = uiColors.buttonColorOn;
            dataController.playerSettings.timeTravelModelActiveBool = true;
            dataController.playerSettings.flightHistoryPanelShowingBool = true;
            timeTravelPanel.SetActive(true);
            FlightHistoryPanel.SetActive(true);
        }
        dataController.SavePlayerPreferences();
    }

    /// <summary>
    /// Same pattern as the other aux switches: flag, panel, button colour, then save.
    /// </summary>
    public void AUXJumpToAirCraftToggleChange(Image button)
    {
        if (dataController.playerSettings.jumperState)
        {
            dataController.playerSettings.jumperState = false;
            button.color = uiColors.buttonColorOff;
            jumper.SetActive(false);
        }
        else
        {
            dataController.playerSettings.jumperState = true;
            button.color = uiColors.buttonColorOn;
            jumper.SetActive(true);
        }
        dataController.SavePlayerPreferences();
    }

    public void CloseTraceColorPicker()
    {
        traceColorPickerObjectPanel.SetActive(false);
    }

    /// <summary>
    /// Turning traces off clears drawn paths and trace-marked traffic. Turning them on reapplies
    /// the current slider depth through TracesDepthSliderChangeFromUI, which also saves.
    /// </summary>
    public void AUXShowTraceToggleChange()
    {
        if (dataController.playerSettings.showTracesPanelBool)
        {
            dataController.playerSettings.showTracesPanelBool = false;
            showTraceButtonImage.color = uiColors.buttonColorOff;
            traceLengthPanel.SetActive(false);
            StartCoroutine(gameController.ClearAllTracePaths());
            StartCoroutine(gameController.ClearAllTraceMarkedTraffic());
        }
        else
        {
            dataController.playerSettings.showTracesPanelBool = true;
            showTraceButtonImage.color = uiColors.buttonColorOn;
            traceLengthPanel.SetActive(true);
            TracesDepthSliderChangeFromUI();
        }
        dataController.SavePlayerPreferences();
    }

    /// <summary>
    /// MilFlagSwitch already saves, so this press saves twice.
    /// </summary>
    public void AUXSetMilFlagButtonPress(Image milFlagImage)
    {
        MilFlagSwitch(milFlagImage);
        dataController.SavePlayerPreferences();
    }

    /// <summary>
    /// Entering mil mode forces the mil ops label filter on, closes declutter and hides the
    /// location panel without clearing locationPanelbool. Leaving mil mode reopens declutter and
    /// brings the location panel back if its flag is still set.
    /// </summary>
    public void MilFlagSwitch(Image image)
    {
        if (dataController.playerSettings.milFlag)
        {
            dataController.playerSettings.milFlag = false;
            dataController.playerSettings.declutterPaneBool = true;
            declutterPanel.SetActive(true);
            showLabelnDeclutterImage.color = uiColors.buttonColorOn;

            if (dataController.playerSettings.locationPanelbool)
            {
                locationChangePanel.SetActive(true);
            }
            image.color = uiColors.buttonColorOff;
            SyncAcLabelBtnImageColors();
        }
        else
        {
            dataController.playerSettings.milFlag = true;
            dataController.playerSettings.acLabelsMilOps = true;

            dataController.playerSettings.declutterPaneBool = false;

            locationChangePanel.SetActive(false);
            declutterPanel.SetActive(false);
            showLabelnDeclutterImage.color = Color.gray;
            image.color = uiColors.buttonColorOn;
        }
        dataController.SavePlayerPreferences();
        // Button colours are resynced after the flags change, because SyncAcLabelBtnImageColors
        // reads them.
        SyncAcLabelBtnImageColors();
    }

    /// <summary>
    /// Always uses LoadRapidApiAdsbxData, whatever milFlag is; AUXLoadXSApiButtonPress is the one
    /// that chooses by milFlag.
    /// </summary>
    public void AUXLoadXSButtonPress()
    {
        LoadRapidApiAdsbxData.ManualLoadRapidApiData();
    }

    /// <summary>
    /// Running work is stopped before traffic is cleared.
    /// </summary>
    public void AUXClearAllTrafficButtonPress()
    {
        gameController.StopAllRunning();
        gameController.ClearManually();
    }

    public void AUXFullSTOPButtonPress()
    {
        gameController.StopAllRunning();
    }

    /// <summary>
    /// isRoundActive mirrors autoRefreshBool here. Switching off hides the interval panel even when
    /// watchlist auto refresh is still on; SyncUiPanelStates would show it again because of that
    /// flag.
    /// </summary>
    public void AUXAutoRefeshButtonSwitch()
    {
        if (!dataController.playerSettings.autoRefreshBool)
        {
            dataController.playerSettings.autoRefreshBool = true;
            autoRefreshImage.color = uiColors.buttonColorOn;
            autoRefreshAuxPanel.SetActive(true);
            gameController.isRoundActive = true;
            UpdateAuxAutoRefreshSliderPanelValues();
        }
        else
        {
            dataController.playerSettings.autoRefreshBool = false;
            autoRefreshAuxPanel.SetActive(false);
            autoRefreshImage.color = uiColors.buttonColorOff;
            gameController.isRoundActive = false;
        }
        dataController.SavePlayerPreferences();
    }

    /// <summary>
    /// Shows the saved interval snapped to a multiple of refreshMultiplier, without saving
    /// anything.
    /// </summary>
    public void UpdateAuxAutoRefreshSliderPanelValues()
    {
        autoRefreshAuxSlider.value =
                Mathf.Round(dataController.playerSettings.refreshInterval / preferencesSlidersUpdate.refreshMultiplier) * preferencesSlidersUpdate.refreshMultiplier;
        autoRefreshAuxReadout.text = "Auto Refresh: " + autoRefreshAuxSlider.value.ToString() + " sec";
    }
    /// <summary>
    /// Changes only the flag, the button colour and the saved preferences; the panel and
    /// isRoundActive are left as they are.
    /// </summary>
    public void AUXAutoRefeshButtonOff()
    {
        autoRefreshImage.color = uiColors.buttonColorOff;
        dataController.playerSettings.autoRefreshBool = false;
        dataController.SavePlayerPreferences();

    }

    /// <summary>
    /// Same pattern as the other aux switches: flag, panel, button colour, then save.
    /// </summary>
    public void AUXShowSearchPanelSwitch(Image button)
    {
        if (dataController.playerSettings.searchPanelBool)
        {
            dataController.playerSettings.searchPanelBool = false;
            searchPanel.SetActive(false);
            button.color = uiColors.buttonColorOff;
        }
        else
        {
            dataController.playerSettings.searchPanelBool = true;
            searchPanel.SetActive(true);
            button.color = uiColors.buttonColorOn;
        }
        dataController.SavePlayerPreferences();
    }

    /// <summary>
    /// When on, the experimental button turns yellow rather than the shared on colour.
    /// </summary>
    public void AUXShowExperimentalPanelSwitch(Image button)
    {
        if (dataController.playerSettings.experimentalPanelShowingBool)
        {
            dataController.playerSettings.experimentalPanelShowingBool = false;
            experimentalPanel.SetActive(false);
            button.color = uiColors.buttonColorOff;
        }
        else
        {
            dataController.playerSettings.experimentalPanelShowingBool = true;
            experimentalPanel.SetActive(true);
            button.color = Color.yellow;
        }
        dataController.SavePlayerPreferences();
    }

    /// <summary>
    /// Leaving time travel stops playback. Entering it while mil mode is on switches mil mode off
    /// through MilFlagSwitch, which recolours the aux mil button image.
    /// </summary>
    public void AUXShowTimeTravelPanelSwitch(Image button)
    {
        if (dataController.playerSettings.timeTravelModelActiveBool)
        {
            dataController.playerSettings.timeTravelModelActiveBool = false;
            timeTravelPanel.SetActive(false);
            button.color = uiColors.buttonColorOff;
            timeTravelMode.StopPlay();
        }
        else
        {
            dataController.playerSettings.timeTravelModelActiveBool = true;
            timeTravelPanel.SetActive(true);
            button.color = uiColors.buttonColorOn;
            if (dataController.playerSettings.milFlag)
            {
                MilFlagSwitch(milFlagButtonImage);
            }
        }
        dataController.SavePlayerPreferences();
    }

    /// <summary>
    /// The label options panel opens and closes with the declutter panel.
    /// </summary>
    public void AUXShowDeclutterPanelSwitch(Image button)
    {
        if (dataController.playerSettings.declutterPaneBool)
        {
            dataController.playerSettings.declutterPaneBool = false;
            declutterPanel.SetActive(false);
            acLabelsUIPanel.SetActive(false);
            button.color = uiColors.buttonColorOff;
        }
        else
        {
            dataController.playerSettings.declutterPaneBool = true;
            declutterPanel.SetActive(true);
            acLabelsUIPanel.SetActive(true);
            button.color = uiColors.buttonColorOn;
        }
        dataController.SavePlayerPreferences();
    }

    /// <summary>
    /// The capture runs as a coroutine so it can wait for the end of the frame.
    /// </summary>
    public void TakeScreenshotButtonPress()
    {
        StartCoroutine(TakeScreenShot());
    }

    /// <summary>
    /// Returns the folder chosen in the FileBrowser dialog.
    /// </summary>
    public string OpenSingleFolder()
    {
        return FileBrowser.Instance.OpenSingleFolder();
    }

    /// <summary>
    /// The chosen path is shown, stored and saved as given. TakeScreenShot treats an empty result
    /// as a cancelled dialog.
    /// </summary>
    public void ChooseFileSaveLocation()
    {
        var folderPath = OpenSingleFolder();
        prefsPanel_fileSavePathText.text = folderPath;
        gameController.debugText.text = "<b>Selected folder</b>: " + folderPath;
        dataController.playerSettings.saveDataPathString = folderPath;
        dataController.SavePlayerPreferences();

    }
    /// <summary>
    /// Only saves preferences.
    /// </summary>
    public void AutoSaveScreenShotTogglePress()
    {
        dataController.SavePlayerPreferences();
    }

    /// <summary>
    /// Waits for the end of the frame so the fully rendered frame is captured, then names the file
    /// from the local time with the pattern yyMMdd-HHmmss. Only the branch that asked for a folder
    /// reports the path to debugText.
    /// </summary>
    public IEnumerator TakeScreenShot()
    {
        yield return new WaitForEndOfFrame();
        string filename = "SkyGlass_" + System.DateTime.Now.ToString("yyMMdd-HHmmss") + ".png";

        var thepath = dataController.playerSettings.saveDataPathString + '/' + filename;
        // With no folder set, the user is asked for one and the capture goes there; if the dialog
        // is cancelled, nothing is captured.
        if (dataController.playerSettings.saveDataPathString != "")
        {
            // A super-size factor of 1 keeps the native resolution.
            ScreenCapture.CaptureScreenshot(thepath, 1);
        }
        else
        {
            ChooseFileSaveLocation();
            if (dataController.playerSettings.saveDataPathString == "")
            {
                yield break;
            }
            // The path is rebuilt with the newly chosen folder.
            thepath = dataController.playerSettings.saveDataPathString + '/' + filename;
            ScreenCapture.CaptureScreenshot(thepath, 1);
            gameController.debugText.text = "[ Save File ] Screenshot saved to path: " + thepath;

        }
    }

    // Dev Abilities

    public void AUXSearchSquakButtonPress()
    {
        // Squawk and registration searches go through LoadRapidApiAdsbxData, with true passed for
        // squawk and false for registration.
        StartCoroutine(LoadRapidApiAdsbxData.LoadRapidApiBySearchType(searchInputfieldText.text, "sqk", true));
    }
    public void AUXSearchCallsignButtonPress()
    {
        // Callsign and icao searches go through LoadAdsbxApisData with a zero TimeSpan and false.
        TimeSpan ts = new TimeSpan(0);
        StartCoroutine(LoadAdsbxApisData.LoadADSXbySearchType(searchInputfieldText.text, "callsign", ts, false));
    }
    public void AUXSearchRegistrationButtonPress()
    {
        StartCoroutine(LoadRapidApiAdsbxData.LoadRapidApiBySearchType(searchInputfieldText.text, "registration", false));
    }
    public void AUXSearchIcaoButtonPress()
    {
        TimeSpan ts = new TimeSpan(0);
        StartCoroutine(LoadAdsbxApisData.LoadADSXbySearchType(searchInputfieldText.text, "icao", ts, false));
    }
    /// <summary>
    /// type is passed through as the search type. colorChangeEvent is raised as soon as the
    /// coroutine starts, without waiting for it to finish.
    /// </summary>
    public void ApiV2Testing(string type)
    {
        TimeSpan ts = new TimeSpan(0);
        StartCoroutine(LoadAdsbxApisData.LoadADSXbySearchType(testingInputFieldText.text, type, ts, true));
        gameController.colorChangeEvent.Invoke();
    }

    /// <summary>
    /// gameController.loadAllToggle is the state being flipped. The saved flag is set to match, and
    /// the distance slider stays locked while load-all is on.
    /// </summary>
    public void SetAllToggleChange()
    {
        if (gameController.loadAllToggle)
        {
            gameController.loadAllToggle = false;
            dataController.playerSettings.loadAllToggleBool = false;
            uiSearchDistanctSlider.interactable = true;
        }
        else
        {
            gameController.loadAllToggle = true;
            dataController.playerSettings.loadAllToggleBool = true;
            uiSearchDistanctSlider.interactable = false;
        }
        dataController.SavePlayerPreferences();
    }

    /// <summary>
    /// Both branches set the flag first, then ShowUiSliders applies it to the three slider panels.
    /// </summary>
    public void AXUShowUiSlidersPanelSwitch(Image button)
    {
        if (dataController.playerSettings.uiSlidersPanelBool)
        {
            dataController.playerSettings.uiSlidersPanelBool = false;
            button.color = uiColors.buttonColorOff;
            ShowUiSliders();
        }
        else
        {
            dataController.playerSettings.uiSlidersPanelBool = true;
            button.color = uiColors.buttonColorOn;
            ShowUiSliders();
        }
        dataController.SavePlayerPreferences();
    }

    /// <summary>
    /// Sets all three slider panels from the one flag.
    /// </summary>
    private void ShowUiSliders()
    {
        if (dataController.playerSettings.uiSlidersPanelBool)
        {
            heightFactorPanel.SetActive(true);
            mouseDampeningSliderPanel.SetActive(true);
            UiScaleSliderPanel.SetActive(true);
        }
        else
        {
            heightFactorPanel.SetActive(false);
            mouseDampeningSliderPanel.SetActive(false);
            UiScaleSliderPanel.SetActive(false);
        }
    }
    /// <summary>
    /// In mil mode the manual LoadRapidApiAdsbxData call loads the data; otherwise the
    /// LoadAdsbxApisData grid coroutine runs.
    /// </summary>
    public void AUXLoadXSApiButtonPress()
    {
        if (dataController.playerSettings.milFlag == true)
            LoadRapidApiAdsbxData.ManualLoadRapidApiData();
        else
            StartCoroutine(LoadAdsbxApisData.LoadAdsbXsbyGrid());

        dataController.SavePlayerPreferences();

    }

    public void AUXSavePlayerFavpritesButtonPress()
    {
        StartCoroutine(gameController.SaveFavoritesListtoPrefs());
        dataController.SavePlayerPreferences();
    }

    /// <summary>
    /// Same pattern as the other aux switches: flag, panel, button colour, then save.
    /// </summary>
    public void AuxiliaryPanelSwitch(Image button)
    {
        if (dataController.playerSettings.auxPanelBool)
        {
            dataController.playerSettings.auxPanelBool = false;
            auxilaryPanel.SetActive(false);
            button.color = uiColors.buttonColorOff;
        }
        else
        {
            dataController.playerSettings.auxPanelBool = true;
            auxilaryPanel.SetActive(true);
            button.color = uiColors.buttonColorOn;
        }
        dataController.SavePlayerPreferences();
    }

    /// <summary>
    /// Returns the saved aux panel flag, not the panel's active state.
    /// </summary>
    public bool AuxPanelActive()
    {
        if (dataController.playerSettings.auxPanelBool)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Buttons are cleared before the panel hides and built after it shows. The panel's visibility
    /// itself is not stored in the settings.
    /// </summary>
    public void FavCamsPanelSwitch()
    {
        if (favCamsPanel.activeSelf)
        {
            gameController.ClearCamFavButtons();
            favCamsPanel.SetActive(false);
        }
        else
        {
            favCamsPanel.SetActive(true);
            gameController.BuildCamFavButtons();
        }
        dataController.SavePlayerPreferences();
    }



    /// <summary>
    /// Each of the four label switches flips its global flag, fires trafficLabelsChangeEvent and
    /// then saves. The event runs SyncGlobalLabelsState first, so the combined flag is already set
    /// when the save happens.
    /// </summary>
    public void ShowAcLblCallstch(Image button)
    {
        if (dataController.playerSettings.acLabelCallGlobalState)
        {
            dataController.playerSettings.acLabelCallGlobalState = false;
            button.color = uiColors.buttonColorOff;
        }
        else
        {
            dataController.playerSettings.acLabelCallGlobalState = true;
            button.color = uiColors.buttonColorOn;
        }
        gameController.trafficLabelsChangeEvent.Invoke();
        dataController.SavePlayerPreferences();

    }
    public void ShowAcLblStatsSwitch(Image button)
    {
        if (dataController.playerSettings.acLabelStatsGlobalState)
        {
            dataController.playerSettings.acLabelStatsGlobalState = false;
            button.color = uiColors.buttonColorOff;
        }
        else
        {
            dataController.playerSettings.acLabelStatsGlobalState = true;
            button.color = uiColors.buttonColorOn;
        }
        gameController.trafficLabelsChangeEvent.Invoke();
        dataController.SavePlayerPreferences();

    }

    public void ShowAcLblTypeSwitch(Image button)
    {
        if (dataController.playerSettings.acLabelTypeGlobalState)
        {
            dataController.playerSettings.acLabelTypeGlobalState = false;
            button.color = uiColors.buttonColorOff;
        }
        else
        {
            dataController.playerSettings.acLabelTypeGlobalState = true;
            button.color = uiColors.buttonColorOn;
        }
        gameController.trafficLabelsChangeEvent.Invoke();
        dataController.SavePlayerPreferences();

    }
    public void ShowAcIconSwitch1(Image button)
    {
        if (dataController.playerSettings.acLabelIconGlobalState)
        {
            dataController.playerSettings.acLabelIconGlobalState = false;
            button.color = uiColors.buttonColorOff;
        }
        else
        {
            dataController.playerSettings.acLabelIconGlobalState = true;
            button.color = uiColors.buttonColorOn;
        }
        gameController.trafficLabelsChangeEvent.Invoke();
        dataController.SavePlayerPreferences();

    }

    /// <summary>
    /// acLabelsGlobalState is true when any of the four label parts is on: icon only gives true,
    /// all four off gives false. It is not saved here.
    /// </summary>
    private void SyncGlobalLabelsState()
    {
        if (dataController.playerSettings.acLabelIconGlobalState || dataController.playerSettings.acLabelCallGlobalState || dataController.playerSettings.acLabelStatsGlobalState || dataController.playerSettings.acLabelTypeGlobalState)
        {
            dataController.playerSettings.acLabelsGlobalState = true;
        }
        else
        {
            dataController.playerSettings.acLabelsGlobalState = false;
        }
    }

    /// <summary>
    /// Reapplies the filters to the last data batch; the type list buttons are refreshed only while
    /// that panel is showing.
    /// </summary>
    public void UiDeclutterChangeReload()
    {
        trafficDataManager.ReLoadLastBatchOfData();
        if (dataController.playerSettings.typeListPanelShowingBool)
        {
            StartCoroutine(typeListManager.RefreshTypeListButtons());
        }
    }

    /// <summary>
    /// Each filter switch reloads the data, fires dbFlagChangeEvent, and then saves.
    /// </summary>
    public void ShowDbFlagNormiesSwitch(Image button)
    {
        if (dataController.playerSettings.acLabelsNormies)
        {
            dataController.playerSettings.acLabelsNormies = false;
            button.color = buttonColorOff;
        }
        else
        {
            dataController.playerSettings.acLabelsNormies = true;
            button.color = buttonColorNormies;
        }
        UiDeclutterChangeReload();
        gameController.dbFlagChangeEvent.Invoke();
        dataController.SavePlayerPreferences();
    }
    public void ShowDbFlagMilOpsSwitch(Image button)
    {
        if (dataController.playerSettings.acLabelsMilOps)
        {
            dataController.playerSettings.acLabelsMilOps = false;
            button.color = buttonColorOff;
        }
        else
        {
            dataController.playerSettings.acLabelsMilOps = true;
            button.color = buttonColorMil;
        }
        UiDeclutterChangeReload();
        gameController.dbFlagChangeEvent.Invoke();
        dataController.SavePlayerPreferences();

    }

    public void ShowDbFlagMaskedSwitch(Image button)
    {
        if (dataController.playerSettings.acLabelsMasked)
        {
            dataController.playerSettings.acLabelsMasked = false;
            button.color = buttonColorOff;
        }
        else
        {
            dataController.playerSettings.acLabelsMasked = true;
            button.color = buttonColorMasked;
        }
        UiDeclutterChangeReload();
        gameController.dbFlagChangeEvent.Invoke();
        dataController.SavePlayerPreferences();
    }

    /// <summary>
    /// Turning the emergency filter off also hides the emergency panel and clears its list, and in
    /// that branch dbFlagChangeEvent fires twice. Turning it on opens the panel only if emerAcList
    /// already holds at least one aircraft.
    /// </summary>
    public void ShowFlagEMERSwitch(Image button)
    {
        if (dataController.playerSettings.acLabelsEmergnecy)
        {
            dataController.playerSettings.acLabelsEmergnecy = false;
            button.color = buttonColorOff;

            // clean out emer panel and close it
            EmergencyPanel.SetActive(false);
            emergencyListManager.ClearEmerAcList();

            gameController.dbFlagChangeEvent.Invoke();
        }
        else
        {
            dataController.playerSettings.acLabelsEmergnecy = true;
            button.color = buttonColorEmer;
            if (dataController.emerAcList.Count >= 1 && dataController.playerSettings.acLabelsEmergnecy)
            {
                // emergencies found - show the panel
                EmergencyPanel.SetActive(true);
            }
        }
        UiDeclutterChangeReload();
        gameController.dbFlagChangeEvent.Invoke();
        dataController.SavePlayerPreferences();
    }    
    
    /// <summary>
    /// Hides the settings panel and writes the current preferences.
    /// </summary>
    public void PreferencesCloseWoSave()
    {
        gameController.SettingsPanelDisplay.SetActive(false);
        dataController.SavePlayerPreferences();
    }
    /// <summary>
    /// Unlike SyncUiValues, this copies the addresses even when they are null.
    /// </summary>
    public void SyncPreferencePanelValues()
    {
        preferencesSlidersUpdate.directFeedIpAddressInput.text = dataController.playerSettings.directFeedIpAddress;
        preferencesSlidersUpdate.directFeedUUIDAddressInput.text = dataController.playerSettings.directFeedUUIDAddress;
        preferencesSlidersUpdate.directFeedIP_UiToggle.isOn = dataController.playerSettings.directFeedReceiverIPBool;
        preferencesSlidersUpdate.directFeedUUID_UiToggle.isOn = dataController.playerSettings.directFeedUUIDBool;
        prefsPanel_fileSavePathText.text = dataController.playerSettings.saveDataPathString;
    }

    /// <summary>
    /// Opening settings stops every coroutine this component started, including a watchlist auto
    /// refresh loop. It also turns traffic auto refresh off and saves that change before filling
    /// the preference fields.
    /// </summary>
    public void PreferencePanelButton()
    {
        StopAllCoroutines();
        gameController.isRoundActive = false;
        dataController.playerSettings.autoRefreshBool = false;
        autoRefreshImage.color = uiColors.buttonColorOff;
        gameController.SettingsPanelDisplay.SetActive(true);
        dataController.SavePlayerPreferences();
        SyncPreferencePanelValues();
    }
}
