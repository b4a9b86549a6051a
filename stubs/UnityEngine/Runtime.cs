// Stand-in for the Unity engine's runtime services: Time, Screen, Input, Application, Debug,
// PlayerPrefs (kept in a file), Resources, SceneManager, TextAsset and textures, and WWW (a real HTTP GET).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>Scales deltas, the number of fixed steps, invokes and WaitForSeconds.</summary>
        public static float timeScale { get; set; } = 1f;

        internal static void Reset()
        {
            time = 0f; deltaTime = 0f; frameCount = 0; fixedDeltaTime = 0.02f; timeScale = 1f;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
    }

    public enum KeyCode { None, Escape, Alpha0, Alpha2 }

    public static class Input
    {
        static bool held, heldBefore;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonUp(int button) => button == 0 && heldBefore && !held;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        /// <summary>For the host: the touch for the next frame (screen pixels, origin bottom-left).</summary>
        public static void SetTouch(float x, float y, bool pressed)
        {
            mousePosition = new Vector3(x, y, 0f);
            held = pressed;
        }

        /// <summary>For the host: the key is down during the next frame.</summary>
        public static void PressKey(KeyCode key) => keysDown.Add(key);

        internal static void EndFrame()
        {
            heldBefore = held;
            keysDown.Clear();
        }
    }

    public enum RuntimePlatform { Android }

    public static class Application
    {
        /// <summary>The stand-in plays the phone.</summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static int targetFrameRate { get; set; }
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.quit = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.log(Convert.ToString(message));
        public static void LogError(object message)
        {
            Engine.errors.Add(Convert.ToString(message));
            Engine.log("ERROR " + message);
        }
        public static void LogException(Exception e) => LogError(e);
    }

    /// <summary>Settings and progress in a JSON file; <see cref="path"/> can be pointed elsewhere.</summary>
    public static class PlayerPrefs
    {
        static string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
        static Dictionary<string, JsonElement> values;

        public static string path
        {
            get => file;
            set { file = value; values = null; }
        }

        static Dictionary<string, JsonElement> Values => values ??= File.Exists(file)
            ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)) : new Dictionary<string, JsonElement>();

        static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            File.WriteAllText(file, JsonSerializer.Serialize(Values));
        }

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        public static void DeleteAll()
        {
            Values.Clear();
            File.Delete(file);
        }

        /// <summary>For the host: every key with its value.</summary>
        public static IEnumerable<string> Dump() => Values.OrderBy(p => p.Key).Select(p => p.Key + " = " + p.Value);
    }

    public static class Resources
    {
        /// <summary>A prefab that the host registered under that path, else Resources/&lt;path&gt;.txt beside
        /// the built game as a TextAsset; null when missing.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (Engine.prefabs.TryGetValue(path, out GameObject prefab) && systemTypeInstance.IsInstanceOfType(prefab)) return prefab;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            if (systemTypeInstance == typeof(TextAsset) && File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            return null;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public class Texture : Object { }

    public enum TextureFormat { RGB24 }

    public class Texture2D : Texture
    {
        public byte[] data;
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { }
        /// <summary>Nothing is drawn, so the pixels read are blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
    }

    /// <summary>A real HTTP GET, done when the object is made; a coroutine that yields it goes on next frame.</summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly byte[] bytes = new byte[0];

        public string text { get; } = "";
        public string error { get; }

        public WWW(string url)
        {
            try
            {
                HttpResponseMessage response = client.GetAsync(url).GetAwaiter().GetResult();
                bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                text = System.Text.Encoding.UTF8.GetString(bytes);
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e) { error = e.Message; }
        }

        public Texture2D texture => new Texture2D(2, 2, TextureFormat.RGB24, false) { data = bytes };
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the end of the frame: destroys what DontDestroyOnLoad does not keep, then builds the scene.</summary>
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
    }
}
