// Stand-ins for Unity's engine services and components: the clock, the screen, the camera
// projection, sphere colliders, saved settings, resources, immediate-mode labels, and the devices
// (sound, vibration, links), which keep what happened in DeviceLog instead of doing it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// This value is fixed at 0.02 and has no setter, unlike Unity, where fixedDeltaTime can be
        /// assigned.
        /// </summary>
        public static float fixedDeltaTime { get { return 0.02f; } }
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
    }

    /// <summary>
    /// What the devices were asked to do, oldest first.
    /// </summary>
    public static class DeviceLog
    {
        public static readonly List<string> Entries = new List<string>();
        public static void Add(string entry) { Entries.Add(entry); }
    }

    public class Collider : Component
    {
        /// <summary>
        /// Here radius sits on Collider itself, so every collider acts as a sphere; in Unity only
        /// SphereCollider has a radius.
        /// </summary>
        public bool enabled = true;
        public float radius = 0.5f;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        public static Camera main
        {
            get
            {
                foreach (var c in Engine.cameras)
                {
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }

        /// <summary>
        /// A plain perspective projection: pixels from the bottom left, z the depth.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float focal = Screen.height / 2f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            return new Vector3(Screen.width / 2f + p.x / p.z * focal, Screen.height / 2f + p.y / p.z * focal, p.z);
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// No camera stands for an overlay canvas, where world is screen.
        /// </summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? worldPoint : cam.WorldToScreenPoint(worldPoint);
        }
    }

    public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }

    public static class Application
    {
        /// <summary>
        /// Always LinuxPlayer here, whatever the host is, unlike Unity, which reports the platform
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static void OpenURL(string url) { DeviceLog.Add("open " + url); }
    }

    public static class Handheld
    {
        public static void Vibrate() { DeviceLog.Add("vibrate"); }
    }

    public static class Debug
    {
        public static void LogError(object message) { Console.Error.WriteLine("error: " + message); }
        /// <summary>Draws nothing: there is no renderer.</summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    /// <summary>
    /// Settings kept in a JSON file, so they survive a restart; FilePath may be pointed elsewhere.
    /// </summary>
    public static class PlayerPrefs
    {
        public static string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity3d", "PlayerPrefs.json");
        static Dictionary<string, string> values;
        static string loadedFrom;

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out var v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out var v) ? v : defaultValue;
        }

        public static void SetString(string key, string value) { Set(key, value); }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        static void Set(string key, string value)
        {
            Values[key] = value;
            // Every set writes the whole file at once, unlike Unity, which writes to disk on quit
            // or on PlayerPrefs.Save.
            Save();
        }

        static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    /// <summary>
    /// Loads text resources from the Resources folder beside the program.
    /// </summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            // Only TextAsset loads, from a .txt file; any other type gives null, unlike Unity,
            // which loads every asset type from Resources.
            if (typeof(T) != typeof(TextAsset) || !File.Exists(file)) return null;
            return (T)(Object)new TextAsset { name = path, text = File.ReadAllText(file) };
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool mute;
        /// <summary>
        /// isPlaying stays true after Play until Stop is called, even for a clip that does not
        /// loop, unlike Unity, where it turns false when the clip ends.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Played(clip);
        }

        public void Stop() { isPlaying = false; }

        public void PlayOneShot(AudioClip oneShot) { Played(oneShot); }

        void Played(AudioClip c)
        {
            DeviceLog.Add("sound " + (c == null ? "none" : c.name) + (mute ? " (muted)" : ""));
        }
    }

    public class Animator : Behaviour
    {
    }

    public class Material : Object
    {
    }

    public class Texture2D : Object
    {
    }

    public class Font : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public class TrailRenderer : Component
    {
        public int sortingOrder;
        public int positionCount;
        public void Clear() { positionCount = 0; }
    }

    public class ParticleSystem : Component
    {
        float shapeRadius = 1;

        public ShapeModule shape { get { return new ShapeModule(this); } }

        public struct ShapeModule
        {
            readonly ParticleSystem system;
            internal ShapeModule(ParticleSystem system) { this.system = system; }
            public float radius { get { return system.shapeRadius; } set { system.shapeRadius = value; } }
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
    }

    public class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyle
    {
        public Font font;
        public int fontSize;

        /// <summary>
        /// An estimate: half the font size a character, 1.2 times it high.
        /// </summary>
        public Vector2 CalcSize(GUIContent content)
        {
            int size = fontSize > 0 ? fontSize : 13;
            return new Vector2(content.text.Length * size * 0.5f, size * 1.2f);
        }
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle();
    }

    /// <summary>
    /// Keeps the labels drawn in the last OnGUI pass instead of drawing them.
    /// </summary>
    public static class GUI
    {
        public static Color color = Color.white;
        public static GUISkin skin = new GUISkin();
        public static readonly List<(Rect position, string text, Color color)> labels = new List<(Rect, string, Color)>();

        public static void Label(Rect position, string text) { labels.Add((position, text, color)); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }
}
