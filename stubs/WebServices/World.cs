// Stand-in for the outside web services' data: the sample world the web-services stand-in answers from.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace WebServices
{
    /*
     * World file (JSON):
     * {
     *   "aircraft": [ { "hex": "a44d8e" (lower case, or "~" + 6 for non-ICAO), "flight": "SWA2210", "r": "N392SW",
     *                   "t": "B738", "squawk": "3412", "dbFlags": 0 (1 mil, 2 interesting, 4 PIA, 8 LADD),
     *                   "emergency": "none", "country": "United States", "category": "A3",
     *                   "days": [1, 3] (day offsets back from today UTC on which it flies; absent = every day),
     *                   "track": [ { "time": 0 (seconds of the UTC day), "lat": 38.1, "lon": -95.7,
     *                                "alt": 35000 or "ground", "gs": 450, "track": 90, "vs": 0 }, ... ] } ],
     *   "places":   [ { "name": "Coffeyville, Kansas, United States", "lat": 37.0373, "lon": -95.6164, "country": "US",
     *                   "utcOffset": -21600, "timeZoneId": "America/Chicago", "timeZoneName": "Central Standard Time",
     *                   "weather": { "id": 800, "main": "Clear", "description": "clear sky", "icon": "01d",
     *                                "temp": 285.4, "feels_like": 284.2, "temp_min": 283.4, "temp_max": 287.4 (K),
     *                                "pressure": 1016, "humidity": 48, "visibility": 10000 (m),
     *                                "wind_speed": 4.6, "wind_deg": 200, "clouds": 0 (%) } } ],
     *   "photos":   [ { "hex": "a44d8e", "id": "1412876", "photographer": "...", "link": "https://..." } ],
     *   "tfrs":     [ { "number": "4/2187", "location": "...", "type": "SECURITY", "text": "...", "issued": "...",
     *                   "effectiveStart": "...", "effectiveEnd": "...", "minimumFL": "SFC", "maximumFL": "FL180",
     *                   "lowerLimit": 0, "upperLimit": 18000 (feet), "outline": [[lon, lat], ...] (closed ring) } ]
     * }
     * An aircraft is seen at a time T when it flies on T's day and T's second of the day lies inside its track;
     * its position is then the linear interpolation between the two track points around T.
     */
    public class World
    {
        public List<WorldAircraft> aircraft = new List<WorldAircraft>();
        public List<Place> places = new List<Place>();
        public List<Photo> photos = new List<Photo>();
        public List<Tfr> tfrs = new List<Tfr>();

        public static World Load(string file)
        {
            return JsonConvert.DeserializeObject<World>(File.ReadAllText(file));
        }
    }

    public class WorldAircraft
    {
        public string hex, flight, r, t, squawk;
        public long dbFlags;
        public string emergency, country, category;
        public List<int> days;
        public List<TrackPoint> track = new List<TrackPoint>();

        /// <summary>
        /// Where the aircraft is at the given UTC time, or null when it is not seen then.
        /// </summary>
        public Fix PositionAt(DateTime utc)
        {
            int dayOffset = (int)(DateTime.UtcNow.Date - utc.Date).TotalDays;
            if (days != null && !days.Contains(dayOffset)) return null;
            if (track.Count == 0) return null;

            // Whole seconds, so a track ending at 86399 covers the rest of the day.
            double t = Math.Floor(utc.TimeOfDay.TotalSeconds);
            if (t < track[0].time || t > track[track.Count - 1].time) return null;

            int i = 0;
            while (i < track.Count - 1 && track[i + 1].time < t) i++;
            TrackPoint a = track[i];
            TrackPoint b = i < track.Count - 1 ? track[i + 1] : a;
            double f = b.time > a.time ? (t - a.time) / (b.time - a.time) : 0;

            // Heading turns the short way round, e.g. 350 -> 10 passes through 0.
            double turn = ((b.track - a.track) % 360 + 540) % 360 - 180;

            return new Fix
            {
                Lat = a.lat + (b.lat - a.lat) * f,
                Lon = a.lon + (b.lon - a.lon) * f,
                Ground = a.IsGround && b.IsGround,
                Alt = (long)Math.Round(a.Feet + (b.Feet - a.Feet) * f),
                Gs = a.gs + (b.gs - a.gs) * f,
                Track = ((a.track + turn * f) % 360 + 360) % 360,
                Vs = (long)Math.Round(a.vs + (b.vs - a.vs) * f),
                // Four messages a second since the track began.
                Messages = (long)((t - track[0].time) * 4),
            };
        }
    }

    public class TrackPoint
    {
        public double time, lat, lon;
        public object alt;
        public double gs, track, vs;

        public bool IsGround => alt is string s && s == "ground";

        public double Feet => IsGround || alt == null ? 0 : Convert.ToDouble(alt);
    }

    /// <summary>
    /// One computed position.
    /// </summary>
    public class Fix
    {
        public double Lat, Lon, Gs, Track;
        public bool Ground;
        public long Alt, Vs, Messages;
    }

    public class Place
    {
        public string name;
        public double lat, lon;
        public string country;
        public long utcOffset;
        public string timeZoneId, timeZoneName;
        public Weather weather;
    }

    public class Weather
    {
        public long id;
        public string main, description, icon;
        public double temp, feels_like, temp_min, temp_max;
        public long pressure, humidity, visibility;
        public double wind_speed, wind_deg;
        public long clouds;
    }

    public class Photo
    {
        public string hex, id, photographer, link;
    }

    public class Tfr
    {
        public string number, location, type, text, issued, effectiveStart, effectiveEnd, minimumFL, maximumFL;
        public long lowerLimit, upperLimit;
        public List<List<double>> outline;
    }
}
