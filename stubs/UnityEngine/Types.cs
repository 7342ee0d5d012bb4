// Stand-in for the Unity engine (UnityEngine): math, time, logging, player prefs, resources, input, camera, sound and the plain components.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    [Serializable]
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static float Distance(Vector3 a, Vector3 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
    }

    [Serializable]
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color black => new Color(0, 0, 0);
    }

    public static class Mathf
    {
        public static float Clamp01(float value) => Clamp(value, 0, 1);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Min(int a, int b) => Math.Min(a, b);
        public static float Abs(float f) => Math.Abs(f);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Always equal to deltaTime here, whereas Unity's unscaledDeltaTime ignores
        /// Time.timeScale.
        /// </summary>
        public static float unscaledDeltaTime => deltaTime;
        public static float time { get; internal set; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Write(message, LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);
        public static void LogError(object message) => Write(message, LogType.Error);
        public static void LogException(Exception exception) => Write(exception, LogType.Exception);

        private static void Write(object message, LogType type)
        {
            var text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.OnLog(text, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void OnLog(string text, LogType type) => logMessageReceived?.Invoke(text, "", type);

        private static string dataPath;

        // A folder of this program's, or the one the environment variable UNITY_PERSISTENT_DATA_PATH names.
        public static string persistentDataPath
        {
            get
            {
                if (dataPath != null) return dataPath;
                var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Program");
                Directory.CreateDirectory(path);
                return dataPath = path;
            }
        }

        public static int targetFrameRate { get; set; }

        public static SystemLanguage systemLanguage
        {
            get
            {
                // Only English and Russian are recognised here; Unity maps many more languages.
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "en": return SystemLanguage.English;
                    case "ru": return SystemLanguage.Russian;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        // There is no browser here: the address is logged.
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
    }

    public enum SystemLanguage { English, Russian, Unknown }

    public static class SystemInfo
    {
        /// <summary>
        /// The machine name stands in here, unlike Unity, which gives a per-device identifier.
        /// </summary>
        public static string deviceUniqueIdentifier => Environment.MachineName;
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1080 by 1920 here; Unity reports the real screen or window size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public struct Touch
    {
        public Vector2 position;
    }

    public static class Input
    {
        // The touches on the screen: whoever drives the game sets them.
        public static Touch[] touches = new Touch[0];
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
    }

    public static class Physics
    {
        public static bool autoSyncTransforms { get; set; }
    }

    // Kept in a file under persistentDataPath, written on every change.
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> prefs;
        private static string path => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, object> Prefs => prefs ?? (prefs = File.Exists(path)
            ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path))
            : new Dictionary<string, object>());

        private static void Set(string key, object value)
        {
            Prefs[key] = value;
            Save();
        }

        private static void Save() => File.WriteAllText(path, JsonConvert.SerializeObject(Prefs));

        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) ? Convert.ToInt32(v) : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var v) ? Convert.ToString(v) : defaultValue;
        public static void SetString(string key, string value) => Set(key, value);
        public static bool HasKey(string key) => Prefs.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            Prefs.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            Prefs.Clear();
            Save();
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        // The start builds the assets that Unity would load from asset files, and registers them here.
        public static void Register(string path, Func<Object> build) => assets[path] = Engine.BuildAsset(build);

        // Registered assets, or the files under the program's Resources folder (any extension) as TextAssets; missing art is null.
        public static T Load<T>(string path) where T : Object
        {
            if (assets.TryGetValue(path, out var asset)) return asset as T;
            var folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            var file = typeof(T) == typeof(TextAsset) && Directory.Exists(folder)
                ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault()
                : null;
            return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } as T;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var found = Engine.objects.SelectMany(o => o.components).Cast<Object>().Concat(assets.Values).Where(type.IsInstanceOfType).ToArray();
            var result = Array.CreateInstance(type, found.Length);
            Array.Copy(found, result, found.Length);
            return (Object[])result;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class Sprite : Object
    {
    }

    public class Font : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public int sortingOrder;
    }

    public class PolygonCollider2D : Behaviour
    {
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Play always returns true, and isPlaying stays set until Stop. In Unity, Play returns
        /// false when there is nothing to play, and isPlaying clears when the clip ends.
        /// </summary>
        public bool Play() => isPlaying = true;
        public bool Play(string animation) => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    // A blank curve has no keys, so it evaluates to 0.
    [Serializable]
    public class AnimationCurve
    {
        public float Evaluate(float time) => 0;
    }

    // No sound goes out: a source only knows its clip and whether it plays.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays set until Stop, even without loop; in Unity it clears when a non-looping
        /// clip finishes.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>
        /// Any Camera found is returned here, whereas Unity returns an enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // This treats the camera as orthographic and unrotated; Unity also handles perspective
            // cameras and rotation.
            var unitsPerPixel = orthographicSize * 2 / Screen.height;
            var center = transform.position;
            return new Vector3(center.x + (position.x - Screen.width / 2f) * unitsPerPixel,
                center.y + (position.y - Screen.height / 2f) * unitsPerPixel, center.z + position.z);
        }
    }

    public sealed class Coroutine
    {
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
