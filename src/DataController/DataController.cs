/*
 * Holds the app's shared settings, lists and latest decoded traffic data, and turns raw web
 * responses into that state. On Awake it finds its collaborating scene objects and subscribes to
 * trace-colour changes so that they get saved. Preferences go through a SaveSerial:
 * LoadPlayerPreferences either seeds defaults or loads the stored settings, type icons and trace
 * colours, then rebuilds the watchlist from a '|'- and ','-delimited string kept in
 * PlayerSettings. SavePlayerPreferences writes the list back into that string before saving. Each
 * Process coroutine decodes one response format, hands the aircraft to TrafficDataManager, adds to
 * totalAircraftCount, rebuilds type lists through TypeListManager and reports progress in
 * gameController.debugText.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;

using System;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using TMPro;
using System.IO;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
using SkyGlass.Extensions;


using GameController;

namespace DataController
{
    /// <summary>
    /// Fields are public so the Inspector and other components can set and read them;
    /// typeListManager and the numeric settings such as boxAdjustmentDouble and numGridDivStepsTest
    /// are never assigned in this class.
    /// </summary>
    public class DataController : MonoBehaviour
    {

        [Header("Search Box")]
        public int numGridDivStepsTest;
        public int searchBoxAltitude;
        /// <summary>
        /// Multiplier applied to the converted search distance when GetGeoGrids sizes the search
        /// box.
        /// </summary>
        public double boxAdjustmentDouble;
        public float gridLineWidth;



        [Header("PLAYER POS")]


        public string playerSettingsFilesName;
        public string playerTraceFileName;
        public string playerAcIconsFileName;
        public PlayerSettings playerSettings;

        /// <summary>
        /// Created on demand by LoadPlayerPreferences and SavePlayerPreferences if it is still
        /// null.
        /// </summary>
        public SaveSerial saveSerial;


        // SETTINGS
        [Header("GENEREAL SETTINGS")]
        public UnityWebRequest www;
        public double mapConversikonRato;
        public int overLoadLimit;
        /// <summary>
        /// Returned as-is by GetPlayerTimeout.
        /// </summary>
        public int webTimeout;

        [Header("ADSX")]
        public RapidAdsxData rapidAdsbxData;
        public AdsbExchangeApi.XsApiData adsbxApiData;
        public AdsbXsApiV2Data.XsApiV2Data adsbxApiV2Data;

        public ac[] adsxAcList;

       
        // TRACE
        public AdsbXsTraceData.XsTraces AdsbXsTraceData;
        public AdsbXsTraceData.XsTraceDatum[] xsTraceDatas;

        // LISTS

        [Header("LISTS")]

        public List<string> typePanelActiveTypesList;
        public List<string> acShowingList;

        /// <summary>
        /// In-memory watchlist. It is persisted only through
        /// playerSettings.favoritesAircraftListString, written by SavePlayerWatchlist and parsed
        /// back by LoadFavoriteAC.
        /// </summary>
        public List<WatchListAc> acWatchlist;
        public List<Vector3> camPosFavoritesList;

        /// <summary>
        /// TraceColorTypeMatchCheck compares only the counts of acTypeIcons and typeTraceColors,
        /// not their contents.
        /// </summary>
        public List<TypeList> acTypeCountList;
        public List<AcTypeIcons.TypeIcons> acTypeIcons;
        public List<AcTypeIcons.TypeTraceColors> typeTraceColors; 

        public List<AcTypeDescription> acTypeDescriptions;
        /// <summary>
        /// ProcessAdsbxApiData rebuilds the emergency list only when this list has at least one
        /// entry.
        /// </summary>
        public List<string> emerAcList;
        public List<TFRListItem> tfrNotamList;

        // GENEREAL DATA  [OTHER]
        [Header("OTHER")]
        public int GridSize;
        public int searchRound;
        /// <summary>
        /// Running sum over every processed response. In this class it is reset to zero only in
        /// Awake.
        /// </summary>
        public int totalAircraftCount;


        public GameController.GameController gameController;
        public UIController uIController;
        public TypeListManager typeListManager;
       

        // LOCAL 
        private LoadRapidApiAdsbxData loadADSBXData;
        private LoadAdsbxApisData LoadAdsbxApisData;
        private PreferencesSlidersUpdate preferencesSlidersUpdate;
        private TrafficDataManager trafficDataManager;
        private EmergencyListManager emergencyListManager;

        /// <summary>
        /// FindObjectOfType returns one matching instance, or null if there is none. A missing
        /// GameController makes the AddListener call below throw.
        /// </summary>
        private void Awake()
        {
          
            gameController = FindObjectOfType<GameController.GameController>();
            playerSettings = FindObjectOfType<PlayerSettings>();
            uIController = FindObjectOfType<UIController>();
           
            preferencesSlidersUpdate = FindObjectOfType<PreferencesSlidersUpdate>();
            loadADSBXData = FindObjectOfType<LoadRapidApiAdsbxData>();
            LoadAdsbxApisData = FindObjectOfType<LoadAdsbxApisData>();
            trafficDataManager = FindObjectOfType<TrafficDataManager>();
            emergencyListManager= FindObjectOfType<EmergencyListManager>();

            totalAircraftCount = 0;
            searchRound = 0;

            // Each trace-colour change triggers a full save. SavePlayerPreferences ignores it
            // while gameController.isFirstLoad is set.
            gameController.traceColorChangeEvent.AddListener(SavePlayerPreferences);
        }
        /// <summary>
        /// Clears both the stored string and the list, writes the empty list through
        /// SavePlayerWatchlist, yields once so the coroutine resumes a frame later, then saves all
        /// preferences.
        /// </summary>
        public IEnumerator ResetWatchList()
        {
            playerSettings.favoritesAircraftListString = "";
            acWatchlist.Clear();
            SavePlayerWatchlist();
            yield return true ;
            SavePlayerPreferences();

        }
        /// <summary>
        /// The order matters: stored settings are reset, then reloaded (reseeding defaults if the
        /// load fails), and only then is the UI synced, so the controls show the reloaded values.
        /// </summary>
        public void ResetaAllPrefs()
        {
            saveSerial.ResetAllPlayerSettings();
            LoadPlayerPreferences();
            uIController.SyncUiToCurrentSettings();
        }

        public int GetPlayerTimeout()
        {

            return webTimeout;
        }

        /// <summary>
        /// The result of LoadPlayerSettingsData picks the branch. On failure, defaults are seeded
        /// and new trace colours are created and saved, and acWatchlist is left as it is. On
        /// success, icons and colours are loaded, the colour count is checked and the watchlist is
        /// rebuilt.
        /// </summary>
        public void LoadPlayerPreferences()
        {
            if (saveSerial == null) { saveSerial = new SaveSerial(); } else { };
           
                if (!saveSerial.LoadPlayerSettingsData())
                {
                    {
                        // Defaults are written into playerSettings before icon data is loaded.
                        // Trace colours are then created and saved at once, so a colour set exists
                        // on disk.
                        PlayerSettingsInitialSettings();
                        saveSerial.LoadAcTypeIconData();
                        saveSerial.CreateTypeTraceColors();
                        saveSerial.SavePlayerTraceColorData();
                       
                    }
                  
                }
                else
                {
                   
                    saveSerial.LoadPlayerSettingsData();
                    saveSerial.LoadAcTypeIconData();
                    saveSerial.LoadPlayerTraceColorsData();
                // Trace colors can conflict with the type icons if the number of icons changed and the files
                // were not all loaded and saved again correctly.
                   TraceColorTypeMatchCheck();

                    // Must run after the settings load, because it parses
                    // playerSettings.favoritesAircraftListString.
                    LoadFavoriteAC();
                }

            }
        
        /// <summary>
        /// On a count mismatch it regenerates the colours through CreateTypeTraceColors and returns
        /// false. For example, 40 icons and 38 colours regenerate and return false, while 40 and 40
        /// return true even if the entries differ. LoadPlayerPreferences does not use the result.
        /// </summary>
        public bool TraceColorTypeMatchCheck()
        {

            if (acTypeIcons.Count != typeTraceColors.Count)
            {
                saveSerial.CreateTypeTraceColors(); return false;
            }
            else
            {

            }

            return true;
        }

       

    /// <summary>
    /// Only assigns defaults in memory; nothing is saved here. Callers persist them later through
    /// SavePlayerPreferences.
    /// </summary>
    public void PlayerSettingsInitialSettings()
        {
            playerSettings.combuRememberLogin = "False";
            playerSettings.autologin = false;
            playerSettings.playerLat = 37.09024;
            playerSettings.playerLon = -95.712891;
            playerSettings.playerAlt = 0;
            playerSettings.playerHomeLocString = "ENTER NEW LOCATION...";

            playerSettings.isRoundActive = false;
            playerSettings.auxPanelBool = true;
            playerSettings.locationPanelbool = true;
            playerSettings.milFlag = true;
            playerSettings.showPopupHelpBool = true;
            playerSettings.jumperState = true;
            // Search distance that GetGeoGrids divides by
            // gameController.ConvertDegreeDistance2Miles to size the search box in degrees.
            playerSettings.playerSearchDst = 150;
            playerSettings.traceHistorySearchInSecs = 1800;
            playerSettings.refreshInterval = 5;
            playerSettings.autoRefreshBool = false;
            playerSettings.searchPanelBool = false; 
            playerSettings.showTracesPanelBool = false; 
            playerSettings.declutterPaneBool = false;
            playerSettings.uiSlidersPanelBool = true;

            playerSettings.typeListPanelShowingBool = false;
            playerSettings.watchlistPanelShowingBool = false;
            playerSettings.timeTravelModelActiveBool = false;
            playerSettings.flightHistoryPanelShowingBool = false;
            playerSettings.showMapOptionsPanelBool = false;
            playerSettings.autoRefreshWatchListBool = false;
            playerSettings.directFeedReceiverIPBool = false;
            playerSettings.loadAllToggleBool = false;

            playerSettings.directFeedIpAddress = "0.0.0.0";
            playerSettings.directFeedUUIDAddress = "";
            playerSettings.acLabelsGlobalState = true;
            playerSettings.acLabelCallGlobalState = false;
            playerSettings.acLabelTypeGlobalState = false;
            playerSettings.acLabelStatsGlobalState = false;
            playerSettings.acLabelIconGlobalState = true;
            playerSettings.acLabelsNormies = true;
            playerSettings.acLabelsMilOps = true;
            playerSettings.acLabelsMasked = true;
            playerSettings.acLabelsEmergnecy = true;
            playerSettings.currentMapStyle = 3;
            playerSettings.relativeAltitudeMasterFactor = 17f;
            playerSettings.mouseSensitivityFactor = 1f;
            playerSettings.trafficScaleFactor = 0.06385681f;
            playerSettings.masterUiScale = 0.6f;
            playerSettings.mapzoom = 4f;
            playerSettings.isRoundActive = false;
            // With an empty string, a later LoadFavoriteAC produces an empty watchlist.
            playerSettings.favoritesAircraftListString = "";
            playerSettings.hudMfdDeeperDeetsShowingBool = true;
            playerSettings.hudMfdPanelShowingBool = true;
            playerSettings.isLightMode = false;
        }

        // SAVE

        

        public void SavePlayerPreferences()
        {
            // While gameController.isFirstLoad is set nothing is written, not even the watchlist
            // string.
            if (gameController.isFirstLoad) { return; }
           
           
            // The watchlist is encoded into playerSettings first, so the settings save that
            // follows includes it.
            SavePlayerWatchlist();
            if (saveSerial == null) { saveSerial = new SaveSerial(); }
            saveSerial.SavePlayerSettingsData();
            saveSerial.SavePlayerTraceColorData();
           
        }
        /// <summary>
        /// Only updates the string in playerSettings; writing to disk is left to SaveSerial in
        /// SavePlayerPreferences. A null list is replaced by an empty one and gives an empty
        /// string.
        /// </summary>
        public void SavePlayerWatchlist()
        {
            if (acWatchlist is null)
            {
                playerSettings.favoritesAircraftListString = "";
                acWatchlist = new List<WatchListAc>();
            }
            else
            {
                if (acWatchlist.Count == 0)
                {
                    playerSettings.favoritesAircraftListString = ""; ;

                }
                else
                {
                    playerSettings.favoritesAircraftListString = WatchlistToText(acWatchlist);
                }
            }

        }

        /// <summary>
        /// Parses the watchlist string. For example, "A1,CS1,T1,8,R1|A2,,,,|" splits into
        /// "A1,CS1,T1,8,R1", "A2,,,," and "". That gives two entries, the second with only FavIcao
        /// set. A field that is missing or empty keeps the WatchListAc default.
        /// </summary>
        public void LoadFavoriteAC()
        {
            if (acWatchlist is null)
            {
                acWatchlist = new List<WatchListAc>();

            }
            else
            {
                acWatchlist.Clear();
            }
            if (playerSettings.favoritesAircraftListString is not null)
            {

                acWatchlist.Clear();
                string[] splitStringArray = playerSettings.favoritesAircraftListString.Split(char.Parse("|"));
                foreach (string item in splitStringArray)
                {
                    string[] splitItem = item.Split(char.Parse(","));
                    // The trailing '|' written by WatchlistToText leaves an empty last item. It
                    // is skipped here, as is any record with an empty ICAO.
                    if (splitItem[0] != "")
                    {
                        WatchListAc watchListAc = new WatchListAc();
                       
                        watchListAc.FavIcao = splitItem[0];
                        // The length checks allow short records, so "A3" alone still adds an entry
                        // with only its ICAO.
                        if ((splitItem.Length >= 2) && (splitItem[1] != ""))
                        {
                            watchListAc.LastCallsign = splitItem[1];
                        }
                       
                        if (splitItem.Length >= 3 && splitItem[2] != "")
                        {
                            watchListAc.AcType = splitItem[2];
                        }
                        if (splitItem.Length >= 4 && splitItem[3] != "")
                        {
                            watchListAc.AcDbFlag = splitItem[3];
                        }
                      
                        if ( (splitItem.Length >= 5)  && ( splitItem[4] != "")        )
                        {
                            watchListAc.Registration = splitItem[4];
                        }
                       
                        acWatchlist.Add(watchListAc);
                    }
                }
            }

            else
            {
                // A null string is normalized to empty, leaving the list empty.
                acWatchlist.Clear();
                playerSettings.favoritesAircraftListString = "";
            };

        }

        /// <summary>
        /// Linear scan using string ==, which compares exactly and is case-sensitive, so "a1b2"
        /// does not match "A1B2". A null list is replaced by an empty one and the result is false.
        /// </summary>
        public bool IsInWatchlistAc(string testIcao)
        {
            if (acWatchlist is null)
            {
                acWatchlist = new List<WatchListAc>();

            }
            else {
                if (acWatchlist.Count >0)
                {
                    foreach (WatchListAc Ac in acWatchlist)
                    {
                        if(Ac.FavIcao == testIcao) { return true; } else { };
                    }
                    } else {  }
            };
            return false;
        }


        /// <summary>
        /// Returns "full name | manufacturer code" from the first description whose AcTypeIdString
        /// equals type, for example "Model X | MFR". It returns null when none matches. The same
        /// Find is run up to three times.
        /// </summary>
        public string AcTypeDetailDescription(string type)
        {
            if (acTypeDescriptions.Find(x => x.AcTypeIdString.Equals(type)) is not null)
            {
            return acTypeDescriptions.Find(x => x.AcTypeIdString.Equals(type)).AcTypeModelFullName
                + " | "
                + acTypeDescriptions.Find(x => x.AcTypeIdString.Equals(type)).AcTypeManufacturerCode;
            }else
                {
                 return null;
                
                }  
        }

        /// <summary>
        /// Appends '|' after every item, so ["A","B"] gives "A|B|" and an empty list gives "".
        /// </summary>
        private string ListToText(List<string> list)
        {
            string sentString = "";
            foreach (string item in list)
            {
                sentString = sentString + item.ToString() + "|";

            }
            return sentString;
        }
        /// <summary>
        /// Writes ICAO, callsign, type, database flag and registration for each entry, each record
        /// ending in '|'. For example, "A1,CS1,T1,8,R1|A2,CS2,T2,,|".
        /// </summary>
        private string WatchlistToText(List<WatchListAc> list)
        {
            string sentString = "";
           
            // A null list gives an empty string.
            if(list is not null)
            {
                foreach (WatchListAc item in list)
                {
                    sentString = sentString + item.FavIcao + "," + item.LastCallsign + "," + item.AcType + "," + item.AcDbFlag + "," + item.Registration + "|";

                }
            }

            return sentString;
        }

        /// <summary>
        /// GridSize is latlonDiff/3 rounded, plus one. For example, 10 gives 3.33, which rounds to
        /// 3, so GridSize is 4; 0 gives 1.
        /// </summary>
        public void AdjustGridSize(double latlonDiff)
        {
            GridSize = Mathf.RoundToInt((float)latlonDiff/ 3) + 1;
        }

        /// <summary>
        /// Builds the search box around lat/lon. The latitude half-width is playerSearchDst divided
        /// by the degree-to-miles ratio, times boxAdjustmentDouble. The longitude half-width is
        /// divided by cos(lat) because longitude degrees shrink toward the poles. For example, a 2°
        /// latitude half-width at latitude 60 (cos 0.5) gives a 4° longitude half-width.
        /// </summary>
        public GeoGrid[] GetGeoGrids(double lat, double lon)
        {

            double derivedLatMove = ((playerSettings.playerSearchDst / gameController.ConvertDegreeDistance2Miles) * boxAdjustmentDouble);
            double derivedLonMove = derivedLatMove / Math.Cos(Mathf.Deg2Rad * lat);


            // With one division, the returned array holds exactly one GeoGrid.
            int numDivisions = 1;

            double derivedLatIndvidualStep = derivedLatMove * numDivisions;
            double derivedLonStep = derivedLonMove * numDivisions;
            GeoGrid[] returnGrid = new GeoGrid[numDivisions];


            double lowerLat = lat - derivedLatIndvidualStep;
            double upperLat = lat + derivedLatIndvidualStep;
            double lowerLon = lon - derivedLonStep;
            double upperLon = lon + derivedLonStep;
            double diffrenceInLatstep = upperLat - lowerLat;
            double diffrenceInLonStep = upperLon - lowerLon;
            double[] latArray = new double[numDivisions];
            double[] lonArray = new double[numDivisions];

            for (int i = 0; i < numDivisions; i++)
            {
                // Each corner starts below lowerLat and lowerLon by (i+1)/numGridDivStepsTest of a
                // step. The box then spans the full difference, twice the half-width, from that
                // corner.
                latArray[i] = lowerLat - (i + 1) * derivedLatIndvidualStep / numGridDivStepsTest;
                lonArray[i] = lowerLon - (i + 1) * derivedLonStep / numGridDivStepsTest ;
            }

            // counter is both the array slot and the grid's id; it advances once per outer
            // iteration.
            int counter = 0;
            for (int i = 0; i < lonArray.Length; i++)
            {
                for (int j = 0; j < latArray.Length; j++)
                {
                    GeoGrid smallGrid = new GeoGrid();
                    smallGrid.latMin = latArray[i];
                    smallGrid.latMax = latArray[i] + diffrenceInLatstep / numDivisions;
                    smallGrid.latCtr = (smallGrid.latMin + smallGrid.latMax) / 2;

                    smallGrid.lonMin = lonArray[j];
                    smallGrid.lonMax = lonArray[j] + diffrenceInLonStep / numDivisions;
                    smallGrid.lonCtr = (smallGrid.lonMin + smallGrid.lonMax) / 2;
                    smallGrid.counter = counter;
                    returnGrid.SetValue(smallGrid, counter);

                }
                counter += 1;
            }


            return returnGrid;

        }

    /// <summary>
    /// Streams webData through a JsonTextReader and deserializes each value found at a path like
    /// aircraft[n] as XsApiData, logging its Messages. Nothing is stored on the controller.
    /// </summary>
    public void ProcessADSXDataRegex(string webData, TimeSpan timeSoFar)
        {
            DateTime activityBenchMarkTime = System.DateTime.Now;

            using (JsonReader jsonReader = new JsonTextReader(new StringReader(webData)))
            {
                webData = "[" + webData + "]";
                // The anchors restrict matches to whole element paths such as "aircraft[0]" or
                // "aircraft[12]". Nested paths like "aircraft[0].hex" do not match.
                Regex regex = new Regex(@"^aircraft\[\d+\]$");
                IEnumerable<AdsbExchangeApi.XsApiData> adList = jsonReader.SelectTokensWithRegex<AdsbExchangeApi.XsApiData>(regex);

                // SelectTokensWithRegex is a lazy iterator, so reading and deserialization run
                // inside the foreach. Their exceptions are therefore caught and logged here.
                try
                {
                    foreach (AdsbExchangeApi.XsApiData item in adList)
                    {

                         Debug.Log(item.Messages.ToString());
                    }


                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }

            }
        }
        /// <summary>
        /// Deserialization errors are shown with source and message, and the coroutine stops.
        /// Otherwise the elapsed time, including timeSoFar, is passed to the traffic display. Both
        /// paths end by yielding false.
        /// </summary>
        public IEnumerator ProcessAdsbxApiData(string webDataString, System.TimeSpan timeSoFar, bool accumulateFlag)
        {

            DateTime activityBenchMarkTime = System.DateTime.Now;
            gameController.debugText.text = "Starting Deserielization @ " + activityBenchMarkTime.ToShortTimeString();

            try
            {
                adsbxApiData = AdsbExchangeApi.XsApiData.FromJson(webDataString);

            }
            catch (Exception e)
            {
                gameController.debugText.text = "Deserialization Error : " + e.Source.ToString() + "|" + e.Message.ToString();
                yield break;

            }
            if (adsbxApiData != null)
            {
                System.TimeSpan processTimeBenchMark =DateTime.Now - activityBenchMarkTime + timeSoFar;

                gameController.debugText.text = "Starting Processing @ " + activityBenchMarkTime.ToLongTimeString();

                // Yielding the started coroutine waits until ShowADSXsApiTraffic finishes, so the
                // count and type list update only afterwards.
                yield return StartCoroutine(trafficDataManager.ShowADSXsApiTraffic(adsbxApiData.Aircraft, processTimeBenchMark));


                totalAircraftCount = totalAircraftCount + adsbxApiData.Aircraft.Length;

                typeListManager.BuildAdsxApiAcTypeList(adsbxApiData, accumulateFlag);
                // The emergency list is rebuilt only when emergency aircraft are recorded and
                // emergency labels are enabled.
                if (emerAcList.Count >= 1 && emerAcList is not null && playerSettings.acLabelsEmergnecy)
                {
                    emergencyListManager.BuildEmerAcList();
                }
                yield return true;
            }
            else
            {
                gameController.debugText.text = "[ NO DATA RETURNED ]";


            }
            yield return false;


        }
        /// <summary>
        /// Unlike ProcessAdsbxApiData, there is no try block, so a FromJson exception leaves the
        /// coroutine. The traffic coroutine is started without being awaited, so the count and type
        /// list update while the display is still running.
        /// </summary>
        public IEnumerator ProcessAdsbxApiV2Data(string webDataString, TimeSpan timeSoFar, DateTime masterStartTime, bool accumulateFlag)
        {
            DateTime activityBenchMarkTime = DateTime.Now;

            adsbxApiV2Data = AdsbXsApiV2Data.XsApiV2Data.FromJson(webDataString);

            if (adsbxApiV2Data.Ac.Length >= 1)
            {

                StartCoroutine(trafficDataManager.ShowADSXsApiV2Traffic(adsbxApiV2Data.Ac, timeSoFar , masterStartTime));
                totalAircraftCount = totalAircraftCount + adsbxApiV2Data.Ac.Length;
                typeListManager.BuildAdsxApiV2AcTypeList(adsbxApiV2Data, accumulateFlag);
            }
            else
            {
                // An empty Ac array is marked in the text that the debug line shows.
                webDataString = " [ NO RETURNS ] " + webDataString;
            };
            if (webDataString.Length >= 30) { webDataString.Remove(30); } else { };

            // Measures only this method's own time; timeSoFar goes to the traffic display, not to
            // this figure.
            TimeSpan benchMarkLoading = DateTime.Now - activityBenchMarkTime;
            gameController.debugText.text = "DATA LOADED in " + benchMarkLoading.TotalSeconds.ToString() + "s | " + webDataString.Remove(25) + "...";
            yield return true;
        }


        /// <summary>
        /// Everything before character index 63 is dropped. Each remaining line with more than
        /// seven comma-separated fields becomes one JSON object. For example,
        /// 100,10.5,20.25,"ground",5,90,1,\r becomes
        /// {"timestamp_epoch":100,"lat":10.5,"lon":20.25,"alt":0,"gs":5,"track":90,"flags":1,"vs":0\r}.
        /// </summary>
        public IEnumerator ProcessXsTraceData(string webData, string icao)
        {
            DateTime activityBenchMarkTime = DateTime.Now;
            string csvString = webData.Substring(63);
            string jsonString = "{\"XsTraceData\":[";

            string[] csvStringLineArray = csvString.Split(char.Parse("\n"));

            // Fewer than two lines counts as no track: the raw response is shown and
            // AdsbXsTraceData is left unchanged.
            if (csvStringLineArray.Length >= 2)
            {

                foreach (string line in csvStringLineArray)
                {

                    string[] splitLine = line.Split(char.Parse(","));
                    // Header lines and short or blank lines have seven fields or fewer and are
                    // skipped.
                    if (splitLine.Length > 7)
                    {
                        // An altitude of "ground" and empty numeric fields become 0, so the
                        // generated JSON always has a number in each slot.
                        if (splitLine[3] == "\"ground\"") { splitLine[3] = "0"; }
                        if (splitLine[3] == "") { splitLine[3] = "0"; }
                        if (splitLine[4] == "") { splitLine[4] = "0"; }
                        if (splitLine[5] == "") { splitLine[5] = "0"; }
                        if (splitLine[6] == "") { splitLine[6] = "0"; }

                        // On CRLF input an empty last field arrives as "\r". It becomes "0\r", and
                        // JSON treats the carriage return as whitespace.
                        if (splitLine[7] == "\r") { splitLine[7] = "0" + "\r"; }


                        string lineJsonString = "{"
                            + "\"timestamp_epoch\":" + splitLine[0] + ","
                            + "\"lat\":" + splitLine[1] + ","
                            + "\"lon\":" + splitLine[2] + ","
                            + "\"alt\":" + splitLine[3] + ","
                            + "\"gs\":" + splitLine[4] + ","
                            + "\"track\":" + splitLine[5] + ","
                            + "\"flags\":" + splitLine[6] + ","
                            + "\"vs\":" + splitLine[7] + "},";


                        jsonString = jsonString + lineJsonString;
                    }


                }
                // RemoveLast(1) drops the comma left after the last object before the array and
                // root object are closed.
                jsonString = jsonString.RemoveLast(1) + "]}";
            }
            else
            {
                gameController.debugText.text = "No Track Found | " + webData;
                yield break;
            }

            // global:: is needed because the field AdsbXsTraceData hides the type of the same name
            // inside this class.
            AdsbXsTraceData =  global::AdsbXsTraceData.XsTraces.FromJson(jsonString);
            TimeSpan benchMarkLoading = DateTime.Now - activityBenchMarkTime;

            gameController.ShowXsTrace(AdsbXsTraceData.XsTraceData, benchMarkLoading, icao);

            yield return true;
        }

        /// <summary>
        /// "[["[0] and "],"[0] are the single characters '[' and ']'. For
        /// {"ac":[{"hex":"a"}],"total":1}, response[0] is {"ac": and stringSeg2[0] is {"hex":"a"},
        /// giving {"ac":[{"hex":"a"}]}. Anything after the first array is dropped.
        /// </summary>
        public IEnumerator ProcessRapidData(string webDataString, TimeSpan timeSoFar, DateTime masterStartTime, bool accumulateFlag)
        {
            DateTime activityBenchMarkTime = System.DateTime.Now;
            string[] response = webDataString.Split("[["[0]);

            // Only the text before the first '[' is checked; if it contains ":null," the response
            // counts as empty and the coroutine yields false and stops.
            if (response[0].Contains(":null,")){
                gameController.debugText.text = "No Aircraft Returned | "+ response[0] ;
                yield return false;
                yield break;
            } 




            string[] stringSeg2 = response[1].Split("],"[0]);



            string mdfldRecoveryJson = response[0] + "[" + stringSeg2[0] + "]" + "}";
            // JsonUtility fills only RapidAdsxData's serializable fields from the rebuilt JSON.
            rapidAdsbxData = JsonUtility.FromJson<RapidAdsxData>(mdfldRecoveryJson);
            TimeSpan processTimeBenchMark = DateTime.Now - activityBenchMarkTime + timeSoFar;
            gameController.debugText.text = "Starting Processing @ " + activityBenchMarkTime.ToLongTimeString();

            // Waits for the traffic display to finish before counting aircraft and building the
            // type list.
            yield return StartCoroutine(trafficDataManager.ShowRapidApiTraffic(rapidAdsbxData.ac, processTimeBenchMark, activityBenchMarkTime));

            totalAircraftCount = totalAircraftCount + rapidAdsbxData.ac.Length;

            typeListManager.BuildRapidAdsxAcTypeList(rapidAdsbxData, accumulateFlag);
            yield return true;
        }

   




        /// <summary>
        /// Reads a single fix, shows it in debugText and prints it. The location is not copied into
        /// playerSettings.
        /// </summary>
        public IEnumerator StartLocationServices()
        {
            // Input.location is not enabled by default on the map
            // check if user has enabled Input.location
            // Input.location is used to start location service updates
            if (!Input.location.isEnabledByUser)
            {
                yield break;
            }

            // Starts the location service.
            Input.location.Start();

            // Waits until the location service initializes.
            int maxWait = 20;
            // Polls once a second. After 20 waits maxWait reaches 0 and the timeout branch below
            // runs.
            while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
            {
                gameController.debugText.text = "Attempting to determine device location.";
                yield return new WaitForSeconds(1);
                maxWait--;
            }
            // If the service didn’t initialize in 20 seconds this cancels the location service use.
            if (maxWait < 1)
            {
                gameController.debugText.text = "Location Services Timed Out.";
                Input.location.Stop();
                yield break;
            }
            //If the connection failed this cancels the location service use.
            if (Input.location.status == LocationServiceStatus.Failed)
            {
                gameController.debugText.text = "Unable to determine device location.";
                Input.location.Stop();
                yield break;
            }
            else
            {
                // A service that ended up stopped is reported without calling Stop again.
                if (Input.location.status == LocationServiceStatus.Stopped)
                {
                    gameController.debugText.text = "Location services stopped.";
                    yield break;
                }

                //If the connection succeeded, this retrieves the device's current location and displays it.
                gameController.debugText.text = "Location: " + Input.location.lastData.latitude + " " + Input.location.lastData.longitude + " " + Input.location.lastData.altitude + " " + Input.location.lastData.horizontalAccuracy + " " + Input.location.lastData.timestamp;
                print("Location: " + Input.location.lastData.latitude + " " + Input.location.lastData.longitude + " " + Input.location.lastData.altitude + " " + Input.location.lastData.horizontalAccuracy + " " + Input.location.lastData.timestamp);

                //Stops the location service if there is no need to query location updates continuously.
                Input.location.Stop();
            }
        }


        /// <summary>
        /// Returns a new array; neither input is changed. For example, [1,2] with [3] gives
        /// [1,2,3]. Either argument being null throws when its Length is read.
        /// </summary>
        public T[] AppendToArray<T>(T[] arrayToResize, T[] elementsArray)
        {
            int newElementsLength = arrayToResize.Length + elementsArray.Length;
            T[] resizedArray = new T[newElementsLength];

            for (int i = 0; i < arrayToResize.Length; i++)
            {
                resizedArray[i] = arrayToResize[i];
            }

            int iterator = 0;
            for (int i = arrayToResize.Length; i < newElementsLength; i++)
            {
                resizedArray[i] = elementsArray[iterator];
                iterator += 1;
            }
            return resizedArray;
        }

        /// <summary>
        /// Ignores its argument and returns a new empty array, so callers must assign the result.
        /// </summary>
        public T[] ClearArray<T>(T[] arraytoClear)
        {
            return new T[0];
        }
    }
    /// <summary>
    /// Adds regex-based value selection to a Newtonsoft JsonReader.
    /// </summary>
    public static class JsonReaderExtensions
    {
        /// <summary>
        /// Advances the reader token by token and deserializes the value at each position whose
        /// Path matches. PropertyName tokens are skipped, since a property can carry the same path
        /// as its value. Deserialize consumes the whole matched value, so its inner tokens are
        /// never tested. The caller keeps ownership of the reader.
        /// </summary>
        public static IEnumerable<T> SelectTokensWithRegex<T>(this JsonReader jsonReader, Regex regex)
        {
            JsonSerializer serializer = new JsonSerializer();
            while (jsonReader.Read())
            {
                if (regex.IsMatch(jsonReader.Path)
                    && jsonReader.TokenType != JsonToken.PropertyName)
                {
                    yield return serializer.Deserialize<T>(jsonReader);
                }
            }
        }
    }
}
