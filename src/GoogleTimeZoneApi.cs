using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using GameController;
using DataController;
using Debug = System.Diagnostics.Debug;


public class GoogleTimeZoneApi : MonoBehaviour
{
    // references
    private GameController.GameController gameController;
    private DataController.DataController dataController;
    
    // api key
    public string KeyValue;
    
    // required variables for load and lookup
    private string url;
    public GoogleTimeZone.GoogleTimeZoneReturn googleTimeZoneReturn;


    void Start()
    {
        gameController = FindObjectOfType<GameController.GameController>();
        dataController = FindObjectOfType<DataController.DataController>();
        KeyValue = gameController.GetGoogleApiKey();
    }

    // and let someone else know how it's going....
    public GoogleTimeZone.GoogleTimeZoneReturn GetTimeAtLocation(string lat, string lon, DateTime dateTimeUTC)
    {
        StartCoroutine(GetTimeAtLocationCoroutine(lat, lon, dateTimeUTC));
        return googleTimeZoneReturn;
    }


    // track date and time from location data via google
    public IEnumerator GetTimeAtLocationCoroutine(string lat, string lon, DateTime dateTimeUTC)
    {

        // Coordinates of 9 or more characters are cut to 8, which keeps the query string short.
        // For example, "51.47799912" becomes "51.47799".
        if(lat.Length >= 9)
        lat = lat.Remove(8);

        if(lon.Length >= 9)
        lon = lon.Remove(8);        

        if (gameController != null)
        {
            gameController.debugText.text = "TIME ZONE LOOKUP [Gmaps/asyc]: " + lat + " / " + lon;

            // determine datetime epoch time
            DateTime utc1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Seconds since the Unix epoch, as the timestamp parameter expects. An int runs out in
            // 2038.
            int timestamp = (int) (dateTimeUTC - utc1970).TotalSeconds;

            // build the url to query for time
            url = "https://maps.googleapis.com/maps/api/timezone/json?location=" + lat
                  + "%2C" + lon + "&timestamp=" + timestamp + "&key=" + KeyValue;

            using (UnityWebRequest webRequest = UnityWebRequest.Get(url))
            {
                
                webRequest.timeout = dataController.GetPlayerTimeout();

                gameController.debugText.text = "TIME ZONE LOOKUP [Gmaps/asyc]: " + lat + " / " + lon;

                UnityWebRequestAsyncOperation operation = webRequest.SendWebRequest();

                while (!operation.isDone)
                {
                    // At most the first 4 characters of each are shown.
                    gameController.debugText.text = "TIME ZONE LOOKUP [Gmaps/asyc]: " + lat.Remove(Math.Min(4, lat.Length)) + " / " + lon.Remove(Math.Min(4, lon.Length)) + " : " + (operation.progress * 100) + "%";
                    yield return null;
                }

                if (webRequest.result == UnityWebRequest.Result.ConnectionError || webRequest.result == UnityWebRequest.Result.ProtocolError)
                {
                    gameController.debugText.text = "[ DOWNLOADING ERROR : " + webRequest.error + " ]";
                    // The caller has already taken the offset of the reply before; a failure gives 0.
                    gameController.utcOffset = 0;
                    yield return null;
                }
                else
                {
                    string webData = webRequest.downloadHandler.text;
                    googleTimeZoneReturn = GoogleTimeZone.GoogleTimeZoneReturn.FromJson(webData);
                    // The reply comes frames after GetTimeAtLocation has returned the one before, so
                    // its offset is applied here (0 when the reply has none).
                    gameController.utcOffset = (int)(googleTimeZoneReturn?.RawOffset ?? 0);

                    // Hands the parsed value out to an outer coroutine that yields on this one.
                    // Execution then continues on the next frame to post the completion text.
                    yield return googleTimeZoneReturn;

                    gameController.debugText.text = "TIME ZONE LOOKUP [Gmaps/asyc] COMPLETE";
                }
            }
        }
    }
    
    
}
