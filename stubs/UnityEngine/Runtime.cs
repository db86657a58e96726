// Stand-in for the engine's services: Time, Input, Application, Screen, PlayerPrefs, Resources,
// Debug, audio and the plain rendering components.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        static double now;
        public static float timeScale = 1f;
        /// <summary>
        /// Each frame lasts a fixed 1/targetFrameRate seconds, or 1/30 when no rate is set, unlike
        /// Unity, where deltaTime is the measured length of the last frame.
        /// </summary>
        static float FrameSeconds => 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
        public static float deltaTime => FrameSeconds * timeScale;
        public static float unscaledDeltaTime => FrameSeconds;
        public static float time => (float)now;
        public static int frameCount => (int)Engine.Frame;
        internal static void Advance() => now += deltaTime;
        internal static void Reset() { now = 0; timeScale = 1f; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
        public Touch(int fingerId, Vector2 position, TouchPhase phase) { this.fingerId = fingerId; this.position = position; this.phase = phase; }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9
    }

    public static class Input
    {
        internal static Touch[] touches = new Touch[0];
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), heldNow = new HashSet<KeyCode>(), heldBefore = new HashSet<KeyCode>();
        static float horizontal, vertical;

        internal static void SetHeld(IEnumerable<KeyCode> keys) => held = new HashSet<KeyCode>(keys);
        internal static void Reset() { touches = new Touch[0]; held.Clear(); heldNow.Clear(); heldBefore.Clear(); horizontal = vertical = 0; }

        internal static void BeginFrame()
        {
            heldBefore = heldNow;
            heldNow = new HashSet<KeyCode>(held);
            horizontal = Axis(horizontal, KeyCode.RightArrow, KeyCode.LeftArrow);
            vertical = Axis(vertical, KeyCode.UpArrow, KeyCode.DownArrow);
        }

        /// <summary>Moves toward the keys' target at 3 units a second, snapping to 0 on reversal.</summary>
        static float Axis(float v, KeyCode plus, KeyCode minus)
        {
            float target = (heldNow.Contains(plus) ? 1 : 0) - (heldNow.Contains(minus) ? 1 : 0);
            if (target != 0 && Math.Sign(target) != Math.Sign(v) && v != 0) v = 0;
            float step = 3f * Time.unscaledDeltaTime;
            return Math.Abs(target - v) <= step ? target : v + Math.Sign(target - v) * step;
        }

        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetKey(KeyCode key) => heldNow.Contains(key);
        public static bool GetKeyDown(KeyCode key) => heldNow.Contains(key) && !heldBefore.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !heldNow.Contains(key) && heldBefore.Contains(key);
        /// <summary>A single touch ending counts as the left button's release, as touches drive the mouse.</summary>
        public static bool GetMouseButtonUp(int button) => button == 0 && touches.Length == 1 && touches[0].phase == TouchPhase.Ended;
        public static bool GetMouseButtonDown(int button) => button == 0 && touches.Length == 1 && touches[0].phase == TouchPhase.Began;
        /// <summary>
        /// Only the arrow keys move the two axes and any other name gives 0, unlike Unity, which
        /// throws for an axis not set up in its input settings.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Horizontal" ? horizontal : axisName == "Vertical" ? vertical : 0f;
        /// <summary>
        /// Only Exit is known, held on the Q key; any other name gives false, where Unity throws
        /// for a button not set up.
        /// </summary>
        public static bool GetButton(string buttonName) => buttonName == "Exit" && heldNow.Contains(KeyCode.Q);
    }

    public enum RuntimePlatform { OSXEditor, WindowsEditor, IPhonePlayer, Android }
    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }
    public static class QualitySettings { public static int vSyncCount; }
    public static class Handheld { public static void StartActivityIndicator() { } }
    public static class SystemInfo { public static string deviceUniqueIdentifier => "device-" + Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant(); }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 pixels and 160 dpi, unlike Unity, which reports the real display.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
        public static float dpi => 160f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static int loadedLevel => Engine.SceneIndex;
        public static string loadedLevelName => Engine.SceneName;
        public static readonly List<string> openedURLs = new List<string>();
        public static void LoadLevel(string name) => Engine.RequestScene(name);
        public static void LoadLevel(int index) => Engine.RequestScene(Engine.SceneAt(index) ?? "#" + index);
        public static void Quit() => Engine.QuitRequested = true;
        public static void OpenURL(string url) { openedURLs.Add(url); Engine.Output("OpenURL: " + url); }
    }

    /// <summary>Settings kept in a file (Path, set by the host), so they survive a restart.</summary>
    public static class PlayerPrefs
    {
        public static string Path;
        static Dictionary<string, JsonElement> data;

        static Dictionary<string, JsonElement> Data
        {
            get
            {
                if (data != null) return data;
                data = new Dictionary<string, JsonElement>();
                if (Path != null && File.Exists(Path) && new FileInfo(Path).Length > 0)
                    data = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(Path)) ?? data;
                return data;
            }
        }

        /// <summary>Forgets what was read, so the next access reads the file again.</summary>
        public static void Reload() => data = null;

        static void Set(string key, object value)
        {
            Data[key] = JsonSerializer.SerializeToElement(value);
            // The file is rewritten at every set, where Unity writes prefs to disk on Save or when
            // the application quits.
            Save();
        }
        public static void Save() { if (Path != null) File.WriteAllText(Path, JsonSerializer.Serialize(Data)); }

        public static void SetString(string key, string value) => Set(key, value);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, new Dictionary<string, double> { ["float"] = value });
        public static string GetString(string key, string defaultValue = "") =>
            Data.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) =>
            Data.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out var i) ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) =>
            Data.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.Object ? (float)e.GetProperty("float").GetDouble() : defaultValue;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) { Data.Remove(key); Save(); }
        public static void DeleteAll() { Data.Clear(); Save(); }
    }

    public class TextAsset : Object { public string text; }
    public class AudioClip : Object { }
    public class Texture : Object { }

    /// <summary>Registered prefabs by path, else files under Resources/ beside the assembly.</summary>
    public static class Resources
    {
        public static string Folder = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, Object> files = new Dictionary<string, Object>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object found = Engine.prefabs.TryGetValue(path, out var p) ? p : LoadFile(path);
            return found != null && systemTypeInstance.IsInstanceOfType(found) ? found : null;
        }

        static Object LoadFile(string path)
        {
            if (files.TryGetValue(path, out var cached)) return cached;
            Object result = null;
            var basePath = System.IO.Path.Combine(Folder, path);
            // Only .csv and .txt files become text assets and a .wav an AudioClip with no data,
            // where Unity also imports other text and audio formats.
            foreach (var ext in new[] { ".csv", ".txt" })
                if (File.Exists(basePath + ext)) result = new TextAsset { name = System.IO.Path.GetFileName(path), text = File.ReadAllText(basePath + ext) };
            if (File.Exists(basePath + ".wav")) result = new AudioClip { name = System.IO.Path.GetFileName(path) };
            return files[path] = result;
        }

        public static void UnloadUnusedAssets() { }
    }

    public static class Debug
    {
        public static readonly List<string> Errors = new List<string>();
        public static void Log(object message) => Engine.Output("Log: " + message);
        public static void LogWarning(object message) => Engine.Output("Warning: " + message);
        public static void LogError(object message) { Errors.Add(message + ""); Engine.Output("Error: " + message); }
        public static void LogException(Exception e) => LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public class Material
    {
        public Color color = Color.white;
        public Material() { }
        public Material(Material source) { color = source.color; }
    }

    public class Renderer : Component
    {
        [SerializeField] bool enabledField = true;
        [SerializeField] Material materialField = new Material();
        public bool enabled { get => enabledField; set => enabledField = value; }
        public Material material { get => materialField; set => materialField = value; }
    }

    public class GUIText : Behaviour
    {
        public string text = "";
        [SerializeField] Material materialField = new Material();
        public Material material { get => materialField; set => materialField = value; }
    }

    public class LensFlare : Behaviour { public float brightness; }
    public class ParticleSystem : Component { public float playbackSpeed = 1f; }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic = true;

        /// <summary>Orthographic: from the camera's plane at the screen point, looking along +z.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float aspect = (float)Screen.width / Screen.height;
            var p = transform.position;
            float x = p.x + (position.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect;
            float y = p.y + (position.y / Screen.height - 0.5f) * 2f * orthographicSize;
            // The ray always runs along world +z from the camera's own z, ignoring rotation and
            // the orthographic flag, unlike Unity, which starts it at the near plane along the
            // camera's forward and casts a perspective ray when orthographic is false.
            return new Ray(new Vector3(x, y, p.z), Vector3.forward);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            float aspect = (float)Screen.width / Screen.height;
            var p = transform.position;
            return new Vector3(((world.x - p.x) / (2f * orthographicSize * aspect) + 0.5f) * Screen.width,
                ((world.y - p.y) / (2f * orthographicSize) + 0.5f) * Screen.height, world.z - p.z);
        }
    }

    /// <summary>The speaker: remembers what was played so a run can show it.</summary>
    public class AudioSource : Behaviour
    {
        public static readonly List<string> played = new List<string>();
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; played.Add("music " + (clip ? clip.name : "(none)")); }
        public void Stop() { isPlaying = false; }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { played.Add("sound " + (clip ? clip.name : "(none)")); }
    }
}
