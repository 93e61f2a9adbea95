// Stand-in for Unity's engine API (UnityEngine): Input, touches, keys and the devices (GPS, compass, gyro, screen, vibration), settable by the host.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public enum TouchScreenKeyboardType
    {
        EmailAddress = 7
    }

    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

    public struct LocationInfo
    {
        public float latitude { get; internal set; }
        public float longitude { get; internal set; }
    }

    // GPS: Stopped until Start() and after Stop(), Initializing for one simulated second, then Running (Failed if disabled by the user).
    public class LocationService
    {
        bool started;
        double startTime;
        LocationInfo data;

        public bool isEnabledByUser { get; set; } = true;
        public LocationServiceStatus status
        {
            get
            {
                if (!started) return LocationServiceStatus.Stopped;
                if (!isEnabledByUser) return LocationServiceStatus.Failed;
                return Engine.now - startTime < 1 - 1e-6 ? LocationServiceStatus.Initializing : LocationServiceStatus.Running;
            }
        }
        public LocationInfo lastData { get { return data; } }
        public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters)
        {
            if (started) return;
            started = true;
            startTime = Engine.now;
        }
        public void Stop() { started = false; }
        // Host: the device's position.
        public void SetPosition(float latitude, float longitude)
        {
            data.latitude = latitude;
            data.longitude = longitude;
        }
    }

    public class Compass
    {
        public bool enabled { get; set; }
        public float magneticHeading { get; set; }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude { get; set; } = Quaternion.identity;
    }

    // Touches and key presses set by the host are seen during the next Frame only.
    public static class Input
    {
        static Touch[] pendingTouches = new Touch[0], currentTouches = new Touch[0];
        static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>(), currentKeys = new HashSet<KeyCode>();

        public static LocationService location { get; private set; } = new LocationService();
        public static Compass compass { get; private set; } = new Compass();
        public static Gyroscope gyro { get; private set; } = new Gyroscope();

        public static int touchCount { get { return currentTouches.Length; } }
        public static Touch[] touches { get { return (Touch[])currentTouches.Clone(); } }
        public static Touch GetTouch(int index) { return currentTouches[index]; }
        public static bool GetKeyDown(KeyCode key) { return currentKeys.Contains(key); }

        public static void SetTouches(params Touch[] touches) { pendingTouches = touches ?? new Touch[0]; }
        public static void PressKey(KeyCode key) { pendingKeys.Add(key); }

        internal static void BeginFrame()
        {
            currentTouches = pendingTouches;
            pendingTouches = new Touch[0];
            currentKeys.Clear();
            currentKeys.UnionWith(pendingKeys);
            pendingKeys.Clear();
        }
        internal static void EndFrame()
        {
            currentTouches = new Touch[0];
            currentKeys.Clear();
        }
        internal static void ResetDevices()
        {
            location = new LocationService();
            compass = new Compass();
            gyro = new Gyroscope();
            pendingTouches = currentTouches = new Touch[0];
            pendingKeys.Clear();
            currentKeys.Clear();
            Screen.width = 1080;
            Screen.height = 1920;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        /// <summary>
        /// Settable here, while Unity's Screen.width and height are read-only.
        /// </summary>
        public static int height { get; set; } = 1920;
    }

    public static class Handheld
    {
        /// <summary>
        /// Only logs in this stub; Unity vibrates the device.
        /// </summary>
        public static void Vibrate() { Engine.Log("Vibrate"); }
    }
}
