// Stands in for the Unity engine: values, input, physics, audio, saved data and the log.
// Only what src/ calls and what example/ needs to do the engine's part.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1, 1);

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Math.Clamp(t, 0, 1);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine($"Warning: {message}");
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    /// <summary>
    /// Only these three keys exist here, unlike Unity's full KeyCode. Any other key name fails to
    /// parse.
    /// </summary>
    public enum KeyCode { X = 120, Z = 122, Mouse0 = 323 }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    /// <summary>Keys and buttons pressed by the engine's part are down for the next frame only.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; set; }
        public static void Press(KeyCode key) => pressed.Add(key);
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
        public static bool GetMouseButtonDown(int button) => pressed.Contains(KeyCode.Mouse0 + button);
        internal static void Reset() => pressed.Clear();
    }

    /// <summary>An orthographic camera with one world unit a screen pixel.</summary>
    public class Camera : Component
    {
        public static Camera main => Engine.Live<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

        public Ray ScreenPointToRay(Vector3 position) => new Ray(new Vector3(position.x, position.y, transform.position.z), new Vector3(0, 0, 1));
    }

    /// <summary>A box collider centred on its object.</summary>
    public class Collider2D : Component
    {
        public Vector2 size;
        public bool isTrigger;

        internal bool Overlaps(Vector2 centre, Vector2 otherSize)
        {
            return Math.Abs(transform.position.x - centre.x) * 2 < size.x + otherSize.x && Math.Abs(transform.position.y - centre.y) * 2 < size.y + otherSize.y;
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        // A ray from the camera meets whatever lies under its origin; the newest object is on top.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            return new RaycastHit2D { collider = Engine.Live<Collider2D>().LastOrDefault(c => c.Overlaps(origin, new Vector2(0, 0))) };
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine($"Music started: {clip?.name}");
        }

        public void Stop()
        {
            isPlaying = false;
            Console.WriteLine($"Music stopped: {clip?.name}");
        }

        public void PlayOneShot(AudioClip clip) => Console.WriteLine($"Sound played: {clip?.name} (volume {volume})");
    }

    /// <summary>One looping animation clip whose last key holds an animation event.</summary>
    public class Animator : Component
    {
        public float clipLength;
        public string clipEndEvent;
        float time;

        void Update()
        {
            time += Time.deltaTime;
            if(time >= clipLength)
            {
                time -= clipLength;
                Engine.Send(gameObject, clipEndEvent);
            }
        }
    }

    public static class Application
    {
        static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Slime Game");

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(path);
                return path;
            }
            // This setter lets the path be changed. Unity's persistentDataPath is read-only.
            set => path = value;
        }
    }

    /// <summary>Kept in a file under Application.persistentDataPath, written at each change.</summary>
    public static class PlayerPrefs
    {
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, float> Load() => File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, float>>(File.ReadAllText(FilePath)) : new Dictionary<string, float>();
        public static bool HasKey(string key) => Load().ContainsKey(key);
        public static float GetFloat(string key) => Load().GetValueOrDefault(key);

        public static void SetFloat(string key, float value)
        {
            Dictionary<string, float> prefs = Load();
            prefs[key] = value;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        /// <summary>
        /// System.Text.Json writes public fields and public properties but skips private
        /// [SerializeField] fields. Unity's JsonUtility writes public and [SerializeField] fields
        /// and no properties.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }
}
