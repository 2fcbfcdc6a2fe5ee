// Stand-in for UnityEngine (the Unity engine): the platform — Application (platform from XUELCH_PLATFORM,
// data folder from XUELCH_DATA), PlayerPrefs (a JSON file in that folder), Screen, Input (no keys; the GPS
// device is off unless XUELCH_GPS="lat,lon"), Debug (standard error), LayerMask and AndroidJavaClass (the
// app's Android shell: prints the message to standard output and answers nothing).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        public static RuntimePlatform platform
        {
            get
            {
                string setting = Environment.GetEnvironmentVariable("XUELCH_PLATFORM");
                return Enum.TryParse(setting, true, out RuntimePlatform value) ? value : RuntimePlatform.Android;
            }
        }

        public static string persistentDataPath
        {
            get
            {
                string setting = Environment.GetEnvironmentVariable("XUELCH_DATA");
                string path = Path.GetFullPath(string.IsNullOrEmpty(setting) ? "data" : setting);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // the host (player) ends the program when it sees Engine.QuitRequested
        public static void Quit()
        {
            Console.Out.WriteLine("application: Quit");
            Console.Out.Flush();
            Engine.QuitRequested = true;
        }

        internal static void Reset()
        {
            targetFrameRate = -1;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                string path = FilePath;
                if (values == null || loadedFrom != path)
                {
                    values = File.Exists(path)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)) ?? new Dictionary<string, object>()
                        : new Dictionary<string, object>();
                    loadedFrom = path;
                }
                return values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
        }

        internal static void Reset()
        {
            values = null;
        }
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        public static readonly LocationService location = new LocationService();

        public static bool GetKeyDown(KeyCode key) { return false; }

        internal static void Reset()
        {
            location.Stop();
        }
    }

    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

    public struct LocationInfo
    {
        public float latitude;
        public float longitude;
    }

    // the GPS device: XUELCH_GPS="lat,lon" gives a position, otherwise it is off
    public class LocationService
    {
        LocationServiceStatus currentStatus = LocationServiceStatus.Stopped;

        static bool ReadSetting(out LocationInfo info)
        {
            info = new LocationInfo();
            string setting = Environment.GetEnvironmentVariable("XUELCH_GPS");
            if (string.IsNullOrEmpty(setting)) return false;
            string[] parts = setting.Split(',');
            return parts.Length == 2
                && float.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out info.latitude)
                && float.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out info.longitude);
        }

        public bool isEnabledByUser { get { return ReadSetting(out _); } }

        public LocationServiceStatus status { get { return currentStatus; } }

        public LocationInfo lastData
        {
            get
            {
                LocationInfo info;
                return currentStatus == LocationServiceStatus.Running && ReadSetting(out info) ? info : new LocationInfo();
            }
        }

        public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters)
        {
            currentStatus = ReadSetting(out _) ? LocationServiceStatus.Running : LocationServiceStatus.Failed;
        }

        public void Stop()
        {
            currentStatus = LocationServiceStatus.Stopped;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("ERROR: " + message);
        }

        internal static void LogException(Exception exception)
        {
            Console.Error.WriteLine("EXCEPTION: " + exception);
        }
    }

    public static class LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        // layers named by the code get numbers from 8 on, as user layers do
        public static int NameToLayer(string layerName)
        {
            int index = names.IndexOf(layerName);
            if (index >= 0) return index;
            names.Add(layerName);
            return names.Count - 1;
        }
    }

    // the app's Android shell: messages are printed, nothing answers
    public class AndroidJavaClass : IDisposable
    {
        public AndroidJavaClass(string className) { }

        public IntPtr GetRawClass()
        {
            return new IntPtr(1);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Console.Out.WriteLine("android: " + methodName + " " + string.Join(" ", args));
            Console.Out.Flush();
            return typeof(T) == typeof(string) ? (T)(object)"" : default(T);
        }

        public void Dispose() { }
    }
}
