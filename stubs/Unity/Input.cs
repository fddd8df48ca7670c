// Stand-in for UnityEngine (Unity engine): legacy Input (inert keys and mouse; touches the host begins) and the location service.
using System;
using System.Globalization;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Tab = 9, RightShift = 303, LeftShift = 304 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        static readonly LocationService locationService = new LocationService();
        static Touch[] hostTouches = new Touch[0];
        static int hostTouchFrame = -1;

        public static LocationService location { get { return locationService; } }
        /// <summary>
        /// Unity reports the device's live touches; this stub returns only the touch the host
        /// began, and only during the frame BeginTouch targeted.
        /// </summary>
        public static Touch[] touches { get { return Time.frameCount == hostTouchFrame ? (Touch[])hostTouches.Clone() : new Touch[0]; } }
        public static int touchCount { get { return touches.Length; } }

        // Stand-in only: the host puts one finger down (phase Began) at a screen point for the next frame.
        public static void BeginTouch(Vector2 position)
        {
            hostTouches = new[] { new Touch { phase = TouchPhase.Began, position = position } };
            hostTouchFrame = Time.frameCount + 1;
        }

        internal static void ResetTouches() { hostTouchFrame = -1; }

        /// <summary>
        /// touchSupported, mousePosition and every key, axis, button and mouse query here give
        /// fixed false or zero, whereas Unity reads the real devices.
        /// </summary>
        public static bool touchSupported { get { return false; } }
        public static Vector3 mousePosition { get { return Vector3.zero; } }

        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKey(string name) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static float GetAxis(string axisName) { return 0f; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static bool GetButtonUp(string buttonName) { return false; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }

        public static Touch GetTouch(int index)
        {
            var current = touches;
            if (index < 0 || index >= current.Length) throw new ArgumentException("Index out of bounds.");
            return current[index];
        }
    }

    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

    public struct LocationInfo
    {
        public float latitude { get; internal set; }
        public float longitude { get; internal set; }
        public float altitude { get; internal set; }
        public float horizontalAccuracy { get; internal set; }
        public double timestamp { get; internal set; }
    }

    // Enabled when $DEVICE_LOCATION is set ("lat,lon"); Start() reports that place at once.
    public class LocationService
    {
        public bool isEnabledByUser
        {
            get { return !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DEVICE_LOCATION")); }
        }

        public LocationServiceStatus status { get; private set; }
        public LocationInfo lastData { get; private set; }

        public void Start()
        {
            string value = Environment.GetEnvironmentVariable("DEVICE_LOCATION");
            var parts = (value ?? "").Split(',');
            if (parts.Length != 2
                || !float.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float lat)
                || !float.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float lon))
            {
                status = isEnabledByUser ? LocationServiceStatus.Failed : LocationServiceStatus.Stopped;
                return;
            }
            // altitude and horizontalAccuracy stay zero here, unlike a real fix reported by Unity.
            lastData = new LocationInfo
            {
                latitude = lat,
                longitude = lon,
                timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0,
            };
            status = LocationServiceStatus.Running;
        }

        public void Stop() { status = LocationServiceStatus.Stopped; }
    }
}
