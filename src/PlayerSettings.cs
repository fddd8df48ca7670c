/*
 * Holds the player's saved settings as public fields on a serializable component, grouped under
 * Inspector headers. Other classes read and write the fields directly: MapZoom stores the zoom in
 * mapzoom and then calls DataController.SavePlayerPreferences, and NewCameraMover's
 * MouseSensitivityChange copies mouseSensitivityFactor. The class has no methods of its own.
 */
using UnityEngine;
using System;
using GameController;

/// <summary>
/// A save class for storing game specific settings/flags
/// </summary>
[System.Serializable]
public class PlayerSettings : MonoBehaviour
{
	[Header("LOGIN SETTINGS")]
	// check if player data is stored
	public bool autologin = false;

	[Header("COMBU SETTINGS")]
	public string combuRememberLogin;
	public string combuSavedUsername;
	public string combuSavedPassword;
	[Header("CURRENT POSITION")]
    public double playerLon;
	public double playerLat;
	/// <summary>
	/// Altitude is a whole number, while latitude and longitude are doubles.
	/// </summary>
	public int playerAlt;
	public string playerHomeLocString;
	[Header("CURRENT STATE")]
	public bool isRoundActive;

    [Header("UI SETTINGS Other")]
    public string directFeedIpAddress;
    public string directFeedUUIDAddress;
	public int currentMapStyle;
    public int playerSearchDst;
    public int refreshInterval;
    public int traceHistorySearchInSecs;
    public float relativeAltitudeMasterFactor;
    /// <summary>
    /// Once copied into NewCameraMover, it multiplies the camera's move, rotate, scroll and lift
    /// speeds.
    /// </summary>
    public float mouseSensitivityFactor;
    public float trafficScaleFactor;
    public float masterUiScale;
    /// <summary>
    /// A float, though MapZoom writes the whole-number slider zoom into it.
    /// </summary>
    public float mapzoom;
    public bool showShortTracesOnAllAc;
    public bool experimentalPanelShowingBool;
    public bool isRoundMapBool;
    public bool isLightMode;
	[Header("Button States ")]
	public bool auxPanelBool;
    public bool locationPanelbool;
    public bool showPopupHelpBool;
    public bool typeListPanelShowingBool;
    public bool watchlistPanelShowingBool;
    public bool timeTravelModelActiveBool;
    public bool flightHistoryPanelShowingBool;
    public bool showTracesPanelBool;
    public bool searchPanelBool;
    public bool showMapOptionsPanelBool;
    public bool uiSlidersPanelBool;
    public bool declutterPaneBool;
    public bool autoRefreshBool;
    public bool milFlag;
    public bool jumperState;
    public bool directFeedReceiverIPBool;
    public bool directFeedUUIDBool;
    public bool autoRefreshWatchListBool;
    public bool hudMfdDeeperDeetsShowingBool;
    public bool hudMfdPanelShowingBool;
    public bool loadAllToggleBool;


	[Header("UI SETTINGS Labels")]
	public bool acLabelsGlobalState;
    public bool acLabelCallGlobalState;
    public bool acLabelTypeGlobalState;
    public bool acLabelStatsGlobalState;
    public bool acLabelIconGlobalState;

	[Header("UI SETTINGS Declutter")]
	public bool acLabelsNormies;
    public bool acLabelsMilOps;
    public bool acLabelsMasked;
    public bool acLabelsEmergnecy;

	[Header("CAM SETTINGS")]
	public string currentCamVector3;

    [Header("Favorites and other list")]
    public string favoritesAircraftListString;
    public string favoritesAirportListString;
    public string favoritesGeoLocationsString;

    [Header("FileBrowser")]
    public string saveDataPathString;

    

    [Header("ARCHIVE")]
	public bool showGroundTraffic;

}
