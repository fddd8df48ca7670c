namespace AdsbxDailyHexCodes
{
    using Newtonsoft.Json;

    /// <summary>
    /// The ADS-B Exchange historical "list-traces" reply for one day: {"traces":["hex",...]}, every
    /// aircraft with a trace that day, in lower case.
    /// </summary>
    public class DailyHexCodes
    {
        [JsonProperty("traces")]
        public string[] Traces { get; set; }

        public static DailyHexCodes FromJson(string json) => JsonConvert.DeserializeObject<DailyHexCodes>(json);
    }
}
