/*
 * Coordinates the whole scene: it finds the data controller and list managers in Awake, then the
 * loaders, pools and camera mover in Start, and keeps one refresh countdown that Update runs every
 * frame. When the countdown runs out, ResetRound zeroes the live counts, saves preferences and
 * loads traffic from one source: the direct feed, military traffic, everything, or standard
 * traffic at the current or time-travel time. It then refreshes the watchlist, type list and
 * emergency list, writes the count summary and fires the change events. The same controller
 * converts latitude and longitude to world positions for either the flat map or the globe, drives
 * camera fly-to coroutines, fills the aircraft HUD, and draws traces and grid boxes through object
 * pools. It clears traffic by raising a kill event and waiting until no object tagged "Traffic"
 * remains.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mapbox.Unity.Map;
using Mapbox.Unity.Utilities;
using Mapbox.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;


namespace GameController
{
    /// <summary>
    /// Nearly every public field is set in the inspector. A few are filled by Awake and Start (the
    /// managers, loaders, two of the pools and the camera mover), so code that runs before Start
    /// must not rely on those.
    /// </summary>
    [System.Serializable]
    public class GameController : MonoBehaviour
    {
        /// <summary>
        /// Start joins the description and the number into the HUD label as description + " v" +
        /// number, for example "Beta" and "1.2" give "Beta v1.2".
        /// </summary>
        [Header("VERSIONING")] 
        public string SkyGlassVersionNumberDescription;

        public string SkyGlassVersionNumber;
        public TMP_Text hudVersionNumber;

        /// <summary>
        /// Start creates any of these events that is still null, so later Invoke calls have an
        /// object to call. PollAllEvents fires the colour, db-flag and type-list-mode events after
        /// each round, and KillLoadedTraffic fires killTriggerEvent.
        /// </summary>
        [Header("Events")] 
        public UnityEvent killTriggerEvent;

        public UnityEvent colorChangeEvent;
        public UnityEvent dbFlagChangeEvent;
        public UnityEvent trafficLabelsChangeEvent;
        public UnityEvent typeListModeChangeEvent;
        public UnityEvent uiChangeRequiringUpdateEvent;
        public UnityEvent homeLocationChangeEvent;
        public UnityEvent elementScaleChangeEvent;
        public UnityEvent heightFactorChangeEvent;
        public UnityEvent traceColorChangeEvent;

        [Header("HUD ELEMENTS")] 
        public Canvas loginCanvas;

        public Canvas uiCanvas;
        public TMP_Text trafficCountDisplayText;
        public RadialFill timeToRefreshProgressBar;
        public Image loadingProgressBar;
        public GameObject acHudPanel;
        /// <summary>
        /// DisplayTargetonHUD fills these fields from the selected aircraft, and ClearHUD empties
        /// them and hides acHudPanel.
        /// </summary>
        public TMP_Text acHudCallsign, acHudType, acHudSqk, acHudAltitude, acHudAltChange, acHudALtIcon;
        public TMP_Text acHudHeading, acHudSpeed, acHudIcao, acHudRegCountry;
        public Text debugText;
        public TMP_Text LocationReadoutText;
        public TMP_Text LocationTimeDisplayText;
        public AcIconSpriteSheetLoader AcIconSpriteSheetLoader;
        public Image hudSpriteImage;
        public TargetCubeColors targetCubeColors;
        public string locationLookupTempText;

        [Header("UI ELEMENTS AND PANELS")] 
        public GameObject SettingsPanelDisplay;

        public GameObject typeButtonPrefab, typeListPanel, typeListButtonContainer;
        public GameObject tfrButtonPrefab, tfrListPanel, tftListButtonContainer;
        public GameObject acButtonPrefab, acListPanel, acListButtonContainer;
        public GameObject FavAcButtonPrefab, FavAcListPanel, FavAcListButtonContainer;
        public GameObject camFavButtonPrefab, camFavButtonPanel, colorPickerButtonPanel;

        [Header("UI SETTINGS")] 
        public float UICameraPositionRotDistance;

        public float UICameraPositionHeight;
        public float UICamRotDistanceHome;
        public bool UIReverseRotDirection;
        public Slider UICamRotSlider;
        public Camera UIMainCamera;
        public CanvasScaler canvasScaler;
        public float mouseSensitivityGlobal;

        [Header("OTHERS")] 
        public GameObject cameraGroup;

        public GameObject mapToHide;
        public AbstractMap goMap;
        /// <summary>
        /// x holds longitude and y holds latitude. UpdateNewLocationFromInput writes it, and
        /// LoadJumperLocation reads it back into the player settings in that order.
        /// </summary>
        public Vector2d poiVector2D;

        [Header("GAME STATES")] 
        public bool isRoundActive;

        public bool isMetric;
        public bool isolateMode;
        public bool typeSelectMode;
        public bool isGoodReturn;
        /// <summary>
        /// Selects the globe conversions (WPM) instead of the flat map in GetWorldPositionsFromData
        /// and GetWorldAltitudeFromData.
        /// </summary>
        public bool isRoundMap;
        public bool isFirstLoad;
        /// <summary>
        /// Used only on the standard path of ResetRound. When true it loads every aircraft by the
        /// search type "all" instead of calling LoadStandardTraffic.
        /// </summary>
        public bool loadAllToggle;

        [Header("GAME Generated STATES")] 
        public bool isCameraMoving;

        private bool firstLoading;
        /// <summary>
        /// Set true by KillLoadedTraffic right after killTriggerEvent is raised. It stays true
        /// until no "Traffic" object remains.
        /// </summary>
        public bool killFlag;
        public bool followMeMode;
        public bool limitSearchBySquak;
        public TrafficCube followTarget;

        [Header("PLAYER DEETS")] 
        public int utcOffset;
        [Header("CALIBRATIONS AND SETTINGS")] 
        public float latFactor, lonFactor, altFactor;
        public float magneticDecliation;

        public float lastContactThreshold;
        public int trailMarkerDestroyTime;
        public int maxGridSizeMiles;
        public int traceSkipLength;
        /// <summary>
        /// timeToRefreshWx is the number of seconds between weather fetches. Update counts
        /// timeUntilWxRefresh down by frame time, and UpdateMap sets it to zero so the next frame
        /// fetches weather for the new home.
        /// </summary>
        public int timeToRefreshWx;
        public float timeUntilWxRefresh;

        public int preLoadTrafficPoolAmount;
        public bool preLoadTrafficBool;

        [Header("PLAYER PREFERENCES")] 
        public TMP_Text newDstInput;
        public Text refreshIntervalText;
        /// <summary>
        /// Set by TraceDepthChange to one of six spans, from 1800 to 86400 seconds. TargetCubeClick
        /// passes it to LoadTraces as the look-back window.
        /// </summary>
        public float traceHistorySearchInSecs;
        public Vector3 spawnValue;
        public DataSources[] dataSources;

        [Header("MANUAL SETTINGS")]
        public int updateTimeLimit;

        public float globalWaitSome;

        [Header("TRAFFIC")] 
        public GameObject traffic;

        public GameObject posMarker;
        /// <summary>
        /// Start looks up only trafficPool and trailsPool. tracePool, gridLinesPool and
        /// emerButtonPool keep whatever the inspector assigned.
        /// </summary>
        public SimpleObjectPool trafficPool;
        public SimpleObjectPool2 trailsPool;
        public SimpleObjectPool3 tracePool;
        public SimpleObjectPool4 gridLinesPool;
        public SimpleObjectPool5 emerButtonPool;

        [Header("CAMERAS")] 
        public NewCameraMover cameraMover;

        public GameObject cameraContainer;
        /// <summary>
        /// Divides the per-frame step of every camera lerp, so a larger value gives a slower move.
        /// At 60 frames per second with a value of 2, t grows by about 1/120 each frame.
        /// </summary>
        public Camera moveableCam;
        public float CamMoveSpeed;
        /// <summary>
        /// FlyToFavPosition indexes this array with the number parsed from a button label.
        /// BuildCamFavButtons makes one button per entry, labelled with the entry's object name.
        /// </summary>
        public GameObject[] CamFavorites;

        [Header("MAP")] 
        public GameObject terrain;

        public GameObject sceneLight;
        public float lightChange;
        public WPM.WorldMapGlobe worldMapGlobe;

        [Header("MATERIALS")] 
        public Material onGroundMat;
        public Material specialMat, alertMat, normalMat, lastContactExceededMat, emergencyMat;

        [Header("TRACES")] 
        public ACTraceDraw acTraceDraw;


        [Header("RUNNING STATS")]
        public float timeRemaining;
        /// <summary>
        /// Scratch array shared by the lookup methods. Each call overwrites it with a fresh tag
        /// search, so it holds no state between calls.
        /// </summary>
        public GameObject[] lookupArray;

        public int roundMapSize = 5000;
        /// <summary>
        /// Passed as the altitude argument to the globe conversion in GetWorldPositionsFromData, so
        /// every flat position on the globe is taken at this radius.
        /// </summary>
        public const int EarthRadius = 6378137;

        [Header("CONSTANTS")] 
        public float ConvertMph2Kts = 1.94384f;
        public float ConvertM2F = 3.28084f;
        public float ConvertFps2Fpm = 60f;
        public double ConvertMeters2Miles = 0.000621371;
        public double ConvertMiles2Meters = 1609.344;
        public double ConvertDegreeDistance2Miles = 69.172;
        public float mapRadius = 1f;

        [Header("Live Counts")]
        public int trafficCountFromData;

        /// <summary>
        /// ResetRound zeroes the aircraft counts at the start of every round and prints them in the
        /// summary line when loading ends.
        /// </summary>
        public int trafficCountActual, normieCount, milCount, maskedCount, interestCount;
        public int emergencyHijackCount, emergencyGeneralCount, emergencyLostCommkCount;
        public int squakMatchCount;
        public string standardWebResults;

        public TimeTravelMode timeTravelMode;
        public DatePickerControl datePickerControl;
        public GoogleCloudGeocodeApi googleCloudGeocodeApi;
        private float playerCurrentX;
        private float playerCurrentY;
        private float playerCurrentZ;

        private UIController uIController;

        private DataController.DataController dataController;

        private SaveSerial saveSerial;
        private PlaneSpotterProcessing planeSpotter;
        private LoadRapidApiAdsbxData loadRapidAdsbxData;
        private LoadAdsbxApisData loadAdsbxApisData;
        private ADSBFeederProcessing aDSBFeederProcessing;
        private OpenWeatherHandler openWeatherHandler;

        /// <summary>
        /// Scratch arrays for ClearPosMkrs and ResetPools. Each call replaces their contents.
        /// </summary>
        private GameObject[] toChangeArray;
        private GameObject[] toRemoveArray;

        public TypeListManager typeListManager;
        public WatchListManager watchListManager;
        public TrafficDataManager trafficDataManager;
        public EmergencyListManager emergencyListManager;


        private Transform spawnTransValue;
        public float spawnRot;
        public Vector3 spawnMoveVector;
        public bool spawnPhase;

        /// <summary>
        /// MarkTraffic remembers the ICAO code of the last highlighted aircraft here, so it can
        /// remove that highlight when another aircraft is marked.
        /// </summary>
        private GameObject aircraftToHighlight;
        private string lastAircraftID;

        private string sceneName;
        private Scene currentScene;

        /// <summary>
        /// Unity runs Awake before any Start, so the data controller is found and its preferences
        /// are loaded before Start reads playerSettings. isFirstLoad stays true until the end of
        /// Start.
        /// </summary>
        void Awake()
        {

        
            isFirstLoad = true;


            dataController = FindObjectOfType<DataController.DataController>();
            dataController.LoadPlayerPreferences();

            uIController = FindObjectOfType<UIController>();

            typeListManager = FindObjectOfType<TypeListManager>();
            watchListManager = FindObjectOfType<WatchListManager>();
            emergencyListManager = FindObjectOfType<EmergencyListManager>();
        }


        private void Start()
        {
            
                        
            cameraMover = FindObjectOfType<NewCameraMover>();

            trafficPool = FindObjectOfType<SimpleObjectPool>();
            trailsPool = FindObjectOfType<SimpleObjectPool2>();

            planeSpotter = FindObjectOfType<PlaneSpotterProcessing>();
            aDSBFeederProcessing = FindObjectOfType<ADSBFeederProcessing>();
            loadRapidAdsbxData = FindObjectOfType<LoadRapidApiAdsbxData>();
            loadAdsbxApisData = FindObjectOfType<LoadAdsbxApisData>();

            openWeatherHandler = FindObjectOfType<OpenWeatherHandler>();
            googleCloudGeocodeApi = FindObjectOfType<GoogleCloudGeocodeApi>();


            // Replaces the data controller's per-session lists with empty ones, so type counts,
            // emergencies, notices and active types begin from nothing.
            dataController.acTypeCountList = new List<TypeList>();
            dataController.emerAcList = new List<string>();
            dataController.tfrNotamList = new List<TFRListItem>();
            dataController.typePanelActiveTypesList = new List<string>();

           // A saved scale of zero counts as unset and leaves the scaler at its inspector value.
           if (dataController.playerSettings != null && dataController.playerSettings.masterUiScale != 0)
           {
               canvasScaler.scaleFactor = dataController.playerSettings.masterUiScale;
           }


           hudVersionNumber.text = SkyGlassVersionNumberDescription + " v" + SkyGlassVersionNumber;
            

           // Draws the refresh ring from the starting timeRemaining before the first countdown.
           UpdateTimeRemainingDisplay();
            trafficCountFromData = 0;

            moveableCam.enabled = true;
            firstLoading = true;

            if (killTriggerEvent == null)
            {
                killTriggerEvent = new UnityEvent();
            }
            
            if (colorChangeEvent == null)
            {
                colorChangeEvent = new UnityEvent();
            }

            if (dbFlagChangeEvent == null)
            {
                dbFlagChangeEvent = new UnityEvent();
            }

            if (trafficLabelsChangeEvent == null)
            {
                trafficLabelsChangeEvent = new UnityEvent();
            }

            if (typeListModeChangeEvent == null)
            {
                typeListModeChangeEvent = new UnityEvent();
            }

            if (uiChangeRequiringUpdateEvent == null)
            {
                uiChangeRequiringUpdateEvent = new UnityEvent();
            }

            if (homeLocationChangeEvent == null)
            {
                homeLocationChangeEvent = new UnityEvent();
            }

            if (elementScaleChangeEvent == null)
            {
                elementScaleChangeEvent = new UnityEvent();
            }

            if (heightFactorChangeEvent == null)
            {
                heightFactorChangeEvent = new UnityEvent();
            }

            // SyncUiToCurrentSettings runs last, after the events exist and the saved preferences
            // are loaded, so the UI reflects the settings.
            isFirstLoad = false;
            uIController.SyncUiToCurrentSettings();

        }


        // Update is called once per frame
        private void Update()
        {


            // When the countdown reaches zero, ResetRound starts through TimerDone and the timer
            // is reset to refreshInterval. The countdown then pauses until that round finishes.
            // For example, with a 30-second interval the timer restarts at 30, minus this frame's
            // time.
            if (isRoundActive)
            {
                if (timeRemaining <= 0)
                {
                    StartCoroutine(TimerDone());
                    timeRemaining = dataController.playerSettings.refreshInterval;
                    isRoundActive = false;
                }

                timeRemaining -= Time.deltaTime;
                UpdateTimeRemainingDisplay();
            }

            // A new coroutine starts every frame. Each one writes the clock text at once, then
            // waits a second and ends.
            StartCoroutine(UpdateTimeDisplay());

            // Weather is fetched for the saved home location, passed as strings. The timer then
            // restarts from timeToRefreshWx.
            if (timeUntilWxRefresh <= 0)
            {
                StartCoroutine(openWeatherHandler.GetWeatherByLatLon(dataController.playerSettings.playerLat.ToString(),
                    dataController.playerSettings.playerLon.ToString()));
                timeUntilWxRefresh = timeToRefreshWx;
            }

            timeUntilWxRefresh -= Time.deltaTime;
        }


        /// <summary>
        /// Waits for the whole of ResetRound, including the traffic load, before the countdown runs
        /// again, so rounds never overlap through this path.
        /// </summary>
        private IEnumerator TimerDone()
        {
            yield return StartCoroutine(ResetRound());
            isRoundActive = true;
        }

        /// <summary>
        /// The source is chosen in a fixed order. A direct feed (receiver IP or UUID) wins, then
        /// military mode, then the standard or load-all query. Each load is awaited before the list
        /// panels refresh, so they see the new traffic.
        /// </summary>
        public IEnumerator ResetRound()
        {
            var masterStartTime = DateTime.Now;
            dataController.totalAircraftCount = 0;
            trafficCountFromData = 0;
            trafficCountActual = 0;
            milCount = 0;
            normieCount = 0;
            maskedCount = 0;
            interestCount = 0;
            dataController.SavePlayerPreferences();


            // Either direct-feed flag sends the whole round to the feeder processing. In that case
            // the military and standard loads do not run.
            if (dataController.playerSettings.directFeedReceiverIPBool ||
                dataController.playerSettings.directFeedUUIDBool)
            {
                yield return StartCoroutine(aDSBFeederProcessing.LoadFromDirectFeedAsync());
            }
            else if (dataController.playerSettings.milFlag)
            {
                yield return StartCoroutine(trafficDataManager.LoadTrafficMilTraffic());
            }
            else
            {
                isGoodReturn = false;
                var elapsedTimeTraffic = DateTime.Now - masterStartTime;
                DateTime timeTravelTime;
                bool isTimeTravelActive;
                // In time-travel mode the date picker's DateGlobal is the query time. Otherwise
                // the current UTC time is used, and the flag passed on says which one applies.
                if (dataController.playerSettings.timeTravelModelActiveBool)

                {
                    timeTravelTime = timeTravelMode.datePickerControl.DateGlobal;
                    isTimeTravelActive = true;
                }
                else
                {
                    timeTravelTime = DateTime.UtcNow;
                    isTimeTravelActive = false;
                    ;
                }


                if (loadAllToggle)
                {
                    // A default TimeSpan is zero and is passed as the elapsed time so far.
                    var timeSpanMillis = new TimeSpan();
                    yield return StartCoroutine(
                        loadAdsbxApisData.LoadADSXbySearchType("", "all", timeSpanMillis, true));
                }
                else
                {
                    yield return StartCoroutine(
                        trafficDataManager.LoadStandardTraffic(isTimeTravelActive, timeTravelTime));
                }
            }

            // The watchlist refreshes only while its panel is set to show.
            if (dataController.playerSettings.watchlistPanelShowingBool)
            {
                yield return StartCoroutine(
                    watchListManager.RefreshWatchList(DateTime.Now));
            }


            // The type list buttons rebuild only while the type list panel is active in the scene.
            if (typeListPanel.activeSelf)
            {
                yield return StartCoroutine(typeListManager.RefreshTypeListButtons());
            }

            // The emergency list is rebuilt only when at least one emergency aircraft was recorded
            // and emergency labels are enabled.
            if (dataController.emerAcList.Count >= 1 && dataController.playerSettings.acLabelsEmergnecy)
            {
                emergencyListManager.BuildEmerAcList();
            }

            // For example, 120 from the data, 95 shown, 3 military, 2 masked and 1 special give
            // "Total AC Loaded 120 : 95 Showing [ Mil: 3 | Msk: 2 | Spc: 1 ]".
            trafficCountDisplayText.text = "Total AC Loaded "
                                           + trafficCountFromData.ToString() + " : "
                                           + trafficCountActual.ToString()
                                           + " Showing [ Mil: " + milCount.ToString()
                                           + " | Msk: " + maskedCount.ToString()
                                           + " | Spc: " + interestCount.ToString()
                                           + " ]";
            // Resetting after loading means the time spent loading does not come out of the next
            // interval.
            timeRemaining = dataController.playerSettings.refreshInterval;

            PollAllEvents();
        }

        /// <summary>
        /// Fires the events whose listeners restyle the traffic after a round: colour, db flags and
        /// type-list mode.
        /// </summary>
        private void PollAllEvents()
        {
            colorChangeEvent.Invoke();
            dbFlagChangeEvent.Invoke();
            typeListModeChangeEvent.Invoke();
        }


//API CALLS

        public string GetRapidApiKey()
        
        {
            // Keys come from fixed positions in dataSources (0, 2 and 3), so the array must hold
            // at least four entries or these getters throw.
            return dataSources[2].sourceKeys.keyValue;
        }

        public string GetRapidApiKeyName()
        {
            return dataSources[2].sourceKeys.keyName;
        }

        public string GetAdsbxApiKey()
        {
            return dataSources[3].sourceKeys.keyValue;
        }

        public string GetAdsbxApiKeyName()
        {
            return dataSources[3].sourceKeys.keyName;
        }

        public string GetAdsbxReApiKey()
        {
            return dataSources[0].sourceKeys.keyValue;
        }

        public string GetAdsbxReApiKeyName()
        {
            return dataSources[0].sourceKeys.keyName;
        }

        public string GetGoogleApiKey()
        {
            return googleCloudGeocodeApi.googleGeocodeApiKey;
        }


        /// <summary>
        /// Builds a "lat,lon" string (for example "40.5,-74.2") for Mapbox's StringToLatLon and
        /// re-centres the map at the saved zoom. It also refreshes the UTC offset and zeroes the
        /// weather timer, so the next Update fetches weather for the new place.
        /// </summary>
        public void UpdateMap()
        {
            Vector2d updateLocation =
                Conversions.StringToLatLon(dataController.playerSettings.playerLat + ","
                                                                       + dataController.playerSettings.playerLon);
            goMap.UpdateMap(updateLocation, dataController.playerSettings.mapzoom);
            utcOffset = timeTravelMode.GetHomeTimeOffset();
            timeUntilWxRefresh = 0;
        }

        public void ResetMap()
        {
            goMap.ResetMap();
        }

        /// <summary>
        /// StopAllCoroutines stops only the coroutines started on that component. Loads this
        /// controller started through its own StartCoroutine, including the trafficDataManager
        /// rounds, end with the first call. Auto refresh for traffic and for the watchlist is then
        /// switched off and saved, and uiChangeRequiringUpdateEvent lets the UI show the new state.
        /// </summary>
        public void StopAllRunning()
        {
            
            StopAllCoroutines();
            dataController.StopAllCoroutines();
            loadAdsbxApisData.StopAllCoroutines();
            loadRapidAdsbxData.StopAllCoroutines();
            isRoundActive = false;
            debugText.text = "[ ALL STOP ]";
            uIController.AUXAutoRefeshButtonOff();
            dataController.playerSettings.autoRefreshBool = false;
            dataController.playerSettings.autoRefreshWatchListBool = false;
            dataController.SavePlayerPreferences();
            uiChangeRequiringUpdateEvent.Invoke();

            trafficDataManager.StopAllCoroutines();

        }

        /// <summary>
        /// The clearing coroutine runs over later frames. The HUD is emptied and "complete" is
        /// shown at once, and ClearAllTraffic later writes its own progress and completion text.
        /// </summary>
        public void ClearManually()
        {
            StartCoroutine(ClearManualyCoroutine());
            ClearHUD();
            debugText.text = "[ CLEARING COMPLETE ]";
        }

        /// <summary>
        /// Buttons are cleared first, then traces and grid lines go back to their pools, and the
        /// aircraft are removed last. Each step is awaited before the next starts.
        /// </summary>
        public IEnumerator ClearManualyCoroutine()
        {
            yield return StartCoroutine(watchListManager.ClearFavAcButtons());
            yield return StartCoroutine(typeListManager.ClearACTypeButtons());
            yield return StartCoroutine(typeListManager.ClearACButtons());
            yield return StartCoroutine(ClearAllTracePaths());
            yield return StartCoroutine(ClearAllGridLines());
            yield return StartCoroutine((ClearAllTraffic()));

        }


        /// <summary>
        /// The end-of-frame wait lets the "clearing" text draw before work begins. The loaded data
        /// and watchlist are replaced with empty objects, and favourites are read back from saved
        /// data before the aircraft are removed.
        /// </summary>
        public IEnumerator ClearAllTraffic()

        {
            debugText.text = "[ CLEARING ALL TRAFFIC ]";
            yield return new WaitForEndOfFrame();
            dataController.acTypeCountList = new List<TypeList>();
            dataController.acWatchlist = new List<WatchListAc>();
            dataController.rapidAdsbxData = new RapidAdsxData();
            dataController.adsbxApiData = new AdsbExchangeApi.XsApiData();
            dataController.LoadFavoriteAC();
            yield return StartCoroutine(KillLoadedTraffic());
            debugText.text = "[ CLEARING COMPLETE ]";
            yield return true;
        }

        /// <summary>
        /// WaitUntil calls AreThereObjectsToKill once a frame. The coroutine, and the clear that
        /// awaits it, finish only once the kill event's listeners have removed every "Traffic"
        /// object.
        /// </summary>
        public IEnumerator KillLoadedTraffic()
        {
            killTriggerEvent.Invoke();
            killFlag = true;
            yield return new WaitUntil(AreThereObjectsToKill);
            killFlag = false;
        }

        /// <summary>
        /// Returns true when no object tagged "Traffic" exists, which is the condition
        /// KillLoadedTraffic waits for.
        /// </summary>
        public bool AreThereObjectsToKill()
        {
            if (GameObject.FindGameObjectsWithTag("Traffic").Count() > 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each trace's height adjuster has its height factor and map zoom zeroed, and its path is
        /// cleared before it goes back to the pool. Only one trace is handled per frame.
        /// </summary>
        public IEnumerator ClearAllTracePaths()
        {
            var traceObjects = GameObject.FindGameObjectsWithTag("acTrace");
            foreach (var traceObject in traceObjects)
            {
                var traceObjectTdc = traceObject.GetComponent<ACTraceDraw>();
                traceObjectTdc.GetComponent<AcTraceHeightAdjuster>().currentHeightFactor = 0;
                traceObjectTdc.GetComponent<AcTraceHeightAdjuster>().currentMapZoom = 0;
                                traceObjectTdc.ClearPath();
                tracePool.ReturnObject(traceObject);
                yield return true;
            }
        }

        /// <summary>
        /// Unmarks every aircraft's trace-history flag in a single frame, so a later click loads
        /// traces again instead of hiding them.
        /// </summary>
        public IEnumerator ClearAllTraceMarkedTraffic()
        {
            lookupArray = GameObject.FindGameObjectsWithTag("Traffic");
            foreach (var obj in lookupArray)
            {
                var objTdc = obj.GetComponent<TrafficCube>();
                if (objTdc.isTraceHistoryMarked == true)
                {
                    objTdc.isTraceHistoryMarked = false;
                }
            }

            yield return true;
        }

        /// <summary>
        /// Clears and returns one grid box per frame.
        /// </summary>
        public IEnumerator ClearAllGridLines()
        {
            var traceObjects = GameObject.FindGameObjectsWithTag("gridLine");
            foreach (var obj in traceObjects)
            {
                obj.GetComponent<ACTraceDraw>().ClearPath();
                gridLinesPool.ReturnObject(obj);
                yield return true;
            }
        }

        public void ClearAcPath(ACTraceDraw acTraceDraw)
        {
            acTraceDraw.ClearPath();
        }

        /// <summary>
        /// Returns false when no object has this ICAO code as its name. Otherwise the result is the
        /// aircraft's trace-history flag.
        /// </summary>
        public bool IsTrafficCubeMarkedForTrace(string icao)
        {
            if (TrafficCubeFromIcao(icao) != null)
            {
                if (TrafficCubeFromIcao(icao).isTraceHistoryMarked)
                {
                    return true;
                }

                return false;
            }

            return false;
        }

        public void ClearHUD()
        {
            acHudCallsign.text = "";
            acHudCallsign.text = "";
            acHudType.text = "";
            acHudSqk.text = "";
            acHudAltitude.text = "";
            acHudAltChange.text = "";
            acHudALtIcon.text = "";
            acHudHeading.text = "";
            acHudSpeed.text = "";
            acHudIcao.text = "";
            acHudRegCountry.text = "";
            acHudPanel.SetActive(false);
        }


        /// <summary>
        /// Destroys one past-position marker per frame.
        /// </summary>
        public IEnumerator ClearPosMkrs()
        {
            toChangeArray = GameObject.FindGameObjectsWithTag("PastPositionMarker");
            foreach (var obj in toChangeArray)
            {
                debugText.text = "[ CLEARING ALL TRAFFIC ]";
                DestroyImmediate(obj);
                yield return true;
            }
        }

        /// <summary>
        /// Each pool found by tag loses every direct child, one per frame.
        /// </summary>
        public IEnumerator ResetPools()
        {
            toChangeArray = GameObject.FindGameObjectsWithTag("Pool");
            foreach (var obj in toChangeArray)
            {
                // GetComponentsInChildren includes the pool itself, which stays; its copies' own
                // children go with them.
                toRemoveArray = obj.GetComponentsInChildren<Transform>().Where(x => x.parent == obj.transform).Select(x => x.gameObject).ToArray();
                foreach (var childObj in toRemoveArray)
                {
                    debugText.text = "[ CLEARING ALL OBJECT POOLS ]";
                    DestroyImmediate(childObj);
                    yield return true;
                }
            }
        }


// MAP UI
        public void MapChangeStyle(int styleid)
        {
            switch (styleid)
            {
                case 1:
                    goMap.ImageLayer.SetLayerSource("mapbox://styles/sample-studio/ck4sznc051j6q1cqm93xzzzij");
                    goMap.ImageLayer.SetLayerSource(ImagerySourceType.Custom);
                    break;

                case 2:
                    goMap.ImageLayer.SetLayerSource("mapbox://styles/sample-studio/ck8ro2fbf05vh1ipmn24opb2n");
                    goMap.ImageLayer.SetLayerSource(ImagerySourceType.Custom);
                    break;

                case 3:
                    goMap.ImageLayer.SetLayerSource(ImagerySourceType.MapboxDark);
                    break;

                case 4:
                    goMap.ImageLayer.SetLayerSource(ImagerySourceType.MapboxStreets);
                    break;

                case 5:
                    goMap.ImageLayer.SetLayerSource("mapbox://styles/sample-studio/ck8ro9fo507yb1iqsnllvo2tn");
                    goMap.ImageLayer.SetLayerSource(ImagerySourceType.Custom);
                    break;

                case 6:
                    goMap.ImageLayer.SetLayerSource("mapbox://styles/sample-studio/cksszykzr0afu17nzfo0lseno");
                    goMap.ImageLayer.SetLayerSource(ImagerySourceType.Custom);
                    break;

                case 7:
                    goMap.ImageLayer.SetLayerSource("mapbox://styles/sample-studio/ckue67gnt0n6y17o20zh0vpas");
                    break;

                case 8:
                    goMap.ImageLayer.SetLayerSource("mapbox://styles/sample-studio/ckue694q63brs17s3sgxmdqgs");
                    break;
            }

            dataController.playerSettings.currentMapStyle = styleid;
            dataController.SavePlayerPreferences();
        }

        /// <summary>
        /// Index 1 to 6 maps to 30 minutes up to 24 hours, for example 3 gives 10800 seconds and
        /// the readout "trace depth 3 hrs". Any other index keeps the previous span and shows only
        /// "trace depth". The seconds are copied into the player settings without saving them.
        /// </summary>
        public void TraceDepthChange(int traceLengthToggleValue)
        {
            var traceLengthSliderText = "trace depth";

            switch (traceLengthToggleValue)
            {
                case 1:
                    traceHistorySearchInSecs = 1800;
                    traceLengthSliderText += " 30 min";
                    break;
                case 2:
                    traceHistorySearchInSecs = 3600;
                    traceLengthSliderText += " 1 hr";
                    break;
                case 3:
                    traceHistorySearchInSecs = 10800;
                    traceLengthSliderText += " 3 hrs";
                    break;
                case 4:
                    traceHistorySearchInSecs = 21600;
                    traceLengthSliderText += " 6 hrs";
                    break;
                case 5:
                    traceHistorySearchInSecs = 43200;
                    traceLengthSliderText += " 12 hrs";
                    break;
                case 6:
                    traceHistorySearchInSecs = 86400;
                    traceLengthSliderText += " 24 hrs";
                    break;
            }

            if (uIController.traceLengthPanel.activeSelf)
            {
                uIController.traceLengthSliderTextReadout.text = traceLengthSliderText;
            }

            dataController.playerSettings.traceHistorySearchInSecs = (int) traceHistorySearchInSecs;
        }


        /// <summary>
        /// Turns a stored span back into the slider index used by TraceDepthChange. The division is
        /// on integers, so 21600 gives 6 and index 4, while 1800 gives 0. No case matches 0, so
        /// 1800 falls to the default index 1. Spans that match no case also give 1.
        /// </summary>
        public int TraceHistoryDepthDecode(int traceHistoryInSeconds)
        {
            var setTime = 1;

            float val = Mathf.RoundToInt(traceHistoryInSeconds / 3600);
            ;
            
            switch (val)
                      
            {
                case 0.5f:
                    setTime = 1;
                    break;
                case 1f:
                    setTime = 2;
                    break;
                case 3f:
                    setTime = 3;
                    break;
                case 6f:
                    setTime = 4;
                    break;
                case 12f:
                    setTime = 5;
                    break;
                case 24f:
                    setTime = 6;
                    break;
            }
            
                       
            return setTime;
        }


        /// <summary>
        /// Shows the current UTC date and short time in culture-dependent formats, followed by "
        /// UTC". The one-second wait only delays the end of this coroutine.
        /// </summary>
        public IEnumerator UpdateTimeDisplay()
        {
            var localZone = TimeZoneInfo.Local;
            var homeTimezone = localZone.BaseUtcOffset;
            var isdaylightSaving = TimeZoneInfo.Utc.IsDaylightSavingTime(DateTime.Now);
            var currentUtcTime = DateTime.UtcNow.ToUniversalTime();
            var currentTimeTxt = currentUtcTime.ToShortTimeString();
            LocationTimeDisplayText.text = currentUtcTime.ToShortDateString() + " " +
                                           currentTimeTxt + " UTC";
            yield return new WaitForSeconds(1);
        }


        /// <summary>
        /// Buttons are tagged "camFavButton" so ClearCamFavButtons can find and destroy them before
        /// the buttons are built again.
        /// </summary>
        public void BuildCamFavButtons()
        {
            foreach (var camLocation in CamFavorites)
            {
                var buttonObj = Instantiate(camFavButtonPrefab, camFavButtonPanel.transform);

                buttonObj.GetComponentInChildren<TextMeshProUGUI>().text =
                    camLocation.name;
                buttonObj.tag = "camFavButton";
            }
        }

        public void ClearCamFavButtons()
        {
            var objects = GameObject.FindGameObjectsWithTag("camFavButton");
            foreach (var obj in objects)
            {
                DestroyImmediate(obj);
            }
        }

        /// <summary>
        /// Scans every "Traffic" object and returns the ICAO code of the first one whose callsign
        /// matches, or null if none does.
        /// </summary>
        public string IcaoFromCallsign(string callsign)
        {
            lookupArray = GameObject.FindGameObjectsWithTag("Traffic");

            foreach (var obj in lookupArray)
            {
                if (callsign == obj.GetComponent<TrafficCube>().callsign)
                {
                    return obj.GetComponent<TrafficCube>().icaoCode;
                }
            }

            return null;
        }

        /// <summary>
        /// Traffic objects are looked up by name, so each must be named by its ICAO code.
        /// GameObject.Find sees only active objects.
        /// </summary>
        public GameObject TrafficCubeGmObjFromIcao(string icao)
        {
            var targetIcaoLocation = GameObject.Find(icao);
            if (targetIcaoLocation != null)
            {
                return targetIcaoLocation;
            }

            Debug.Log(icao + " traffic cube not found");
            return null;
        }

        public TrafficCube TrafficCubeFromIcao(string icao)
        {
            var targetIcaoLocation = GameObject.Find(icao);
            if (targetIcaoLocation != null)
            {
                return targetIcaoLocation.GetComponent<TrafficCube>();
            }

            Debug.Log(icao + " traffic cube not found");
            return null;
        }

        /// <summary>
        /// Matches the callsign on a TrafficCube found in the object or its children, and returns
        /// the root object.
        /// </summary>
        public GameObject TrafficCubeFromCallsign(string callsign)
        {
            lookupArray = GameObject.FindGameObjectsWithTag("Traffic");
            foreach (var obj in lookupArray)
            {
                if (callsign == obj.GetComponentInChildren<TrafficCube>().callsign)
                {
                    return obj;
                }
            }

            return null;
        }

        /// <summary>
        /// Compares against the icaoCode field rather than the object name, so it checks what the
        /// cube holds.
        /// </summary>
        public bool isCurrentlyLoaded(string icao)
        {
            lookupArray = GameObject.FindGameObjectsWithTag("Traffic");
            foreach (var obj in lookupArray)
            {
                if (icao == obj.GetComponent<TrafficCube>().icaoCode)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes every watchlist entry with this ICAO code, then saves the watchlist.
        /// </summary>
        public void RemoveAcFromFavoriteListTrafficCube(TrafficCube data)
        {
            dataController.acWatchlist.RemoveAll(fav => fav.FavIcao == data.icaoCode);

            dataController.SavePlayerWatchlist();
        }

        /// <summary>
        /// The last matching entry is removed. When none matches, the new empty entry is passed to
        /// Remove, the list stays the same, and the watchlist is still saved.
        /// </summary>
        public void RemoveAcFromFavoriteListString(string icao)
        {
            var favToRemove = new WatchListAc();
            foreach (var fav in dataController.acWatchlist)
            {

                if (fav.FavIcao == icao)
                {
                    favToRemove = fav;
                }
            }

            if (favToRemove != null)
            {
                dataController.acWatchlist.Remove(favToRemove);
            }

            dataController.SavePlayerWatchlist();
        }


        /// <summary>
        /// A live aircraft supplies the callsign. Without one the entry keeps only the ICAO code,
        /// and the debug line says so. Whether a repeat is caught by Contains depends on how
        /// WatchListAc defines equality. Any exception inside the try is swallowed, and whatever
        /// fields were set are kept.
        /// </summary>
        public void AddACtoFavoriteList(string icao)
        {
            var faveAirplane = new WatchListAc();
            try
            {
                var acGmObj = TrafficCubeGmObjFromIcao(icao);
                if (acGmObj != null)
                {
                    faveAirplane.LastCallsign = acGmObj.GetComponent<TrafficCube>().callsign;
                }
                else
                {
                    debugText.text = "[ NO LIVE TRAFFIC TO ASSOCIATE A CALLSIGN ]";
                }

                faveAirplane.FavIcao = icao;
            }
            catch (Exception )
            {
            }

            if (!dataController.acWatchlist.Contains(faveAirplane))
            {
                dataController.acWatchlist.Add(faveAirplane);
            }

           dataController.SavePlayerWatchlist();
        }

        public IEnumerator SaveFavoritesListtoPrefs()
        {
            dataController.SavePlayerWatchlist();
            yield return true;
        }

        /// <summary>
        /// ShowXsTrace names each trace as icao + "_" + the first point's epoch, so this checks for
        /// one specific trace segment.
        /// </summary>
        public bool DoesTraceExist(string icao, string epochTime)
        {
            if (GameObject.Find(icao + "_" + epochTime))
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Remove(6) keeps the first six characters of the trace name, for example
        /// "a1b2c3_1700000000" gives "a1b2c3". Matching traces return to the pool one per frame.
        /// </summary>
        public IEnumerator HideAllXsTracesForIcao(string icao)
        {
            foreach (var obj in GameObject.FindGameObjectsWithTag("acTrace"))
            {
                if (obj.name.Remove(6) == icao)
                {
                    tracePool.ReturnObject(obj);
                    yield return true;
                }
            }
        }

        /// <summary>
        /// If the aircraft is already marked for traces, its old traces are returned to the pool
        /// over the next frames, without waiting. Each point becomes a world position, and one
        /// pooled trace gets the data, its name, the type string and the colours. The height
        /// adjuster and scaler are then forced to update. The array must be non-empty, and a live
        /// cube must exist for the ICAO code.
        /// </summary>
        public void ShowXsTrace(AdsbXsTraceData.XsTraceDatum[] xsTraceDatas, TimeSpan timeSoFar, string icao)
        {
           if (IsTrafficCubeMarkedForTrace(icao))
            {
                StartCoroutine(HideAllXsTracesForIcao(icao));
            }

            var startTime = DateTime.Now;

            // The span between two back-to-back DateTime.Now reads is close to zero, so the
            // reported time is almost exactly timeSoFar.
            var masterTime =
                DateTime.Now - startTime + timeSoFar;

            var posVectorArray = new Vector3[xsTraceDatas.Length];
            var countLoop = 0;


            foreach (var traceDatum in xsTraceDatas)
            {
                Vector3 worldPos;

                var worldXZ = GetWorldPositionsFromData(
                    (double) traceDatum.Lat, (double) traceDatum.Lon);

                worldPos.x = (float) worldXZ.x;
                worldPos.z = (float) worldXZ.y;


                {
                    // The altitude is turned into text and parsed back as a double. If it does not
                    // parse, the point is placed at world altitude zero.
                    double.TryParse(xsTraceDatas[countLoop].Alt.ToString(), out var altitudeTemp);

                    worldPos.y = (float) GetWorldAltitudeFromData(altitudeTemp);
                }

                posVectorArray[countLoop] = worldPos;
                countLoop++;
            }


            var newTrace = tracePool.GetObject();

            var acTraceDraw = newTrace.GetComponent<ACTraceDraw>();
             acTraceDraw.name =
                 icao + "_" + xsTraceDatas[0].TimestampEpoch;
            acTraceDraw.xsTraceDatum = xsTraceDatas;
            newTrace.GetComponent<AcTraceHeightAdjuster>().xsTraceDatas = xsTraceDatas;
            newTrace.GetComponent<AcTraceHeightAdjuster>().trafficCube = TrafficCubeFromIcao(icao);



            // The type string and the colour pair both come from the live cube for this ICAO code.
            newTrace.GetComponent<ACTraceDraw>().typeString = TrafficCubeFromIcao(icao).aircraftTypeCode;
            var colorArray = LookUpTypeTraceColor(TypeFromIcao(icao));

            acTraceDraw.traceDrawStartColor = colorArray[0];
            acTraceDraw.GetComponent<LineRenderer>().startColor = colorArray[1];
            acTraceDraw.traceDrawEndColor = colorArray[1];
            acTraceDraw.GetComponent<LineRenderer>().endColor = colorArray[0];
            newTrace.GetComponent<AcTraceHeightAdjuster>().ForceUpdate();
            newTrace.GetComponent<AcTraceScaler>().ForceUpdate();

            // Remove(3) keeps the first three characters of the seconds value, for example 0.01234
            // prints as "0.0s".
            debugText.text = "[ TRACE PROCESSING COMPLETE in " +
                             masterTime.TotalSeconds.ToString().Remove(3) +
                             "s ]";
        }

        /// <summary>
        /// Reads the type from the cube's displayed type label, not from aircraftTypeCode.
        /// </summary>
        public string TypeFromIcao(string icao)
        {
            return TrafficCubeFromIcao(icao).typeText.text;
        }

        /// <summary>
        /// Returns the start and end trace colours of the first type-count row whose type matches.
        /// </summary>
        public Color[] LookUpTypeTraceColor(string typeText)
        {
            foreach (var row in dataController.acTypeCountList)
            {
                if (row.ACType == typeText)
                {
                    return new[] {row.traceColorStart, row.traceColorEnd};
                }
            }

            // A type not counted yet (a batch stopped before its type list was built) takes its
            // saved colours, else white to grey as the list does.
            var saved = dataController.typeTraceColors.Find(x => x.acType == typeText);
            return saved != null ? new[] {saved.traceColorStart, saved.traceColorEnd} : new[] {Color.white, Color.gray};
        }

        /// <summary>
        /// Every existing grid box goes back to the pool before the new set is drawn. Each grid
        /// becomes a closed five-point loop, south-west, north-west, north-east, south-east and
        /// back to south-west, at the search box altitude.
        /// </summary>
        public void ShowGridLines(GeoGrid[] grids)
        {
            lookupArray = GameObject.FindGameObjectsWithTag("gridLine");
            foreach (var obj in lookupArray)
            {
                gridLinesPool.ReturnObject(obj);
            }


            // The one array is refilled for every grid and handed straight to that grid's
            // DrawTraceLine call.
            var posVectorArray = new Vector3[5];
            var countLoop = 0;


            foreach (var gridline in grids)
            {
                countLoop = 0;
                Vector3 worldPos;
                var worldXZ = GetWorldPositionsFromData(
                    gridline.latMin, gridline.lonMin);

                worldPos.x = (float) worldXZ.x;
                worldPos.z = (float) worldXZ.y;
                worldPos.y = (float) GetWorldAltitudeFromData(dataController.searchBoxAltitude);

                transform.position = worldPos;
                posVectorArray[countLoop] = worldPos;
                countLoop++;

                //MSW to MNW

                worldXZ = GetWorldPositionsFromData(
                    gridline.latMax, gridline.lonMin);

                worldPos.x = (float) worldXZ.x;
                worldPos.z = (float) worldXZ.y;
                worldPos.y = (float) GetWorldAltitudeFromData(dataController.searchBoxAltitude);

                transform.position = worldPos;
                posVectorArray[countLoop] = worldPos;
                countLoop++;


                //MNW to MNE

                worldXZ = GetWorldPositionsFromData(
                    gridline.latMax, gridline.lonMax);

                worldPos.x = (float) worldXZ.x;
                worldPos.z = (float) worldXZ.y;
                worldPos.y = (float) GetWorldAltitudeFromData(dataController.searchBoxAltitude);

                transform.position = worldPos;
                posVectorArray[countLoop] = worldPos;

                countLoop++;

                //MNE to MSE
                worldXZ = GetWorldPositionsFromData(
                    gridline.latMin, gridline.lonMax);

                worldPos.x = (float) worldXZ.x;
                worldPos.z = (float) worldXZ.y;
                worldPos.y = (float) GetWorldAltitudeFromData(dataController.searchBoxAltitude);

                transform.position = worldPos;
                posVectorArray[countLoop] = worldPos;
                countLoop++;


                //Back to MSW

                worldXZ = GetWorldPositionsFromData(
                    gridline.latMin, gridline.lonMin);

                worldPos.x = (float) worldXZ.x;
                worldPos.z = (float) worldXZ.y;
                worldPos.y = (float) GetWorldAltitudeFromData(dataController.searchBoxAltitude);

                transform.position = worldPos;
                posVectorArray[countLoop] = worldPos;
                countLoop++;

                //Actual load of traces

                var newTrace = gridLinesPool.GetObject();

                var acTraceDraw = newTrace.GetComponent<ACTraceDraw>();
                var tempLineRenderer =
                    newTrace.GetComponentInParent<LineRenderer>();
                // Width comes from the data controller. The colour is the UI's "button on" colour
                // with alpha forced to 1, on both ends of the line.
                tempLineRenderer.startWidth = dataController.gridLineWidth;
                tempLineRenderer.endWidth = dataController.gridLineWidth;
                newTrace.GetComponentInParent<LineRenderer>().startColor =
                    dataController.uIController.uiColors.buttonColorOn;

                var lineColor = dataController.uIController.uiColors.buttonColorOn;
                lineColor.a = 1f;

                tempLineRenderer.endColor = lineColor;
                tempLineRenderer.startColor = lineColor;

                acTraceDraw.posVectorArray = posVectorArray;
                acTraceDraw.DrawTraceLine(acTraceDraw.posVectorArray);
            }
        }

        /// <summary>
        /// Values whose text is five characters or fewer are padded to five. Longer ones are cut to
        /// five characters. For example, 75.123456 seconds gives "75.12s | 1.25 m ]", and a load
        /// time of 3.5 gives "3.5  ".
        /// </summary>
        public void
            DebugTextTimeComplettionReporting(TimeSpan totalTime, TimeSpan loadingTime, DateTime masterStartTime)

        {
            string fullText;
            if (totalTime.TotalSeconds.ToString().Length <= 5)
            {
                fullText = totalTime.TotalSeconds.ToString().PadRight(5);
            }
            else
            {
                fullText = totalTime.TotalSeconds.ToString().Remove(5) +
                           "s | " + (totalTime.TotalSeconds / 60).ToString().Remove(4) + " m ]";
            }

            string fullLoadText;
            if (loadingTime.TotalSeconds.ToString().Length <= 5)
            {
                fullLoadText = loadingTime.TotalSeconds.ToString().PadRight(5);
            }
            else
            {
                fullLoadText = loadingTime.TotalSeconds.ToString().Remove(5) +
                               "s ]";
            }


            debugText.text = "[ PROCESSING COMPLETE in "
                             + fullText
                             + " | DATA LOADED in " + fullLoadText;
        }


//COORDS

        public double GetWorldAltitudeFromData(double x)

        {
            double yPos;
            if (isRoundMap)
            {
                yPos = x / dataController.playerSettings.relativeAltitudeMasterFactor
                       / ConvertM2F;
               return yPos;
            }

                yPos = x * dataController.playerSettings.relativeAltitudeMasterFactor
                       * goMap.WorldRelativeScale;
                       return yPos;
        }

        /// <summary>
        /// Returns the globe's sphere point for the given latitude, longitude and altitude.
        /// </summary>
        public Vector3 GetRoundMapVector3FromLatLon(double Lat, double Lon, double Alt)
        {
            var wM = WPM.WorldMapGlobe.instance;
            var worldPositionVector3 = WPM.Conversion.GetSpherePointFromLatLon(Lat, Lon, Alt);
            return worldPositionVector3;
        }

        /// <summary>
        /// The result holds the world x in x and the world z in y. On the globe it takes the sphere
        /// point's x and y at EarthRadius. On the flat map it is the Mercator offset from the saved
        /// home, scaled by the map, so home itself sits at the origin.
        /// </summary>
        public Vector2d GetWorldPositionsFromData(double Lat, double Lon)

        {
            if (isRoundMap)
            {
                var roundV3 =
                    WPM.Conversion.GetSpherePointFromLatLon(Lat, Lon, EarthRadius);
                var v2 = new Vector2d {y = roundV3.y, x = roundV3.x};
                return v2;
            }
            else
            {
                var worldXZ = GeoToWorldPositionGC(Lat, Lon,
                    Conversions.LatLonToMeters(dataController.playerSettings.playerLat,
                        dataController.playerSettings.playerLon), goMap.WorldRelativeScale);

                var v2 = new Vector2d {y = (float) worldXZ.y, x = (float) worldXZ.x};
                return v2;
            }
        }

/// <summary>
/// Spherical (Web) Mercator: 20037508.342789244 metres is half the equator's length, so longitude
/// 180 gives that x and latitude 0 gives y 0 (the log of tan 45° is 0). The reference point in
/// metres is subtracted before scaling, so passing home's own metres yields (0, 0).
/// </summary>
public static Vector2d GeoToWorldPositionGC(double lat, double lon, Vector2d refPoint, float scale = 1)
{

        var x = lon * 20037508.342789244 / 180;
    
    var y = System.Math.Log(System.Math.Tan((90 + lat) * System.Math.PI / 360)) / (System.Math.PI / 180);
    y = y * 20037508.342789244 / 180;
    return new Vector2d((x - refPoint.x) * scale, (y - refPoint.y) * scale);
}

        /// <summary>
        /// The inverse of GetWorldPositionsFromData on the flat map: world x and z are divided by
        /// the world scale and offset by the home location in metres, then returned as lat (x) and
        /// lon (y).
        /// </summary>
        public Vector2d WorldToGeoPositionsGC(Vector3 position)
        {
            var refPoint = Conversions.LatLonToMeters(dataController.playerSettings.playerLat,
                dataController.playerSettings.playerLon);
            var zeroPoint = new Vector2d(0, 0);
            var world = position.GetGeoPosition(refPoint, goMap.WorldRelativeScale);
            return world;
        }


        /// <summary>
        /// The inverse of the globe's sphere point (WPM.Conversion.GetSpherePointFromLatLon): lat
        /// (x) and lon (y) of a point on the globe, at any height above it.
        /// </summary>
        public Vector2d GeoFromGlobePositionGC(Vector3 point)
        {
            // Latitude is the angle above the x-z plane, for example (0, 1, 0) gives 90. Longitude
            // is the negated angle of x against z, so (0, 0, 1) gives 0 and (1, 0, 0) gives -90.
            var latitude = System.Math.Atan2(point.y, System.Math.Sqrt(point.x * point.x + point.z * point.z)) * 180 / System.Math.PI;
            var longitude = -System.Math.Atan2(point.x, point.z) * 180 / System.Math.PI;
            var geo = new Vector2d(latitude, longitude);
            return geo;
        }


//CAMERA

        public void FlyToACPosfromICAO(string icao)

        {
            // The lerp coroutines loop only while isCameraMoving is true, so it must be set before
            // they start.
            isCameraMoving = true;
            var trafficCube = TrafficCubeFromIcao(icao);
            if (trafficCube != null)
            {
                var targetFlight = trafficCube.GetComponent<TrafficCube>();
                StartCoroutine(DisplayTargetonHUD(targetFlight, isMetric));
                StartCoroutine(LerpCamToPos(cameraContainer.transform.position,
                    targetFlight.transform.position));
            }
        }

        public void FlyToACPosFromCallsign(string callsign)

        {
            isCameraMoving = true;
            var targetFlight = TrafficCubeFromCallsign(callsign);
            if (targetFlight != null)
            {
                var targetCube = targetFlight.GetComponentInChildren<TrafficCube>();
                StartCoroutine(DisplayTargetonHUD(targetCube, isMetric));
                StartCoroutine(LerpCamToPos(cameraContainer.transform.position,
                    targetCube.transform.position));
            }
        }

        /// <summary>
        /// The label text is parsed as an index into CamFavorites, and text that fails to parse
        /// gives 0. Position, container rotation, camera tilt and the distance slider all ease at
        /// once. The first three share isCameraMoving, and whichever reaches its target first
        /// clears it for the rest.
        /// </summary>
        public void FlyToFavPosition(TextMeshProUGUI id)

        {
            isCameraMoving = true;
            Int32.TryParse(id.text, out var transformId);
            StartCoroutine(LerpCamToPos(cameraContainer.transform.position,
                CamFavorites[transformId].transform.position));
            StartCoroutine(LerpCamContainerRot(CamFavorites[transformId].transform));

            var camFavoriteDetails = CamFavorites[transformId].GetComponentInChildren<CamFavoriteDetails>();
            StartCoroutine(LerpCameraRotX(camFavoriteDetails.camRotationTransform.transform));

            StartCoroutine(LerpRotDistSlider());
        }

        public void FlyToJumper(GameObject jumperTarget)
        {
            isCameraMoving = true;
            StartCoroutine(LerpCamToPos(cameraContainer.transform.position,
                jumperTarget.transform.position));
        }

        /// <summary>
        /// The point of interest becomes the new home, with latitude from y and longitude from x.
        /// The readouts show the first eight characters, for example 40.712776 shows as "40.71277".
        /// The map is re-centred, the camera returns to the origin, settings are saved and
        /// listeners are told.
        /// </summary>
        public void LoadJumperLocation()
        {
            var cleanVec3 = new Vector3(0, 0, 0);
            cameraMover.currentPlaceableObject.transform.position = cleanVec3;
            dataController.playerSettings.playerLat = poiVector2D.y;
            dataController.playerSettings.playerLon = poiVector2D.x;
            dataController.playerSettings.playerHomeLocString
                = cameraMover.jumpLocationRealName;
            uIController.uiSearchReadoutLat.text
                = string.Concat(dataController.playerSettings.playerLat.ToString().Take(8));
            uIController.uiSeachReadoutLon.text
                = string.Concat(dataController.playerSettings.playerLon.ToString().Take(8));
            LocationReadoutText.text
                = dataController.playerSettings.playerHomeLocString;
            cameraMover.locationReadout.text
                = dataController.playerSettings.playerHomeLocString
                + "\nlat: " + dataController.playerSettings.playerLat + "\nlon: " +
                  dataController.playerSettings.playerLon;
            UpdateMap();
            ResetMainCameraPosition();
            dataController.SavePlayerPreferences();
            homeLocationChangeEvent.Invoke();
            heightFactorChangeEvent.Invoke();
        }


        public void FlyToTargetVector(Vector3 jumperTargetVector)
        {
            isCameraMoving = true;
            StartCoroutine(LerpCamToPos(cameraContainer.transform.position,
                jumperTargetVector));
        }


        /// <summary>
        /// Each frame lerps from the current position, not the start, by a growing t, so the move
        /// eases out. Lerp clamps t at 1, so the last step lands exactly on endPos and clears the
        /// flag. With CamMoveSpeed 1 at 60 frames per second this takes about 60 frames.
        /// </summary>
        public IEnumerator LerpCamToPos(Vector3 startPos, Vector3 endPos)
        {
            while (isCameraMoving)
            {
                float t = 0;
                while (t < 1)
                {
                    t += Time.deltaTime * (Time.timeScale / CamMoveSpeed);
                    cameraContainer.transform.position =
                        Vector3.Lerp(cameraContainer.transform.position, endPos, t);
                    if (cameraContainer.transform.position == endPos)
                    {
                        isCameraMoving = false;
                    }

                    yield return 0;
                }
            }
        }

        /// <summary>
        /// Moves the camera container at once, with no easing.
        /// </summary>
        public IEnumerator PopCamToPos(Vector3 endPos)
        {
            cameraContainer.transform.position = endPos;
            yield return 0;
        }

        /// <summary>
        /// Same easing as LerpCamToPos, applied to the container's rotation. Unity's quaternion ==
        /// treats nearly equal rotations as equal, so the flag clears once the rotations are close.
        /// </summary>
        public IEnumerator LerpCamContainerRot(Transform endPos)
        {
            while (isCameraMoving)
            {
                float t = 0;
                while (t < 1)
                {
                    t += Time.deltaTime * (Time.timeScale / CamMoveSpeed);
                    cameraContainer.transform.rotation =
                        Quaternion.Lerp(cameraContainer.transform.rotation, endPos.rotation, t);
                    if (cameraContainer.transform.rotation == endPos.rotation)
                    {
                        isCameraMoving = false;
                    }

                    yield return 0;
                }
            }
        }

        /// <summary>
        /// Same easing again, for the main camera's own rotation toward the favourite's tilt
        /// transform.
        /// </summary>
        public IEnumerator LerpCameraRotX(Transform endPos)
        {
            while (isCameraMoving)
            {
                float t = 0;
                while (t < 1)
                {
                    t += Time.deltaTime * (Time.timeScale / CamMoveSpeed);
                    UIMainCamera.transform.rotation =
                        Quaternion.Lerp(UIMainCamera.transform.rotation, endPos.rotation, t);
                    if (UIMainCamera.transform.rotation == endPos.rotation)
                    {
                        isCameraMoving = false;
                    }

                    yield return 0;
                }
            }
        }

        /// <summary>
        /// Runs for a fixed span set by CamMoveSpeed, whatever isCameraMoving says. Each frame it
        /// applies the new slider value to the camera through AdjustUICamRotDstSlider.
        /// </summary>
        public IEnumerator LerpRotDistSlider()
        {
            float t = 0;
            while (t < 1)
            {
                t += Time.deltaTime * (Time.timeScale / CamMoveSpeed);
                UICamRotSlider.value =
                    Mathf.Lerp(UICamRotSlider.value, UICamRotDistanceHome, t);
                AdjustUICamRotDstSlider();
                yield return 0;
            }
        }


// AIRCRAFT INTERACTION
        public void TargetCubeMouseOver(TrafficCube targetCube, bool isMetric)
        {
            StartCoroutine(DisplayTargetonHUD(targetCube, isMetric));
            StartCoroutine(planeSpotter.LoadPlaneSpotterImageDeets(targetCube.icaoCode.ToString()));
            MarkTraffic(targetCube);
        }

        /// <summary>
        /// With the traces panel on, a click toggles traces. A marked aircraft has its traces
        /// returned and its mark cleared, and an unmarked one is marked and its history loaded. The
        /// history window is traceHistorySearchInSecs, ending at the time-travel date or now.
        /// </summary>
        public IEnumerator TargetCubeClick(TrafficCube targetCube, bool isMetric)
        {
            StartCoroutine(DisplayTargetonHUD(targetCube, isMetric));

            if (dataController.playerSettings.showTracesPanelBool)
            {
                if (targetCube.isTraceHistoryMarked)
                {
                    yield return StartCoroutine(HideAllXsTracesForIcao(targetCube.icaoCode));
                    targetCube.isTraceHistoryMarked = false;
                }
                else

                {
                    if (timeTravelMode == null)
                    {
                        timeTravelMode = FindObjectOfType<TimeTravelMode>();
                    }

                    DateTime timeForProcessing;
                    if (dataController.playerSettings.timeTravelModelActiveBool)
                    {
                        timeForProcessing = timeTravelMode.datePickerControl.DateGlobal;

                        timeForProcessing = timeForProcessing.Date + timeForProcessing.TimeOfDay;
                    }
                    else
                    {
                        timeForProcessing = DateTime.UtcNow;
                    }

                    targetCube.isTraceHistoryMarked = true;
                    
                    yield return StartCoroutine(loadAdsbxApisData.LoadTraces(targetCube.icaoCode,
                        timeForProcessing, traceHistorySearchInSecs));

                }
            }

            // With the jumper option on, the camera also flies to the clicked aircraft.
            if (dataController.playerSettings.jumperState)
            {
                isCameraMoving = true;
                FlyToACPosfromICAO(targetCube.icaoCode);
            }

            MarkTraffic(targetCube);
        }

        public IEnumerator TargetCubeRtClick(TrafficCube targetCube)
        {
            yield return null;
        }


        /// <summary>
        /// Fills the HUD from the cube's current labels and fields. It then waits for the reverse
        /// geocode of the aircraft's position before writing the type description and the watchlist
        /// button colour.
        /// </summary>
        public IEnumerator DisplayTargetonHUD(TrafficCube targetCube, bool isMetric)
        {
            acHudPanel.SetActive(true);

            string hudSpeed;

            // The speed conversion follows this controller's isMetric field. The "###" format
            // drops the decimals and shows nothing for zero, for example 100 × 1.94384 gives
            // "194kt".
            if (this.isMetric)
            {
                hudSpeed = (targetCube.aircraftSpeed * ConvertMph2Kts).ToString("###")
                           + "kt";
            }
            else
            {
                hudSpeed = targetCube.aircraftSpeed.ToString("###") + "kt";
            }

            acHudCallsign.text = (targetCube.callsignText.text).ToString();
            acHudType.text = targetCube.aircraftTypeCode;
            acHudAltitude.text = (targetCube.altNumTxt.text).ToString();
            acHudAltChange.text = (targetCube.altCngTxt.text).ToString();
            acHudALtIcon.text = (targetCube.altIconTxt.text).ToString();
            acHudHeading.text = (targetCube.headingTxt.text).ToString();
            acHudSpeed.text = hudSpeed;
            acHudIcao.text = targetCube.icaoCode;
            // Registration and country are joined with "|", for example "N123|US". Each missing
            // value shows "[ NA ]" instead, so both missing give "[ NA ][ NA ]".
            if (targetCube.registration != null)
            {
                acHudRegCountry.text = targetCube.registration;
            }
            else
            {
                acHudRegCountry.text = "[ NA ]";
            }

            if (targetCube.country != null)
            {
                acHudRegCountry.text += "|" + targetCube.country;
            }
            else
            {
                acHudRegCountry.text += "[ NA ]";
            }

            if (targetCube.squakCode != null)
            {
                acHudSqk.text = targetCube.squakCode.ToString();
            }
            else
            {
                acHudSqk.text = "[ NA ]";
            }


            // The sprite loader is looked up the first time it is needed.
            if (AcIconSpriteSheetLoader == null)
            {
                AcIconSpriteSheetLoader = FindObjectOfType<AcIconSpriteSheetLoader>();
            }


            var spriteIndex =
                AcIconSpriteSheetLoader.GetIconNumberFromAcType(targetCube.aircraftTypeCode);

            // The icon number is appended to the sheet name in ChangeHudSprite to form the sprite
            // key.
            ChangeHudSprite(spriteIndex.ToString());

            hudSpriteImage.color = ChangeHudSpriteColor(targetCube.db_flags);


            // The vector holds longitude in x and latitude in y, the order the geocode call
            // receives.
            var locationVector = new Vector2d(targetCube.currentLon, targetCube.currentLat);
            uIController.hudElements.deeperDeetsLatText.text =
                targetCube.currentLat.ToString();
            uIController.hudElements.deeperDeetsLonText.text =
                targetCube.currentLon.ToString();
            yield return StartCoroutine(googleCloudGeocodeApi.GetMapBoxReverseGeocode(locationVector,
                uIController.hudElements.deeperDeetLocationLookupText));

            if (dataController.AcTypeDetailDescription(targetCube.aircraftTypeCode) != null)
            {
                uIController.hudElements.deeperDeetsLongTypeDescriptiopn.text =
                    dataController.AcTypeDetailDescription(targetCube.aircraftTypeCode);
            }
            else

            {
                uIController.hudElements.deeperDeetsLongTypeDescriptiopn.text = "[ NA ]";
            }


            // Green marks an aircraft already on the watchlist, and white one that is not.
            if (dataController.IsInWatchlistAc(targetCube.icaoCode))
            {
                uIController.hudMfdMakeFavButtonImage.color = Color.green;
            }
            else
            {
                uIController.hudMfdMakeFavButtonImage.color = Color.white;
            }

            yield return true;
        }

        private void ChangeHudSprite(string acTypeString)
        {
            acTypeString = AcIconSpriteSheetLoader.adsbxSpriteSheetName + "_" + acTypeString;
            var newSprite = AcIconSpriteSheetLoader.AcTypeIconSprites[acTypeString];
            hudSpriteImage.sprite = newSprite;
        }

        /// <summary>
        /// Null or "0" uses the normal colour, "1" the military colour, and "2", "4" and "8" a
        /// colour each under the masked setting. When that category's labels are off, or the flag
        /// is any other string such as "3", the HUD icon is white.
        /// </summary>
        private Color ChangeHudSpriteColor(string flag)
        {
            //One for normies
            switch (flag)
            {
                case null:
                case "0":
                    if (dataController.playerSettings.acLabelsNormies)
                    {
                        return targetCubeColors.colorNormies;
                    }

                    break;
                case "1":
                    if (dataController.playerSettings.acLabelsMilOps)
                    {
                        return targetCubeColors.colorMilOps;
                    }

                    break;
                case "2":
                    if (dataController.playerSettings.acLabelsMasked)
                    {
                        return targetCubeColors.colorInteresting;
                    }

                    break;
                case "4":
                    if (dataController.playerSettings.acLabelsMasked)
                    {
                        return targetCubeColors.colorPIA;
                    }

                    break;
                case "8":
                    if (dataController.playerSettings.acLabelsMasked)
                    {
                        return targetCubeColors.colorLADD;
                    }

                    break;
                default:
                    return Color.white;
            }
            
            return Color.white;
        }

        /// <summary>
        /// The previously marked aircraft loses its bounding box and hover flags, but only when the
        /// newly marked aircraft is not type-marked. Its labels are refreshed either way. The new
        /// aircraft is then boxed, flagged and refreshed, and its ICAO code is remembered. On the
        /// first call there is no previous aircraft, so only the new one is marked.
        /// </summary>
        public void MarkTraffic(TrafficCube data)
        {
            if (data != null)
            {
                if (lastAircraftID == null)
                {
                    lastAircraftID = data.icaoCode;
                }
                else
                {
                    aircraftToHighlight = TrafficCubeGmObjFromIcao(lastAircraftID.TrimEnd());
                    if (aircraftToHighlight != null)
                    {
                        if (data.isTypeMarked == false)
                        {
                            aircraftToHighlight.GetComponent<TrafficCube>().acBoundingBox.SetActive(false);
                            aircraftToHighlight.GetComponent<TrafficCube>().isOtherwiseMarked = false;
                            aircraftToHighlight.GetComponent<TrafficCube>().isMouseOver = false;
                        }

                        StartCoroutine(aircraftToHighlight.GetComponent<TrafficCubeLabelsUpdater>()
                            .ForceLabelUpdate());
                    }
                }

                aircraftToHighlight = TrafficCubeGmObjFromIcao(data.icaoCode.TrimEnd());
                if (aircraftToHighlight != null)
                {
                    aircraftToHighlight.GetComponent<TrafficCube>().acBoundingBox.SetActive(true);
                    aircraftToHighlight.GetComponent<TrafficCube>().isOtherwiseMarked = true;
                    aircraftToHighlight.GetComponent<TrafficCube>().isMouseOver = true;
                    StartCoroutine(aircraftToHighlight.GetComponent<TrafficCubeLabelsUpdater>().ForceLabelUpdate());
                }


                lastAircraftID = data.icaoCode;
            }
        }


        /// <summary>
        /// Hides the bounding box of every aircraft whose type code equals the button text, unless
        /// that aircraft is type-marked.
        /// </summary>
        public void ClearAcBoudingBox(TextMeshProUGUI id)
        {
            lookupArray = GameObject.FindGameObjectsWithTag("Traffic");
            foreach (var obj in lookupArray)
            {
                var tTdc = obj.GetComponent<TrafficCube>();
                
                if (tTdc.aircraftTypeCode.ToString() == id.text && !tTdc.isTypeMarked)
                {
                    tTdc.GetComponent<TrafficCube>().acBoundingBox.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Seconds from the given Unix time to now, for example now 1700000100 and target
        /// 1700000000 give 100.
        /// </summary>
        public int TimeSinceContact(int targetInt)
        {
            var unixEpoch = new DateTime(1970, 01, 01, 0, 0, 0, DateTimeKind.Utc);
            var sinceEpoch = (int) (DateTime.UtcNow - unixEpoch).TotalSeconds - targetInt;
            return sinceEpoch;
        }
        /// <summary>
        /// Same calculation, with a float target and a float result.
        /// </summary>
        public float TimeSinceContactFloat(float targetInt)
        {
            var unixEpoch = new DateTime(1970, 01, 01, 0, 0, 0, DateTimeKind.Utc);
            var sinceEpoch = (int) (DateTime.UtcNow - unixEpoch).TotalSeconds - targetInt;
            return sinceEpoch;
        }



        
        /// <summary>
        /// Copies the slider value to the camera's local z, which sets its orbit distance.
        /// </summary>
        public void AdjustUICamRotDstSlider()
        {
            UICameraPositionRotDistance = UICamRotSlider.value;
            var temp = UIMainCamera.transform.localPosition;
            temp.z = UICameraPositionRotDistance;
            UIMainCamera.transform.localPosition = temp;
        }

        /// <summary>
        /// Flat-map positions are measured from home, so the origin is the home location.
        /// </summary>
        public void ResetMainCameraPosition()

        {
            var cleanVec3 = new Vector3(0, 0, 0);
            StartCoroutine(PopCamToPos(cleanVec3));
        }

        /// <summary>
        /// The jumper goes back to the origin, and its readout and stored home are refreshed, with
        /// latitude in y and longitude in x.
        /// </summary>
        public void ResetJumperPosition()

        {
            cameraMover.currentPlaceableObject.transform.position = new Vector3(0, 0, 0);
            cameraMover.locationReadout.text
                = dataController.playerSettings.playerHomeLocString
                  + "\nlat: " + dataController.playerSettings.playerLat + "\nlon: " +
                  dataController.playerSettings.playerLon;
           
            cameraMover.currentPlaceableObject.GetComponent<JumperRelocator>().currentHomeLoc.y
                = dataController.playerSettings.playerLat;
            cameraMover.currentPlaceableObject.GetComponent<JumperRelocator>().currentHomeLoc.x
                = dataController.playerSettings.playerLon;
        }

        /// <summary>
        /// The ring shows the fraction of the interval left, for example 15 seconds of 30 fills
        /// half.
        /// </summary>
        public void UpdateTimeRemainingDisplay()
        {
            timeToRefreshProgressBar.CurrentValue =
                timeRemaining / dataController.playerSettings.refreshInterval;
        }

        /// <summary>
        /// The fraction is clamped to 0 to 1, so 30 of 20 shows full.
        /// </summary>
        public void UpdateLoadingProgressBar(float amount, float max)
        {
            var normalizedValue = amount / max;
            normalizedValue = Mathf.Clamp(normalizedValue, 0f, 1f);
            loadingProgressBar.fillAmount = normalizedValue;
        }

        public void UpdateNewLocationFromInput()
        {
            // Input that fails to parse leaves the home as it was.
            if (!double.TryParse(googleCloudGeocodeApi.latInputField.text,
                    out var newLat) ||
                !double.TryParse(googleCloudGeocodeApi.lonInputField.text,
                    out var newLon))
            {
                return;
            }

            // The typed place becomes the new home. The point of interest takes longitude as x and
            // latitude as y. The map, camera and jumper are reset, then the settings are saved and
            // listeners are told.
            LocationReadoutText.text = googleCloudGeocodeApi.locationInputField.text;
            dataController.playerSettings.playerLat = newLat;
            dataController.playerSettings.playerLon = newLon;
            dataController.playerSettings.playerHomeLocString
                = LocationReadoutText.text;

            poiVector2D.x = dataController.playerSettings.playerLon;
            poiVector2D.y = dataController.playerSettings.playerLat;
            UpdateMap();
            ResetMainCameraPosition();
            ResetJumperPosition();
            dataController.SavePlayerPreferences();

            homeLocationChangeEvent.Invoke();
        }

        /// <summary>
        /// Spherical law of cosines: the arc in degrees times 60 nautical miles per degree times
        /// 1.1515 gives statute miles. 'K' converts to kilometres and 'N' to nautical miles, and
        /// any other char leaves miles. For example, one degree of latitude apart gives about 69.09
        /// miles. Identical points return 0 before Acos is reached.
        /// </summary>
        public double DistanceFromTarget(double lat1, double lon1, double lat2, double lon2
            , char unit)
        {
            if ((lat1 == lat2) && (lon1 == lon2))
            {
                return 0;
            }

            var theta = lon1 - lon2;
            var dist = Math.Sin(deg2rad(lat1)) * Math.Sin(deg2rad(lat2)) +
                       Math.Cos(deg2rad(lat1)) * Math.Cos(deg2rad(lat2)) * Math.Cos(deg2rad(theta));
            dist = Math.Acos(dist);
            dist = rad2deg(dist);
            dist = dist * 60 * 1.1515;
            switch (unit)
            {
                case 'K':
                    dist = dist * 1.609344;
                    break;
                case 'N':
                    dist = dist * 0.8684;
                    break;
            }

            return dist;
        }

        /// <summary>
        /// These toggles only flip the setting in memory, without saving or raising an event.
        /// </summary>
        public void TrafficDataLabeslSwitch()
        {
            if (dataController.playerSettings.acLabelsGlobalState)
            {
                dataController.playerSettings.acLabelsGlobalState = false;
            }
            else
            {
                dataController.playerSettings.acLabelsGlobalState = true;
            }
        }

        public void AutoRefreshToggleChange()
        {
            if (dataController.playerSettings.autoRefreshBool)
            {
                dataController.playerSettings.autoRefreshBool = false;
            }
            else
            {
                dataController.playerSettings.autoRefreshBool = true;
            }
        }

        public void ShowGroundTrafficToggleSwitch()
        {
            if (dataController.playerSettings.showGroundTraffic)
            {
                dataController.playerSettings.showGroundTraffic = false;
            }
            else
            {
                dataController.playerSettings.showGroundTraffic = true;
            }
        }

        /// <summary>
        /// Each renderer under every "Airspace" object is flipped on its own, so renderers that
        /// differ stay different after the toggle.
        /// </summary>
        public void AirspaceToggleButtonPressed()
        {
            var objectsToPoll = GameObject.FindGameObjectsWithTag("Airspace");
            foreach (var obj in objectsToPoll)
            {
                var polledObject =
                    obj.GetComponentsInChildren<MeshRenderer>();
                foreach (var objMeshes in polledObject)
                {
                    if (objMeshes.enabled)
                    {
                        objMeshes.enabled = false;
                    }
                    else
                    {
                        objMeshes.enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Degrees to radians, for example 180 gives π.
        /// </summary>
        private double deg2rad
            (double deg) =>
            deg * Math.PI / 180;

        private double rad2deg(double rad)
        {
            return rad / Math.PI * 180.0;
        }

        /// <summary>
        /// Intensity changes by lightChange per call, with no limit in either direction.
        /// </summary>
        public void SceneLightInc()
        {
            var lightLevel = sceneLight.GetComponent<Light>().intensity + lightChange;
            sceneLight.GetComponent<Light>().intensity = lightLevel;
        }

        public void SceneLightDec()
        {
            var lightLevel = sceneLight.GetComponent<Light>().intensity - lightChange;
            sceneLight.GetComponent<Light>().intensity = lightLevel;
        }

    
    }
}
