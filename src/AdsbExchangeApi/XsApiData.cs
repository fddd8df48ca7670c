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

    /// <summary>
    /// Where readsb got the position from ("type"). A value not listed here reads as Unknown,
    /// which is also readsb's own "unknown".
    /// </summary>
    public enum TypeEnum { Unknown, AdsbIcao, AdsbIcaoNt, AdsrIcao, TisbIcao, Adsc, Mlat, Other, ModeS, AdsbOther, AdsrOther, TisbOther, TisbTrackfile };

    /// <summary>
    /// Emergency state ("emergency"). "none" reads as None, which the traffic code tests by name.
    /// </summary>
    public enum Emergency { None, General, Lifeguard, Minfuel, Nordo, Unlawful, Downed, Reserved };

    /// <summary>
    /// Emitter category ("category"), A0 to D7.
    /// </summary>
    public enum Category { A0, A1, A2, A3, A4, A5, A6, A7, B0, B1, B2, B3, B4, B5, B6, B7, C0, C1, C2, C3, C4, C5, C6, C7, D0, D1, D2, D3, D4, D5, D6, D7 };

    /// <summary>
    /// How the source integrity level is counted ("sil_type").
    /// </summary>
    public enum SilType { Unknown, Perhour, Persample };

    /// <summary>
    /// One entry of the "mlat" and "tisb" lists: the name of a field that came from MLAT or TIS-B.
    /// A field name not listed here reads as Other.
    /// </summary>
    public enum Mlat { Other, Altitude, AltGeom, BaroRate, Callsign, GeomRate, Gs, Lat, Lon, NacP, NacV, Nic, NicBaro, Rc, Sil, SilType, Squawk, Track };

    /// <summary>
    /// One entry of the "nav_modes" list. A mode not listed here reads as Other.
    /// </summary>
    public enum NavMode { Other, Autopilot, Vnav, Althold, Approach, Lnav, Tcas };

    /// <summary>
    /// The text form of "alt_baro": readsb writes "ground" instead of a number for an aircraft on
    /// the ground.
    /// </summary>
    public enum AltBaroEnum { Ground };

    internal static class Converter
    {
        /// <summary>
        /// Shared by XsApiData and the v2 model, whose aircraft have the same shape. Like
        /// ADSBFeeder.Converter, "$type"-style keys are plain data and date-like text stays text.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Converters =
            {
                new EnumNameConverter(),
                new AltBaroUnionConverter()
            },
        };
    }

    /// <summary>
    /// Reads the feed's snake_case text into the enums above, ignoring case: "adsb_icao" gives
    /// AdsbIcao, "A3" gives A3, "none" gives None. A value the enum does not list leaves a
    /// nullable member null and gives a plain member or list entry the enum's first value
    /// (Unknown or Other), so one new feed value never fails the whole snapshot. Writing gives the
    /// snake_case name.
    /// </summary>
    internal class EnumNameConverter : Newtonsoft.Json.Converters.StringEnumConverter
    {
        public EnumNameConverter() : base(new Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy())
        {
        }

        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                return base.ReadJson(reader, objectType, existingValue, serializer);
            }
            catch (JsonSerializationException)
            {
                if (System.Nullable.GetUnderlyingType(objectType) != null)
                {
                    return null;
                }
                return System.Activator.CreateInstance(objectType);
            }
        }
    }

    /// <summary>
    /// "alt_baro" is a number of feet, or the text "ground". A number sets Integer and "ground"
    /// sets Enum; any other text sets neither.
    /// </summary>
    internal class AltBaroUnionConverter : JsonConverter
    {
        public override bool CanConvert(System.Type objectType) => objectType == typeof(AltBaroUnion) || objectType == typeof(AltBaroUnion?);

        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Null:
                    return null;
                case JsonToken.Integer:
                case JsonToken.Float:
                    return new AltBaroUnion { Integer = System.Convert.ToInt64(reader.Value) };
                case JsonToken.String:
                    if ((string)reader.Value == "ground")
                    {
                        return new AltBaroUnion { Enum = AltBaroEnum.Ground };
                    }
                    break;
            }
            return new AltBaroUnion();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            AltBaroUnion altBaro = (AltBaroUnion)value;
            if (altBaro.Integer != null)
            {
                writer.WriteValue(altBaro.Integer.Value);
            }
            else if (altBaro.Enum == AltBaroEnum.Ground)
            {
                writer.WriteValue("ground");
            }
            else
            {
                writer.WriteNull();
            }
        }
    }
}
