using System;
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
