namespace AdsbExchangeApi
{
    using Newtonsoft.Json;

    /// <summary>
    /// Root of one feed snapshot: the time stamp, the message count and the aircraft array.
    /// </summary>
    [System.Serializable]
    public class XsApiData
    {
        [JsonProperty("now")]
        public double Now { get; set; }

        [JsonProperty("messages")]
        public long Messages { get; set; }

        [JsonProperty("aircraft")]
        public Aircraft[] Aircraft { get; set; }

        /// <summary>
        /// The conversion rules come from the shared Converter.Settings, so reading and writing
        /// stay consistent with ToJson. Input that is the JSON literal null returns null rather
        /// than an instance.
        /// </summary>
        public static XsApiData FromJson(string json) => JsonConvert.DeserializeObject<XsApiData>(json, AdsbExchangeApi.Converter.Settings);
    }



    /// <summary>
    /// One tracked aircraft. Hex is the only string key read without null handling, and every
    /// optional reading is nullable.
    /// </summary>
    [System.Serializable]
    public class Aircraft
    {
        [JsonProperty("hex")]
        public string Hex { get; set; }

        /// <summary>
        /// Type is not nullable. A missing key yields the enum's default value instead of null.
        /// </summary>
        [JsonProperty("type")]
        public TypeEnum Type { get; set; }

        /// <summary>
        /// With NullValueHandling.Ignore, a JSON null leaves the property unset, and a null value
        /// is omitted when serializing.
        /// </summary>
        [JsonProperty("flight", NullValueHandling = NullValueHandling.Ignore)]
        public string Flight { get; set; }

        [JsonProperty("r", NullValueHandling = NullValueHandling.Ignore)]
        public string R { get; set; }

        [JsonProperty("t", NullValueHandling = NullValueHandling.Ignore)]
        public string T { get; set; }

        /// <summary>
        /// The number-or-text shape is held in AltBaroUnion. A JSON null leaves this null rather
        /// than an empty union, and a null value is left out when writing.
        /// </summary>
        [JsonProperty("alt_baro", NullValueHandling = NullValueHandling.Ignore)]
        public AltBaroUnion? AltBaro { get; set; }

        [JsonProperty("alt_geom", NullValueHandling = NullValueHandling.Ignore)]
        public long? AltGeom { get; set; }

        [JsonProperty("gs", NullValueHandling = NullValueHandling.Ignore)]
        public double? Gs { get; set; }

        [JsonProperty("ias", NullValueHandling = NullValueHandling.Ignore)]
        public long? Ias { get; set; }

        [JsonProperty("tas", NullValueHandling = NullValueHandling.Ignore)]
        public long? Tas { get; set; }

        [JsonProperty("mach", NullValueHandling = NullValueHandling.Ignore)]
        public double? Mach { get; set; }

        [JsonProperty("wd", NullValueHandling = NullValueHandling.Ignore)]
        public long? Wd { get; set; }

        [JsonProperty("ws", NullValueHandling = NullValueHandling.Ignore)]
        public long? Ws { get; set; }

        [JsonProperty("oat", NullValueHandling = NullValueHandling.Ignore)]
        public long? Oat { get; set; }

        [JsonProperty("tat", NullValueHandling = NullValueHandling.Ignore)]
        public long? Tat { get; set; }

        [JsonProperty("track", NullValueHandling = NullValueHandling.Ignore)]
        public double? Track { get; set; }

        [JsonProperty("track_rate", NullValueHandling = NullValueHandling.Ignore)]
        public double? TrackRate { get; set; }

        [JsonProperty("roll", NullValueHandling = NullValueHandling.Ignore)]
        public double? Roll { get; set; }

        [JsonProperty("mag_heading", NullValueHandling = NullValueHandling.Ignore)]
        public double? MagHeading { get; set; }

        [JsonProperty("true_heading", NullValueHandling = NullValueHandling.Ignore)]
        public double? TrueHeading { get; set; }

        [JsonProperty("baro_rate", NullValueHandling = NullValueHandling.Ignore)]
        public long? BaroRate { get; set; }

        [JsonProperty("geom_rate", NullValueHandling = NullValueHandling.Ignore)]
        public long? GeomRate { get; set; }

        [JsonProperty("squawk", NullValueHandling = NullValueHandling.Ignore)]
        public string Squawk { get; set; }

        [JsonProperty("emergency", NullValueHandling = NullValueHandling.Ignore)]
        public Emergency? Emergency { get; set; }

        [JsonProperty("category", NullValueHandling = NullValueHandling.Ignore)]
        public Category? Category { get; set; }

        [JsonProperty("nav_qnh", NullValueHandling = NullValueHandling.Ignore)]
        public double? NavQnh { get; set; }

        [JsonProperty("nav_altitude_mcp", NullValueHandling = NullValueHandling.Ignore)]
        public long? NavAltitudeMcp { get; set; }

        [JsonProperty("nav_altitude_fms", NullValueHandling = NullValueHandling.Ignore)]
        public long? NavAltitudeFms { get; set; }

        [JsonProperty("nav_heading", NullValueHandling = NullValueHandling.Ignore)]
        public double? NavHeading { get; set; }

        [JsonProperty("lat", NullValueHandling = NullValueHandling.Ignore)]
        public double? Lat { get; set; }

        [JsonProperty("lon", NullValueHandling = NullValueHandling.Ignore)]
        public double? Lon { get; set; }

        [JsonProperty("nic", NullValueHandling = NullValueHandling.Ignore)]
        public long? Nic { get; set; }

        [JsonProperty("rc", NullValueHandling = NullValueHandling.Ignore)]
        public long? Rc { get; set; }

        [JsonProperty("seen_pos", NullValueHandling = NullValueHandling.Ignore)]
        public double? SeenPos { get; set; }

        [JsonProperty("version", NullValueHandling = NullValueHandling.Ignore)]
        public long? Version { get; set; }

        [JsonProperty("nic_baro", NullValueHandling = NullValueHandling.Ignore)]
        public long? NicBaro { get; set; }

        [JsonProperty("nac_p", NullValueHandling = NullValueHandling.Ignore)]
        public long? NacP { get; set; }

        [JsonProperty("nac_v", NullValueHandling = NullValueHandling.Ignore)]
        public long? NacV { get; set; }

        [JsonProperty("sil", NullValueHandling = NullValueHandling.Ignore)]
        public long? Sil { get; set; }

        [JsonProperty("sil_type", NullValueHandling = NullValueHandling.Ignore)]
        public SilType? SilType { get; set; }

        [JsonProperty("gva", NullValueHandling = NullValueHandling.Ignore)]
        public long? Gva { get; set; }

        [JsonProperty("sda", NullValueHandling = NullValueHandling.Ignore)]
        public long? Sda { get; set; }

        [JsonProperty("alert", NullValueHandling = NullValueHandling.Ignore)]
        public long? Alert { get; set; }

        [JsonProperty("spi", NullValueHandling = NullValueHandling.Ignore)]
        public long? Spi { get; set; }

        /// <summary>
        /// Unlike most members, Mlat and Tisb have no NullValueHandling.Ignore. When null, they are
        /// written out as explicit JSON nulls.
        /// </summary>
        [JsonProperty("mlat")]
        public Mlat[] Mlat { get; set; }

        [JsonProperty("tisb")]
        public Mlat[] Tisb { get; set; }

        /// <summary>
        /// Messages, Seen and Rssi are non-nullable. A missing key reads as 0, so a zero cannot be
        /// told apart from absent data.
        /// </summary>
        [JsonProperty("messages")]
        public long Messages { get; set; }

        [JsonProperty("seen")]
        public double Seen { get; set; }

        [JsonProperty("rssi")]
        public double Rssi { get; set; }

        [JsonProperty("nav_modes", NullValueHandling = NullValueHandling.Ignore)]
        public NavMode[] NavModes { get; set; }

        [JsonProperty("rr_lat", NullValueHandling = NullValueHandling.Ignore)]
        public double? RrLat { get; set; }

        [JsonProperty("rr_lon", NullValueHandling = NullValueHandling.Ignore)]
        public double? RrLon { get; set; }

        [JsonProperty("dbFlags", NullValueHandling = NullValueHandling.Ignore)]
        public long? DbFlags { get; set; }

        [JsonProperty("calc_track", NullValueHandling = NullValueHandling.Ignore)]
        public long? CalcTrack { get; set; }
    }

    /// <summary>
    /// Holds an altitude that arrives either as a number or as a text value. The implicit
    /// conversions set exactly one field and leave the other null. A default instance has both
    /// null, so readers must check each field.
    /// </summary>
    public struct AltBaroUnion
    {
        public AltBaroEnum? Enum;
        public long? Integer;

        /// <summary>
        /// Both conversions let callers assign an enum or a long straight to AltBaro. For example,
        /// assigning 3000 gives Integer = 3000 and Enum = null.
        /// </summary>
        public static implicit operator AltBaroUnion(AltBaroEnum Enum) => new AltBaroUnion { Enum = Enum };
        public static implicit operator AltBaroUnion(long Integer) => new AltBaroUnion { Integer = Integer };
    }

    public static class Serialize
    {
        /// <summary>
        /// Uses the same settings as FromJson, so a snapshot read in can be written back in the
        /// same shape.
        /// </summary>
        public static string ToJson(this XsApiData self) => JsonConvert.SerializeObject(self, AdsbExchangeApi.Converter.Settings);
    }
}
