namespace AdsbXsTraceData
{
    using Newtonsoft.Json;

    /// <summary>
    /// A trace rebuilt from the historical CSV as {"XsTraceData":[{...},...]}, one object per
    /// CSV row, oldest first.
    /// </summary>
    public class XsTraces
    {
        [JsonProperty("XsTraceData")]
        public XsTraceDatum[] XsTraceData { get; set; }

        public static XsTraces FromJson(string json) => JsonConvert.DeserializeObject<XsTraces>(json);
    }

    /// <summary>
    /// One trace row: epoch seconds, position and altitude in feet (the builders turn "ground" into
    /// 0); the row's other columns are not read. All are nullable, as in the feed models.
    /// </summary>
    public class XsTraceDatum
    {
        [JsonProperty("timestamp_epoch")]
        public double? TimestampEpoch { get; set; }

        [JsonProperty("lat")]
        public double? Lat { get; set; }

        [JsonProperty("lon")]
        public double? Lon { get; set; }

        [JsonProperty("alt")]
        public double? Alt { get; set; }
    }
}
