namespace AdsbXsApiV2Data
{
    using Newtonsoft.Json;

    /// <summary>
    /// Root of an ADS-B Exchange v2 reply, {"ac":[...],"msg":...,"now":...}. Only the aircraft
    /// array is read.
    /// </summary>
    [System.Serializable]
    public class XsApiV2Data
    {
        [JsonProperty("ac")]
        public Ac[] Ac { get; set; }

        /// <summary>
        /// Uses the AdsbExchangeApi settings, as each aircraft has the same keys as there. A reply
        /// with "ac": null, or without "ac", gives an empty array, because the caller reads
        /// Ac.Length straight away.
        /// </summary>
        public static XsApiV2Data FromJson(string json)
        {
            XsApiV2Data data = JsonConvert.DeserializeObject<XsApiV2Data>(json, AdsbExchangeApi.Converter.Settings);
            if (data.Ac == null)
            {
                data.Ac = new Ac[0];
            }
            return data;
        }
    }

    /// <summary>
    /// One aircraft of a v2 reply. The v2 API sends the same readsb keys as the re-api feed, so
    /// this is AdsbExchangeApi.Aircraft under the name the traffic code uses.
    /// </summary>
    public class Ac : AdsbExchangeApi.Aircraft
    {
    }
}
