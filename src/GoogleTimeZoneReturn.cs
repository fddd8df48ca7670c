namespace GoogleTimeZone
{
    using Newtonsoft.Json;

    /// <summary>
    /// Google Time Zone API reply. RawOffset is the zone's offset from UTC in seconds; it is
    /// missing (null) when the lookup fails, and Status then says why, e.g. "REQUEST_DENIED".
    /// </summary>
    public class GoogleTimeZoneReturn
    {
        [JsonProperty("rawOffset", NullValueHandling = NullValueHandling.Ignore)]
        public long? RawOffset { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        public static GoogleTimeZoneReturn FromJson(string json) => JsonConvert.DeserializeObject<GoogleTimeZoneReturn>(json);
    }
}
