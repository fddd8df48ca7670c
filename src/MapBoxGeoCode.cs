namespace MapBoxGeoCode
{
    using Newtonsoft.Json;

    /// <summary>
    /// Mapbox reverse-geocoding reply, a GeoJSON feature collection with the nearest place first.
    /// Only the readable place name is read.
    /// </summary>
    public class MapBoxFeatureCollection
    {
        [JsonProperty("features")]
        public Feature[] Features { get; set; }

        public static MapBoxFeatureCollection FromJson(string json) => JsonConvert.DeserializeObject<MapBoxFeatureCollection>(json);
    }

    public class Feature
    {
        [JsonProperty("place_name")]
        public string PlaceName { get; set; }
    }
}
