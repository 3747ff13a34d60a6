// Stand-in for the Unity engine: logging, maths types, PlayerPrefs, device info, resources, audio and WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Debug
    {
        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }
    }

    public static class Random
    {
        private static readonly System.Random _random = new System.Random();

        public static int Range(int min, int max)
        {
            return max <= min ? min : _random.Next(min, max);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color black { get { return new Color(0, 0, 0, 1); } }
        public static Color red { get { return new Color(1, 0, 0, 1); } }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    // Values live in PlayerPrefs.json under Application.persistentDataPath; every change is written at once.
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
            public string Device { get; set; }
        }

        private static Store _store;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static Store Data
        {
            get
            {
                if (_store == null)
                {
                    _store = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
                }
                return _store;
            }
        }

        internal static void Unload()
        {
            _store = null;
        }

        internal static string Device
        {
            get
            {
                if (Data.Device == null)
                {
                    // Unity takes this id from the device itself, but here it is a random GUID
                    // written as 32 hex digits on first read, so a new data folder gives a new id.
                    Data.Device = Guid.NewGuid().ToString("N");
                    Save();
                }
                return Data.Device;
            }
        }

        public static bool HasKey(string key)
        {
            return Data.Ints.ContainsKey(key) || Data.Strings.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Data.Ints.Remove(key);
            Data.Strings.Remove(key);
            Save();
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            int value;
            return Data.Ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Data.Strings.Remove(key);
            Data.Ints[key] = value;
            Save();
        }

        public static string GetString(string key)
        {
            string value;
            return Data.Strings.TryGetValue(key, out value) ? value : "";
        }

        public static void SetString(string key, string value)
        {
            Data.Ints.Remove(key);
            Data.Strings[key] = value;
            Save();
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
        }
    }

    public static class SystemInfo
    {
        // Made once per data folder and kept in the PlayerPrefs file.
        public static string deviceUniqueIdentifier
        {
            get { return PlayerPrefs.Device; }
        }
    }

    public static class Network
    {
        public static NetworkPlayer player
        {
            get { return new NetworkPlayer(); }
        }
    }

    public struct NetworkPlayer
    {
        public string ipAddress
        {
            // This stub gives a fixed loopback address, where Unity reports the machine's own
            // network address.
            get { return "127.0.0.1"; }
        }
    }

    public static class Resources
    {
        // "<path>.json" beside the program is a TextAsset; anything else (a prefab) is a blank object
        // outside the scene.
        public static Object Load(string path)
        {
            // Only a .json file is looked for here, while Unity also loads a TextAsset from .txt,
            // .bytes and its other text extensions (the path is given without extension in both).
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (File.Exists(file))
            {
                return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            // Unity gives null for a path that names no asset, but here such a path still yields a
            // fresh object, so a caller's null check after Load never fires.
            GameObject o = new GameObject(Path.GetFileName(path));
            Host.RemoveRoot(o);
            // a row of the list it goes into: blank, one unit high
            o.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 1);
            return o;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    // Plays nothing: a clip ends at once.
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1;

        public bool playOnAwake { get; set; }

        public bool isPlaying
        {
            get { return false; }
        }

        public void Play()
        {
        }

        public void Stop()
        {
        }
    }

    // Fetches with HttpClient (so the http_proxy setting applies); a coroutine that yields it waits until done.
    public class WWW
    {
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        private volatile bool _done;

        public WWW(string url)
        {
            Task.Run(() => Fetch(url));
        }

        private async Task Fetch(string url)
        {
            try
            {
                HttpResponseMessage r = await _client.GetAsync(url);
                text = await r.Content.ReadAsStringAsync();
                if (!r.IsSuccessStatusCode)
                {
                    error = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            _done = true;
        }

        public bool isDone
        {
            get { return _done; }
        }

        public string error { get; private set; }

        public string text { get; private set; } = "";

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }
    }
}
