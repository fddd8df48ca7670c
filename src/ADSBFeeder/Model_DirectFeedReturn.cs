/*
 * Models the aircraft snapshot a receiver writes as JSON, and reads and writes it with
 * Newtonsoft.Json. DirectFeedReturn.FromJson builds a serializer from the shared
 * Converter.Settings, attaches an error handler that marks each error as handled, and fills a
 * DirectFeedReturn. Its Aircraft list holds Aircraft objects, and each of those can carry a nested
 * LastPosition. Serialize.ToJson writes a snapshot back with the same Settings, so reading and
 * writing share metadata and date handling. Every member is nullable and marked
 * NullValueHandling.Ignore, so a missing key reads as null and a null member is left out on write.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using System.Globalization;



namespace ADSBFeeder
{
    /// <summary>
    /// Root of the receiver's aircraft.json: the snapshot time, the message count and the aircraft.
    /// </summary>
    public class DirectFeedReturn
    {
        /// <summary>
        /// Kept as double? so a fractional value survives; a snapshot without the key leaves it
        /// null.
        /// </summary>
        [JsonProperty("now", NullValueHandling = NullValueHandling.Ignore)]
        public double? Now { get; set; }

        [JsonProperty("messages", NullValueHandling = NullValueHandling.Ignore)]
        public long? Messages { get; set; }

        /// <summary>
        /// Null when the key is missing, so callers must check before iterating; an empty JSON
        /// array gives an empty list instead.
        /// </summary>
        [JsonProperty("aircraft", NullValueHandling = NullValueHandling.Ignore)]
        public List<Aircraft> Aircraft { get; set; }

        /// <summary>
        /// The receiver writes "ground" as alt_baro for an aircraft on the ground, which the long?
        /// AltBaro cannot hold. A value that does not fit its member is skipped (the member stays
        /// null) rather than failing the whole snapshot, since the caller parses outside any try.
        /// </summary>
        public static DirectFeedReturn FromJson(string json)
        {
            // A new serializer is built on each call, so the Error handler on the next line stays
            // on this instance and does not reach the shared Settings or ToJson.
            JsonSerializer serializer = JsonSerializer.Create(ADSBFeeder.Converter.Settings);
            // Marking the error handled makes Json.NET skip the failing value and carry on. For
            // example, "alt_baro":"ground" cannot become a long?, so AltBaro stays null while the
            // rest of that aircraft and the snapshot still fill.
            serializer.Error += (sender, args) => args.ErrorContext.Handled = true;
            // The using block disposes the reader, and with it the StringReader it wraps, even if
            // deserializing throws.
            using (JsonTextReader reader = new JsonTextReader(new System.IO.StringReader(json)))
            {
                // An empty json string has no content to read, so the result is null rather than
                // an empty snapshot.
                return serializer.Deserialize<DirectFeedReturn>(reader);
            }
        }
    }

    /// <summary>
    /// One entry of the aircraft array. Members use long? or double? to match integer or fractional
    /// JSON values. A value that will not convert to its member's type is dropped by the handler in
    /// FromJson and leaves the member null.
    /// </summary>
    public class Aircraft
    {
        [JsonProperty("hex", NullValueHandling = NullValueHandling.Ignore)]
        public string Hex { get; set; }

        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }

        [JsonProperty("flight", NullValueHandling = NullValueHandling.Ignore)]
        public string Flight { get; set; }

        /// <summary>
        /// Null here does not only mean the key was absent: a string value such as "ground" also
        /// ends up as null.
        /// </summary>
        [JsonProperty("alt_baro", NullValueHandling = NullValueHandling.Ignore)]
        public long? AltBaro { get; set; }

        [JsonProperty("alt_geom", NullValueHandling = NullValueHandling.Ignore)]
        public long? AltGeom { get; set; }

        [JsonProperty("gs", NullValueHandling = NullValueHandling.Ignore)]
        public double? Gs { get; set; }

        [JsonProperty("track", NullValueHandling = NullValueHandling.Ignore)]
        public double? Track { get; set; }

        [JsonProperty("baro_rate", NullValueHandling = NullValueHandling.Ignore)]
        public long? BaroRate { get; set; }

        [JsonProperty("category", NullValueHandling = NullValueHandling.Ignore)]
        public string Category { get; set; }

        [JsonProperty("nav_qnh", NullValueHandling = NullValueHandling.Ignore)]
        public double? NavQnh { get; set; }

        [JsonProperty("nav_altitude_mcp", NullValueHandling = NullValueHandling.Ignore)]
        public long? NavAltitudeMcp { get; set; }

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
        public string SilType { get; set; }

        [JsonProperty("gva", NullValueHandling = NullValueHandling.Ignore)]
        public long? Gva { get; set; }

        [JsonProperty("sda", NullValueHandling = NullValueHandling.Ignore)]
        public long? Sda { get; set; }

        [JsonProperty("alert", NullValueHandling = NullValueHandling.Ignore)]
        public long? Alert { get; set; }

        [JsonProperty("spi", NullValueHandling = NullValueHandling.Ignore)]
        public long? Spi { get; set; }

        /// <summary>
        /// Elements are typed as object, so they arrive as whatever Json.NET builds for an untyped
        /// token, and readers must cast them.
        /// </summary>
        [JsonProperty("mlat", NullValueHandling = NullValueHandling.Ignore)]
        public List<object> Mlat { get; set; }

        [JsonProperty("tisb", NullValueHandling = NullValueHandling.Ignore)]
        public List<object> Tisb { get; set; }

        [JsonProperty("messages", NullValueHandling = NullValueHandling.Ignore)]
        public long? Messages { get; set; }

        [JsonProperty("seen", NullValueHandling = NullValueHandling.Ignore)]
        public double? Seen { get; set; }

        [JsonProperty("rssi", NullValueHandling = NullValueHandling.Ignore)]
        public double? Rssi { get; set; }

        [JsonProperty("geom_rate", NullValueHandling = NullValueHandling.Ignore)]
        public long? GeomRate { get; set; }

        [JsonProperty("squawk", NullValueHandling = NullValueHandling.Ignore)]
        public string Squawk { get; set; }

        [JsonProperty("emergency", NullValueHandling = NullValueHandling.Ignore)]
        public string Emergency { get; set; }

        [JsonProperty("calc_track", NullValueHandling = NullValueHandling.Ignore)]
        public long? CalcTrack { get; set; }

        [JsonProperty("ias", NullValueHandling = NullValueHandling.Ignore)]
        public long? Ias { get; set; }

        [JsonProperty("tas", NullValueHandling = NullValueHandling.Ignore)]
        public long? Tas { get; set; }

        [JsonProperty("mach", NullValueHandling = NullValueHandling.Ignore)]
        public double? Mach { get; set; }

        [JsonProperty("oat", NullValueHandling = NullValueHandling.Ignore)]
        public long? Oat { get; set; }

        [JsonProperty("tat", NullValueHandling = NullValueHandling.Ignore)]
        public long? Tat { get; set; }

        [JsonProperty("track_rate", NullValueHandling = NullValueHandling.Ignore)]
        public double? TrackRate { get; set; }

        [JsonProperty("roll", NullValueHandling = NullValueHandling.Ignore)]
        public double? Roll { get; set; }

        [JsonProperty("mag_heading", NullValueHandling = NullValueHandling.Ignore)]
        public double? MagHeading { get; set; }

        [JsonProperty("true_heading", NullValueHandling = NullValueHandling.Ignore)]
        public double? TrueHeading { get; set; }

        [JsonProperty("wd", NullValueHandling = NullValueHandling.Ignore)]
        public long? Wd { get; set; }

        [JsonProperty("ws", NullValueHandling = NullValueHandling.Ignore)]
        public long? Ws { get; set; }

        [JsonProperty("nav_altitude_fms", NullValueHandling = NullValueHandling.Ignore)]
        public long? NavAltitudeFms { get; set; }

        /// <summary>
        /// Each JSON array element becomes one string; a non-string element will not convert and is
        /// handled like any other bad value.
        /// </summary>
        [JsonProperty("nav_modes", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> NavModes { get; set; }

        /// <summary>
        /// Nested object with its own lat, lon, nic, rc and seen_pos. It is separate from the
        /// aircraft's top-level Lat and Lon, which may be null while this is set.
        /// </summary>
        [JsonProperty("lastPosition", NullValueHandling = NullValueHandling.Ignore)]
        public LastPosition LastPosition { get; set; }
    }

    /// <summary>
    /// Shape of the nested lastPosition object. It reuses the top-level field names but lives in
    /// its own type, so it deserializes independently.
    /// </summary>
    public class LastPosition
    {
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
    }
    public static class Serialize
    {
        /// <summary>
        /// Writes with the shared Settings but without the error handler that FromJson adds, so a
        /// serialization failure throws to the caller. Null members are omitted, so a snapshot read
        /// with missing keys writes back without them.
        /// </summary>
        public static string ToJson(this DirectFeedReturn self) => JsonConvert.SerializeObject(self, ADSBFeeder.Converter.Settings);
    }

    /// <summary>
    /// Holds the single settings instance used by both FromJson and ToJson, so a change here
    /// affects both directions.
    /// </summary>
    internal static class Converter
    {
        /// <summary>
        /// With MetadataPropertyHandling.Ignore, keys such as "$type" or "$id" are treated as
        /// ordinary properties, not instructions. DateParseHandling.None keeps date-like strings as
        /// strings when read into untyped values such as Mlat. The IsoDateTimeConverter with
        /// AssumeUniversal reads a DateTime that has no zone as UTC.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Converters =
            {
                new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
            },
        };
    }
}
