namespace PlaneSpotterApi
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// planespotters.net photo lookup by hex. No photo gives {"photos":[]}.
    /// </summary>
    public class PlaneSpotterHexResult
    {
        [JsonProperty("photos")]
        public Photo[] Photos { get; set; }

        /// <summary>
        /// The JSON text null gives a null result rather than an object.
        /// </summary>
        public static PlaneSpotterHexResult FromJson(string json) => JsonConvert.DeserializeObject<PlaneSpotterHexResult>(json);
    }

    public class Photo
    {
        [JsonProperty("thumbnail")]
        public Thumbnail Thumbnail { get; set; }

        [JsonProperty("thumbnail_large")]
        public Thumbnail ThumbnailLarge { get; set; }

        [JsonProperty("link")]
        public Uri Link { get; set; }

        [JsonProperty("photographer")]
        public string Photographer { get; set; }
    }

    /// <summary>
    /// An image address and its size in pixels.
    /// </summary>
    public class Thumbnail
    {
        [JsonProperty("src")]
        public Uri Src { get; set; }

        [JsonProperty("size")]
        public Size Size { get; set; }
    }

    public class Size
    {
        /// <summary>
        /// Width and Height stay null when the field is absent or null.
        /// </summary>
        [JsonProperty("width", NullValueHandling = NullValueHandling.Ignore)]
        public long? Width { get; set; }

        [JsonProperty("height", NullValueHandling = NullValueHandling.Ignore)]
        public long? Height { get; set; }
    }
}
