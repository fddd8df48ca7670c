// Stand-in for WPM (World Political Map Globe Edition): the globe's marker / fly-to state and the sphere conversion.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WPM
{
    public class WorldMapGlobe : MonoBehaviour
    {
        static WorldMapGlobe current;
        readonly List<GameObject> markers = new List<GameObject>();

        // Set in Awake; a destroyed globe reads as null, then the first one in the scene is used.
        public static WorldMapGlobe instance
        {
            get
            {
                if (current == null) current = FindObjectOfType<WorldMapGlobe>();
                return current;
            }
        }

        public float autoRotationSpeed { get; set; }

        // Stand-in only: the markers added so far.
        public IReadOnlyList<GameObject> Markers { get { return markers; } }

        void Awake() { current = this; }

        // Parents the marker to the globe at the local sphere point.
        public void AddMarker(GameObject marker, Vector3 sphereLocation, float markerScale, bool isBillboard,
            float surfaceOffset = 0, bool baselineAtBottom = true, bool preserveOriginalRotation = false)
        {
            marker.transform.SetParent(transform, false);
            marker.transform.localPosition = sphereLocation;
            markers.Add(marker);
        }

        // No camera animation here.
        public void FlyToLocation(Vector3 destination, float duration, float destinationZoomLevel = 0,
            float delayDuration = 0, float destinationHeading = 0)
        {
        }
    }

    public static class Conversion
    {
        // A point on the unit-diameter sphere (radius 0.5 at altitude 0).
        public static Vector3 GetSpherePointFromLatLon(double lat, double lon, double altitude = 0)
        {
            double phi = lat * 0.0174532924;
            double theta = (lon + 90) * 0.0174532924;
            double h = 0.5 * (altitude + 6371000) / 6371000;
            return new Vector3((float)(Math.Cos(phi) * Math.Cos(theta) * h), (float)(Math.Sin(phi) * h),
                (float)(Math.Cos(phi) * Math.Sin(theta) * h));
        }

        public static Vector3 GetSpherePointFromLatLon(float lat, float lon, float altitude = 0)
        {
            return GetSpherePointFromLatLon((double)lat, (double)lon, (double)altitude);
        }
    }

    public class Region { }

    public class Point { }

    public class TileInfo { }

    public enum TILE_SERVER { OpenStreeMap }

    public class LineMarkerAnimator : MonoBehaviour { }

    public class JSONObject { }
}
