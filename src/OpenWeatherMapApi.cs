using System;
using System.Collections;
using Debug = UnityEngine.Debug;
using System.Net.Http;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using TMPro;
using GameController;
using DataController;

/*
 * This is for API return into things we use
 */
[Serializable]
public class OpenWeatherData
{
    public coord coord;
    public weather[] weather;
    public main main;
    public long visibility;
    public wind wind;
    public rain rain;
    public clouds clouds;
    public string name;
}

[Serializable]
public class coord
{
    public double lat;
    public double lon;
}

[Serializable]
public class weather
{
    public float id;
    public string main;
    public string description;
    public string icon;
}

[Serializable]
public class main
{
    public double temp;
    public double feels_like;
    public long pressure;
    public long humidity;
    public double temp_min;
    public double temp_max;
}

[Serializable]
public class Sys
{
    public long type;
    public long id;
    public string country;
    public long sunrise;
    public long sunset;
}

[Serializable]
public class wind
{
    public float speed;
    public float deg;
    public float gust;
}

[Serializable]
public class clouds
{
    public long all;
}

[Serializable]
public class rain
{
    /// <summary>
    /// These names cannot match the "1h" and "3h" JSON keys, so a plain name-based deserialiser
    /// will leave them at zero.
    /// </summary>
    public double OneHour;
    public double ThreeHour;
}

[Serializable]
public class snow
{
    public string speed;
    public string deg;
}

/// <summary>
/// Fetches the current weather for the home position from OpenWeatherMap and keeps the parsed
/// reply. GameController.Update runs GetWeatherByLatLon on its own StartCoroutine every
/// timeToRefreshWx seconds, and at once after UpdateMap.
/// </summary>
public class OpenWeatherHandler : MonoBehaviour
{
    // api key (its own field: every dataSources slot is taken)
    public string KeyValue;

    // the last weather returned
    public OpenWeatherData openWeatherData;

    // references
    private GameController.GameController gameController;
    private DataController.DataController dataController;

    private string url;

    void Start()
    {
        gameController = FindObjectOfType<GameController.GameController>();
        dataController = FindObjectOfType<DataController.DataController>();
    }

    public IEnumerator GetWeatherByLatLon(string lat, string lon)
    {
        gameController.debugText.text = "WEATHER LOOKUP [OpenWeather]: " + lat + " / " + lon;

        url = "https://api.openweathermap.org/data/2.5/weather?lat=" + lat + "&lon=" + lon + "&appid=" + KeyValue;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(url))
        {
            webRequest.timeout = dataController.GetPlayerTimeout();

            UnityWebRequestAsyncOperation operation = webRequest.SendWebRequest();

            while (!operation.isDone)
            {
                gameController.debugText.text = "WEATHER LOOKUP [OpenWeather]: " + (operation.progress * 100) + "%";
                yield return null;
            }

            if (webRequest.result == UnityWebRequest.Result.ConnectionError ||
                webRequest.result == UnityWebRequest.Result.ProtocolError)
            {
                gameController.debugText.text = "[ DOWNLOADING ERROR : " + webRequest.error + " ]";
            }
            else
            {
                // The models are plain public fields, so JsonUtility binds them; rain's 1h/3h
                // values stay at zero (see the rain class).
                openWeatherData = JsonUtility.FromJson<OpenWeatherData>(webRequest.downloadHandler.text);

                gameController.debugText.text = "WEATHER : " + openWeatherData.name + " "
                                                + openWeatherData.weather[0].description + " "
                                                + openWeatherData.main.temp.ToString();
            }
        }
    }
}
