namespace TypeTraceStorage
{
    using Newtonsoft.Json;

    /// <summary>
    /// The saved trace colour file: {"AcTypeTraceColors":[{"ACType":..,"traceColorStart":..,
    /// "traceColorEnd":..},...]}, as SaveSerial writes it.
    /// </summary>
    public class TypeTraceColorsStored
    {
        [JsonProperty("AcTypeTraceColors")]
        public TypeTraceColor[] AcTypeTraceColors { get; set; }

        public static TypeTraceColorsStored FromJson(string json) => JsonConvert.DeserializeObject<TypeTraceColorsStored>(json);
    }

    /// <summary>
    /// One type's colours as Unity's Color text, e.g. "RGBA(0.123, 0.456, 0.789, 1.000)".
    /// </summary>
    public class TypeTraceColor
    {
        [JsonProperty("ACType")]
        public string acType { get; set; }

        [JsonProperty("traceColorStart")]
        public string traceColorStart { get; set; }

        [JsonProperty("traceColorEnd")]
        public string traceColorEnd { get; set; }
    }
}
