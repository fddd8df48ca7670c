using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The Civ Opts feed: pulls ADS-B Exchange traffic (re-api circle or box, the v2 API searches, the
/// historical snapshot) and trace CSVs, and passes the raw replies to the data controller.
/// </summary>
public class LoadAdsbxApisData : MonoBehaviour
{
    // api key, sent as api-auth to the v2 and historical services (FlightHistoryProcessing too)
    public string KeyValue;

    // globals
    private GameController.GameController gameController;
    private DataController.DataController dataController;

    void Start()
    {
        gameController = FindObjectOfType<GameController.GameController>();
        dataController = FindObjectOfType<DataController.DataController>();
        KeyValue = gameController.GetAdsbxApiKey();
    }

    /// <summary>
    /// Loads the aircraft within distance of lat/lon: live from the re-api, or, when historical,
    /// the snapshot at startQueryTime (UTC) from the historical service. The readsb reply goes to
    /// ProcessAdsbxApiData as a fresh batch.
    /// </summary>
    public IEnumerator LoadADSXbyDistanceAsync(string lat, string lon, int distance, TimeSpan timeSoFar, bool historical, DateTime startQueryTime)
    {
        DateTime startTime = DateTime.Now;
        string circle = lat + "," + lon + "," + distance.ToString();
        string url;
        string keyName;
        string keyValue;

        if (historical)
        {
            url = "https://historical-api.adsbexchange.com/snapshot/?date=" + startQueryTime.ToString("yyyy-MM-dd")
                  + "&time=" + startQueryTime.ToString("HHmmss") + "&circle=" + circle;
            keyName = "api-auth";
            keyValue = KeyValue;
        }
        else
        {
            url = "https://re-api.adsbexchange.com/?circle=" + circle;
            keyName = gameController.GetAdsbxReApiKeyName();
            keyValue = gameController.GetAdsbxReApiKey();
        }

        string webData = null;
        yield return StartCoroutine(DownloadText(url, keyName, keyValue, text => webData = text));

        // A failed pull is recorded so TimeTravelMode can tell it from a good one.
        if (webData == null)
        {
            gameController.isGoodReturn = false;
            yield break;
        }

        gameController.isGoodReturn = true;
        yield return StartCoroutine(dataController.ProcessAdsbxApiData(webData, timeSoFar + (DateTime.Now - startTime), false));
    }

    /// <summary>
    /// Loads from the ADSBx v2 API by search type: icao, callsign, registration, sqk, type, mil or
    /// all (the whole feed; search is ignored for mil and all). The reply goes to
    /// ProcessAdsbxApiV2Data with accumulateFlag passed on.
    /// </summary>
    public IEnumerator LoadADSXbySearchType(string search, string searchType, TimeSpan timeSoFar, bool accumulateFlag)
    {
        DateTime startTime = DateTime.Now;
        string path;

        switch (searchType)
        {
            case "icao":
                // The trailing comma makes the API answer with the {"ac":[...]} collection even
                // for one hex code.
                path = "hex/" + search + ",";
                break;
            case "mil":
            case "all":
                path = searchType;
                break;
            default:
                // callsign, registration, sqk and type take the search type as the path name.
                path = searchType + "/" + search;
                break;
        }

        string url = "https://gateway.adsbexchange.com/api/aircraft/v2/" + path;

        string webData = null;
        yield return StartCoroutine(DownloadText(url, gameController.GetAdsbxApiKeyName(), KeyValue, text => webData = text));

        if (webData == null)
        {
            gameController.isGoodReturn = false;
            yield break;
        }

        gameController.isGoodReturn = true;
        yield return StartCoroutine(dataController.ProcessAdsbxApiV2Data(webData, timeSoFar + (DateTime.Now - startTime), startTime, accumulateFlag));
    }

    /// <summary>
    /// Loads the aircraft inside the search box around home (the grid ShowGridLines draws) from
    /// the re-api, into ProcessAdsbxApiData as a fresh batch.
    /// </summary>
    public IEnumerator LoadAdsbXsbyGrid()
    {
        DateTime startTime = DateTime.Now;
        GeoGrid grid = dataController.GetGeoGrids(dataController.playerSettings.playerLat, dataController.playerSettings.playerLon)[0];

        string url = "https://re-api.adsbexchange.com/?box=" + grid.latMin.ToString() + "," + grid.latMax.ToString()
                     + "," + grid.lonMin.ToString() + "," + grid.lonMax.ToString();

        string webData = null;
        yield return StartCoroutine(DownloadText(url, gameController.GetAdsbxReApiKeyName(), gameController.GetAdsbxReApiKey(), text => webData = text));

        if (webData == null)
        {
            gameController.isGoodReturn = false;
            yield break;
        }

        gameController.isGoodReturn = true;
        yield return StartCoroutine(dataController.ProcessAdsbxApiData(webData, DateTime.Now - startTime, false));
    }

    /// <summary>
    /// Loads the trace CSV of one aircraft for the window of seconds that ends at time, and hands
    /// it to ProcessXsTraceData, which draws it. A reply shorter than the 63-character header
    /// (ProcessXsTraceData drops the first 63) is only reported.
    /// </summary>
    public IEnumerator LoadTraces(string icao, DateTime time, float seconds)
    {
        DateTime windowStart = time.AddSeconds(-seconds);

        string url = "https://historical-api.adsbexchange.com/traces-hist-csv/?date=" + windowStart.ToString("yyyy-MM-dd")
                     + "&time=" + windowStart.ToString("HHmmss") + "&icao=" + icao.TrimEnd()
                     + "&seconds=" + seconds.ToString();

        gameController.debugText.text = "DOWNLOADING TRACES FOR ICAO: " + icao;

        string webData = null;
        yield return StartCoroutine(DownloadText(url, "api-auth", KeyValue, text => webData = text));

        if (webData == null)
        {
            yield break;
        }

        if (webData.Length < 63)
        {
            gameController.debugText.text = "NULL RETURN : " + icao + " | " + webData;
            yield break;
        }

        yield return StartCoroutine(dataController.ProcessXsTraceData(webData, icao));
    }

    /// <summary>
    /// Downloads url with one key header, showing the progress in the debug text. The reply text
    /// is handed to onReply; after a connection or HTTP error the error is shown and onReply is
    /// not called. The reply is handed back rather than kept in a field because several loads run
    /// at once (the watchlist refresh starts one per aircraft).
    /// </summary>
    private IEnumerator DownloadText(string url, string keyName, string keyValue, Action<string> onReply)
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(url))
        {
            webRequest.timeout = dataController.GetPlayerTimeout();
            webRequest.SetRequestHeader(keyName, keyValue);

            gameController.debugText.text = "DOWNLOADING DATA [ADSBx]";

            UnityWebRequestAsyncOperation operation = webRequest.SendWebRequest();

            while (!operation.isDone)
            {
                gameController.debugText.text = "DOWNLOADING DATA [ADSBx] " + (operation.progress * 100) + "%";
                yield return null;
            }

            if (webRequest.result == UnityWebRequest.Result.ConnectionError ||
                webRequest.result == UnityWebRequest.Result.ProtocolError)
            {
                gameController.debugText.text = "[ DOWNLOADING ERROR : " + webRequest.error + " ]";
            }
            else
            {
                onReply(webRequest.downloadHandler.text);
            }
        }
    }
}
