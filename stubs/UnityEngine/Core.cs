// Stand-in for the Unity engine (not Unity's code): time, input, logging, math, saved preferences,
// the application and plain audio, as far as the game's scripts use them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; internal set; }
        public static float time => (float)Player.Now;
    }

    public enum KeyCode
    {
        Space,
        E,
        A,
        Escape,
        Mouse0
    }

    /// <summary>
    /// Reads the keys that the host put down for this frame (Player.Keys).
    /// </summary>
    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Player.Keys.Contains(key);

        /// <summary>
        /// Only button 0 can ever read as down in this stub, unlike Unity, where buttons 1 and 2
        /// report the right and middle mouse buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && Player.Keys.Contains(KeyCode.Mouse0);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine("[Warning] " + message);

        public static void LogError(object message) => Console.WriteLine("[Error] " + message);
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0f, 1f);

        public static float MoveTowards(float current, float target, float maxDelta) =>
            Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;

        public static float Sin(float f) => (float)Math.Sin(f);

        public static float Max(float a, float b) => Math.Max(a, b);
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

    public struct Vector4
    {
        public float x, y, z, w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }

    public struct Color
    {
        public float r, g, b, a;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    public class ScriptableObject : Object
    {
    }

    /// <summary>
    /// Kept in a small text file, one "key=value" a line. FilePath says where; it starts from the
    /// environment variable PLAYERPREFS_FILE, else PlayerPrefs.txt in the working folder.
    /// </summary>
    public static class PlayerPrefs
    {
        public static string FilePath = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "PlayerPrefs.txt";

        private static Dictionary<string, string> values;
        private static string loadedFrom;

        private static Dictionary<string, string> Values
        {
            get
            {
                // パスが変わったら読み直す
                if (loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath)
                        ? File.ReadAllLines(FilePath).Select(l => l.Split('=', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1])
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) =>
            Values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;

        public static void SetInt(string key, int value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);

        public static void SetFloat(string key, float value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key) => Values.Remove(key);

        /// <summary>
        /// Nothing reaches the file except through this call, so unsaved values are lost at exit in
        /// this stub, whereas Unity also writes preferences to disk when the application quits.
        /// </summary>
        public static void Save() => File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value));
    }

    public static class Application
    {
        public static event Action quitting;

        /// <summary>
        /// Ends the player: the host stops on the quitting event.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("アプリケーションを終了します");
            quitting?.Invoke();
        }
    }

    /// <summary>
    /// A named placeholder for a sound.
    /// </summary>
    public class AudioClip : Object
    {
    }

    /// <summary>
    /// Plays nothing: each call prints a line naming the clip.
    /// </summary>
    public class AudioSource : Component
    {
        private AudioClip lastClip;

        public float volume { get; set; } = 1f;

        public void PlayOneShot(AudioClip clip)
        {
            lastClip = clip;
            Console.WriteLine($"[Audio] {name}: PlayOneShot {clip.name}");
        }

        public void Stop() => Console.WriteLine($"[Audio] {name}: Stop {lastClip?.name}");
    }
}
