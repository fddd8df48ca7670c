// Stand-in for the Mapbox Unity SDK: Vector2d, Web-Mercator conversions, AbstractMap state and the Destroy extension.
using System;
using System.Globalization;
using Mapbox.Unity.Utilities;
using Mapbox.Utils;
using UnityEngine;

namespace Mapbox.Utils
{
    public struct Vector2d
    {
        public double x;
        public double y;

        public Vector2d(double x, double y) { this.x = x; this.y = y; }

        public static Vector2d operator /(Vector2d a, double d) { return new Vector2d(a.x / d, a.y / d); }

        // As Mapbox: the squared distance is compared with 0.0 / 1.0, so == is never true and != always is.
        public static bool operator ==(Vector2d lhs, Vector2d rhs) { return SqrDistance(lhs, rhs) < 0.0 / 1.0; }
        public static bool operator !=(Vector2d lhs, Vector2d rhs) { return SqrDistance(lhs, rhs) >= 0.0 / 1.0; }

        static double SqrDistance(Vector2d a, Vector2d b) { return (a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y); }

        public override bool Equals(object other) { return other is Vector2d v && x == v.x && y == v.y; }
        public override int GetHashCode() { return HashCode.Combine(x, y); }

        // y first, as Mapbox.
        public override string ToString()
        {
            return string.Format(NumberFormatInfo.InvariantInfo, "{0:F5},{1:F5}", y, x);
        }
    }
}

namespace Mapbox.Unity.Utilities
{
    public static class Conversions
    {
        const double OriginShift = 2 * Math.PI * 6378137 / 2;

        // (x = east metres, y = north metres).
        public static Vector2d LatLonToMeters(double lat, double lon)
        {
            double x = lon * OriginShift / 180;
            double y = Math.Log(Math.Tan((90 + lat) * Math.PI / 360)) / (Math.PI / 180);
            return new Vector2d(x, y * OriginShift / 180);
        }

        // Takes (x = east, y = north) metres, returns (x = lat, y = lon).
        public static Vector2d MetersToLatLon(Vector2d m)
        {
            double lon = m.x / OriginShift * 180;
            double lat = m.y / OriginShift * 180;
            lat = 180 / Math.PI * (2 * Math.Atan(Math.Exp(lat * Math.PI / 180)) - Math.PI / 2);
            return new Vector2d(lat, lon);
        }

        // "lat,lon" in the invariant culture -> (x = lat, y = lon).
        public static Vector2d StringToLatLon(string s)
        {
            var parts = s.Split(',');
            if (parts.Length != 2) throw new ArgumentException("Wrong number of arguments");
            double lat = double.Parse(parts[0], NumberStyles.Any, NumberFormatInfo.InvariantInfo);
            double lon = double.Parse(parts[1], NumberStyles.Any, NumberFormatInfo.InvariantInfo);
            return new Vector2d(lat, lon);
        }
    }

    public static class VectorExtensions
    {
        public static Vector2d GetGeoPosition(this Vector3 position, Vector2d refPoint, float scale = 1)
        {
            return Conversions.MetersToLatLon(new Vector2d(refPoint.x + position.x / scale, refPoint.y + position.z / scale));
        }

        public static Vector3 ToVector3xz(this Vector2d v) { return new Vector3((float)v.x, 0, (float)v.y); }
    }
}

namespace Mapbox.Unity.Map
{
    public enum ImagerySourceType { MapboxStreets, MapboxDark, Custom }

    // Keeps the chosen imagery; no tiles are fetched.
    public class ImageryLayer
    {
        string customStyle = "";
        ImagerySourceType sourceType = ImagerySourceType.MapboxStreets;

        // Stand-in only: the style in use (the custom style URL, or the source type's name).
        public string StyleName { get { return sourceType == ImagerySourceType.Custom ? customStyle : sourceType.ToString(); } }

        public void SetLayerSource(string imageSource)
        {
            customStyle = imageSource;
            sourceType = ImagerySourceType.Custom;
        }

        public void SetLayerSource(ImagerySourceType imageSource) { sourceType = imageSource; }
    }

    // Keeps centre and zoom; no tiles are streamed.
    public class AbstractMap : MonoBehaviour
    {
        const double OriginShift = 2 * Math.PI * 6378137 / 2;
        float zoom;
        int initialZoom;
        bool initialized;
        Vector2d center;

        public float Zoom { get { return zoom; } }
        public int AbsoluteZoom { get { return (int)zoom; } }

        // The zoom of the first UpdateMap (the map's initialisation).
        public int InitialZoom { get { return initialZoom; } }

        public Vector2d CenterLatitudeLongitude { get { return center; } }
        public Vector2d CenterMercator { get { return Conversions.LatLonToMeters(center.x, center.y); } }

        // Unity units per metre: a 100-unit tile over the tile width in metres at AbsoluteZoom.
        public float WorldRelativeScale { get { return (float)(100 * Math.Pow(2, AbsoluteZoom) / (2 * OriginShift)); } }

        public ImageryLayer ImageLayer { get; } = new ImageryLayer();

        public virtual void UpdateMap(Vector2d latLon, float zoom)
        {
            if (!initialized)
            {
                initialized = true;
                initialZoom = (int)zoom;
            }
            center = latLon;
            this.zoom = zoom;
        }

        public virtual void SetZoom(float zoom) { this.zoom = zoom; }

        // Redraws the map at its current centre and zoom.
        public virtual void ResetMap() { UpdateMap(center, zoom); }
    }
}

public static class GameObjectExtensions
{
    // Deferred to the end of the frame, as Object.Destroy.
    public static void Destroy(this UnityEngine.Object obj, bool deleteAsset = false) { UnityEngine.Object.Destroy(obj); }
}
