using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The Mil Opts feed: pulls the RapidAPI ADS-B Exchange v1 feed (distance, military, searches) and
/// passes the raw reply to the data controller.
/// </summary>
public class LoadRapidApiAdsbxData : MonoBehaviour
{
    private const string RapidApiHost = "adsbexchange-com1.p.rapidapi.com";

    // globals
    private GameController.GameController gameController;
    private DataController.DataController dataController;

    void Start()
    {
        gameController = FindObjectOfType<GameController.GameController>();
        dataController = FindObjectOfType<DataController.DataController>();
    }

    /// <summary>
    /// The load buttons: the same load as a refresh round, with the current home, search distance
    /// and military flag.
    /// </summary>
    public void ManualLoadRapidApiData()
    {
        StartCoroutine(LoadRapidApiByDistance(dataController.playerSettings.playerLat.ToString(),
            dataController.playerSettings.playerLon.ToString(), dataController.playerSettings.playerSearchDst,
            dataController.playerSettings.milFlag));
    }

    /// <summary>
    /// With milFlag the whole military feed (not distance filtered), otherwise the aircraft within
    /// distance of lat/lon. Either way a fresh batch.
    /// </summary>
    public IEnumerator LoadRapidApiByDistance(string lat, string lon, int distance, bool milFlag)
    {
        string url;
        if (milFlag)
        {
            url = "https://" + RapidApiHost + "/mil/";
        }
        else
        {
            url = "https://" + RapidApiHost + "/json/lat/" + lat + "/lon/" + lon + "/dist/" + distance.ToString() + "/";
        }

        yield return StartCoroutine(LoadRapidApiUrl(url, false));
    }

    /// <summary>
    /// searchType is the v1 path name: callsign, icao, registration or sqk. flag is the
    /// accumulateFlag passed on.
    /// </summary>
    public IEnumerator LoadRapidApiBySearchType(string search, string searchType, bool flag)
    {
        yield return StartCoroutine(LoadRapidApiUrl("https://" + RapidApiHost + "/" + searchType + "/" + search + "/", flag));
    }

    /// <summary>
    /// Accumulates, as the squawk search button does (UiController.AUXSearchSquakButtonPress).
    /// </summary>
    public IEnumerator LoadRapidApiBySqk(string squawk)
    {
        yield return StartCoroutine(LoadRapidApiUrl("https://" + RapidApiHost + "/sqk/" + squawk + "/", true));
    }

    /// <summary>
    /// Downloads url with the RapidAPI key and host headers, showing the progress in the debug
    /// text, and passes the reply to ProcessRapidData. A connection or HTTP error is shown and
    /// marks the return as bad.
    /// </summary>
    private IEnumerator LoadRapidApiUrl(string url, bool accumulateFlag)
    {
        DateTime startTime = DateTime.Now;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(url))
        {
            webRequest.timeout = dataController.GetPlayerTimeout();
            webRequest.SetRequestHeader(gameController.GetRapidApiKeyName(), gameController.GetRapidApiKey());
            webRequest.SetRequestHeader("x-rapidapi-host", RapidApiHost);

            gameController.debugText.text = "DOWNLOADING DATA [RapidAPI]";

            UnityWebRequestAsyncOperation operation = webRequest.SendWebRequest();

            while (!operation.isDone)
            {
                gameController.debugText.text = "DOWNLOADING DATA [RapidAPI] " + (operation.progress * 100) + "%";
                yield return null;
            }

            if (webRequest.result == UnityWebRequest.Result.ConnectionError ||
                webRequest.result == UnityWebRequest.Result.ProtocolError)
            {
                gameController.debugText.text = "[ DOWNLOADING ERROR : " + webRequest.error + " ]";
                gameController.isGoodReturn = false;
            }
            else
            {
                string webData = webRequest.downloadHandler.text;
                gameController.isGoodReturn = true;
                yield return StartCoroutine(dataController.ProcessRapidData(webData, DateTime.Now - startTime, startTime, accumulateFlag));
            }
        }
    }
}
