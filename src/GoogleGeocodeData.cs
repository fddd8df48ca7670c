namespace GoogleGeocodeData
{
    using Newtonsoft.Json;

    /// <summary>
    /// Google Geocoding API reply. Only the position of each result is read; ResultsResults is
    /// empty when nothing matched.
    /// </summary>
    public class Results
    {
        [JsonProperty("results")]
        public Result[] ResultsResults { get; set; }

        public static Results FromJson(string json) => JsonConvert.DeserializeObject<Results>(json);
    }

    public class Result
    {
        [JsonProperty("geometry")]
        public Geometry Geometry { get; set; }
    }

    public class Geometry
    {
        [JsonProperty("location")]
        public Location Location { get; set; }
    }

    public class Location
    {
        [JsonProperty("lat")]
        public double Lat { get; set; }

        [JsonProperty("lng")]
        public double Lng { get; set; }
    }
}
