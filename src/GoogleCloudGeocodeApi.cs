/*
 * Looks up coordinates for a typed place name with Google geocoding, and a place name for
 * coordinates with Mapbox. Both coroutines send a GET with the player timeout and report errors in
 * gameController.debugText. Both also keep the reply text in webData. The forward lookup writes
 * the first result's latitude and longitude into the two text fields. The reverse lookup writes
 * the first feature's place name into the given text element and into
 * cameraMover.jumpLocationRealName. dataController and gameController are never assigned here, so
 * they must be set before either call.
 */
using DataController;
using GameController;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;

public class GoogleCloudGeocodeApi : MonoBehaviour
  {
    
    public string googleGeocodeApiKey;
    public GoogleGeocodeData.Results googleGeocodeData;
    public DataController.DataController dataController;
    public GameController.GameController gameController;

    // text feedback 
    public TMP_InputField locationInputField;
    public TMP_Text latInputField;
    public TMP_Text lonInputField;
    public string webData;

    public void OnLocationInputComplete()
    {
      // Reads the text shown by the field's text component, not the input field's own text
      // property.
      StartCoroutine(GetGoogleGeocode(locationInputField.textComponent.text));
    }


    // GOOGLE GEOCODING API FOR LOCATION PANEL JUMPTO
    public IEnumerator GetGoogleGeocode(string location)
    {
        // EscapeURL encodes spaces and reserved characters so the place name stays inside the
        // address parameter.
        string url = "https://maps.googleapis.com/maps/api/geocode/json?address=" + UnityWebRequest.EscapeURL(location) + "&key=" +
                     googleGeocodeApiKey;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(url))
        {
            
            webRequest.timeout = dataController.GetPlayerTimeout();

            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            // Used only in the error log. The last piece is everything after the final slash,
            // which here is the query part.
            string[] pages = url.Split('/');
            int page = pages.Length - 1;

            // Network and HTTP errors take this branch. Any other reply is parsed; one without
            // results (a place the service does not know) leaves the readouts as they were.
            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                gameController.debugText.text = "DATA LOAD ERROR:\n" + webRequest.error;
                Debug.Log(pages[page] + ": Error : " + webRequest.error);
            }
            else
            {
                // google data return
                webData = webRequest.downloadHandler.text;
                googleGeocodeData = GoogleGeocodeData.Results.FromJson(webData);
                if (googleGeocodeData.ResultsResults.Length == 0)
                {
                    yield break;
                }

                // google geocode call to see if it moves the map
                latInputField.text  = googleGeocodeData.ResultsResults[0].Geometry.Location.Lat.ToString();
                lonInputField.text = googleGeocodeData.ResultsResults[0].Geometry.Location.Lng.ToString();
                gameController.debugText.text = "Forward geocode for " + location + latInputField.text + "/" + lonInputField.text;
                // Yielding a plain object makes Unity wait one frame before the coroutine ends.
                yield return webData;
            }
        }

    }

    // MAPBOX REVERSE GEOCODE CALL
    public IEnumerator GetMapBoxReverseGeocode(Mapbox.Utils.Vector2d vector2D, TMP_Text targetObject )
    {
        // The access key comes from the dataSources entry at index 1.
        string url = "https://api.mapbox.com/geocoding/v5/mapbox.places/" + vector2D.x.ToString() + "," + vector2D.y.ToString() + ".json?access_token=" +
                     gameController.dataSources[1].sourceKeys.keyValue;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(url))
        {
            
            webRequest.timeout = dataController.GetPlayerTimeout();

            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            string[] pages = url.Split('/');
            int page = pages.Length - 1;

            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                gameController.debugText.text = "DATA LOAD ERROR:\n" + webRequest.error;
                Debug.Log(pages[page] + ": Error : " + webRequest.error);
            }
            else
            {
                webData = webRequest.downloadHandler.text;
                MapBoxGeoCode.MapBoxFeatureCollection mapBoxGeo = MapBoxGeoCode.MapBoxFeatureCollection.FromJson(webData);

                string mapBoxRetString = "";

                // An empty feature list gives "[na]"; otherwise the first, best-ranked feature's
                // name is used.
                if(mapBoxGeo.Features.Length == 0)
                {
                    mapBoxRetString = "[na]";
                }
                else
                {
                    mapBoxRetString = mapBoxGeo.Features[0].PlaceName;
                }
                // mapbox geocode call to see if it moves the map
                if (mapBoxRetString != "")
                {
                    mapBoxRetString.Remove((mapBoxRetString.Length - 1));
                }
                else
                {
                    mapBoxRetString = "[ NO RETURN ]";
                }
                
                // The same name goes to the caller's text element and to the camera mover.
                targetObject.text = mapBoxRetString;

                gameController.cameraMover.jumpLocationRealName = mapBoxRetString;

                gameController.debugText.text = "Reverse Geocode for " + vector2D.ToString()+" : " + mapBoxRetString;
                yield return true;
            }
        }

    }


}
