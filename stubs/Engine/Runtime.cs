// Stand-in for Unity's runtime services the scripts call: Time, Debug, Random, Screen, SystemInfo,
// Handheld, PlayerPrefs (kept in a file), JsonUtility (System.Text.Json), Resources (files under
// Resources/), Sprite, AudioClip, AudioSource (prints what it plays), Animator, WaitForSeconds
// and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("ERROR: " + message);
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static void InitState(int seed) => random = new System.Random(seed);
        public static int Range(int min, int max) => min < max ? random.Next(min, max) : min;
        /// <summary>
        /// Unity's float Range can return max; here the draw uses NextDouble, which stays below 1.
        /// </summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
    }

    public static class SystemInfo
    {
        // Stable per machine; the DEVICE_ID environment variable, or the host, may set another.
        public static string deviceUniqueIdentifier = Environment.GetEnvironmentVariable("DEVICE_ID")
            ?? Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
    }

    public static class Handheld
    {
        public static void Vibrate() => Console.WriteLine("[vibrate]");
    }

    public static class PlayerPrefs
    {
        static string file = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.json";
        static Dictionary<string, string> data;

        /// <summary>The file the values are kept in; setting it reads that file afresh.</summary>
        public static string path
        {
            get => file;
            set { file = value; data = null; }
        }

        static Dictionary<string, string> Data => data ??= File.Exists(file)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
            : new Dictionary<string, string>();

        public static string GetString(string key) => Data.TryGetValue(key, out string value) ? value : "";

        public static void SetString(string key, string value)
        {
            Data[key] = value;
            // Writes the file on every change, whereas Unity keeps PlayerPrefs in memory until
            // PlayerPrefs.Save or quit.
            Save();
        }

        public static void DeleteAll()
        {
            Data.Clear();
            Save();
        }

        static void Save() => File.WriteAllText(file, JsonSerializer.Serialize(data));
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Unlike Unity's JsonUtility, this also writes public properties and skips private
        /// [SerializeField] fields.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static string ToJson(object obj) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public static class Resources
    {
        /// <summary>The asset in Resources/ beside the program (a .png sprite or a .wav clip), or null.</summary>
        public static T Load<T>(string path) where T : Object
        {
            bool sound = typeof(T) == typeof(AudioClip);
            if (!File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", path + (sound ? ".wav" : ".png")))) return null;
            Object asset = sound ? new AudioClip() : new Sprite();
            asset.name = Path.GetFileName(path);
            return (T)asset;
        }
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public void Play() => Console.WriteLine($"[sound] {gameObject.name} plays {clip?.name}");
        public void Pause() => Console.WriteLine($"[sound] {gameObject.name} pauses {clip?.name}");
        public void PlayOneShot(AudioClip sound) => Console.WriteLine($"[sound] {gameObject.name} plays {sound?.name} once");
    }

    /// <summary>A state the host describes: entered when its bool is set, it sends its event (a
    /// method name) when its length has passed and may then switch its object off.</summary>
    public class AnimatorState
    {
        public string parameter, name, animationEvent;
        public float length = 1;
        public bool switchOffAtEnd;
    }

    public struct AnimatorStateInfo
    {
        readonly string state;
        public float normalizedTime { get; }
        internal AnimatorStateInfo(string state, float normalizedTime) { this.state = state; this.normalizedTime = normalizedTime; }
        public bool IsName(string name) => state == name;
    }

    public class Animator : Behaviour
    {
        public List<AnimatorState> states = new List<AnimatorState>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        AnimatorState current;
        float timeInState;
        bool eventSent;

        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
            if (!value && current?.parameter == name) current = null;
            if (value && current == null && (current = states.FirstOrDefault(s => s.parameter == name)) != null)
            {
                timeInState = 0;
                eventSent = false;
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo(current?.name, current == null ? 0 : timeInState / current.length);

        internal void Tick(float deltaTime)
        {
            if (current == null) return;
            timeInState += deltaTime;
            if (eventSent || timeInState < current.length) return;
            eventSent = true;
            AnimatorState ended = current;
            if (ended.animationEvent != null) Engine.SendMessage(gameObject, ended.animationEvent);
            if (ended.switchOffAtEnd) gameObject.SetActive(false);
        }

        internal void ResetParameters()
        {
            bools.Clear();
            current = null;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }
}
