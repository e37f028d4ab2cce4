// Stand-in for the Unity engine: values, time, screen, input, application, resources, audio and the
// few other components the game's scripts call. Only what the scripts rely on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static Vector2 one { get { return new Vector2(1, 1); } }
        public static Vector2 operator -(Vector2 v) { return new Vector2(-v.x, -v.y); }
        /// <summary>
        /// Equality here is exact. Unity's Vector2 == treats vectors that differ by a tiny amount
        /// as equal.
        /// </summary>
        public static bool operator ==(Vector2 a, Vector2 b) { return a.x == b.x && a.y == b.y; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
        public override bool Equals(object other) { return other is Vector2 v && v == this; }
        public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode(); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }

        public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        public override string ToString() { return "(" + x + ", " + y + ")"; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Clamp01(float f) { return f < 0f ? 0f : f > 1f ? 1f : f; }

        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp01(t);
            t = -2f * t * t * t + 3f * t * t;
            return to * t + from * (1f - t);
        }
    }

    /// <summary>Game time: every frame adds a fixed step; there is no wall clock.</summary>
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height can be set here, and the "resize" command uses that. In Unity they are
        /// read-only, and the defaults here are fixed at 1920x1080.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static bool fullScreen { get; set; } = true;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    /// <summary>Buttons pressed for the next frame, buttons held, the scroll wheel and touches; the
    /// host sets them before a frame.</summary>
    public static class Input
    {
        static readonly HashSet<string> down = new HashSet<string>();
        static readonly HashSet<string> held = new HashSet<string>();
        static float scroll;
        static Touch[] currentTouches = new Touch[0];

        public static bool GetButtonDown(string buttonName) { return down.Contains(buttonName); }
        public static bool GetButton(string buttonName) { return down.Contains(buttonName) || held.Contains(buttonName); }
        /// <summary>
        /// Any axis other than the scroll wheel reads 0. Unity throws an ArgumentException for an
        /// axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) { return axisName == "Mouse ScrollWheel" ? scroll : 0f; }
        public static int touchCount { get { return currentTouches.Length; } }
        public static Touch[] touches { get { return currentTouches; } }

        public static void Press(string buttonName) { down.Add(buttonName); }
        public static void Hold(string buttonName, bool hold) { if (hold) held.Add(buttonName); else held.Remove(buttonName); }
        public static void Scroll(float delta) { scroll = delta; }
        public static void SetTouch(TouchPhase phase, Vector2 position) { currentTouches = new[] { new Touch { phase = phase, position = position } }; }

        internal static void EndFrame()
        {
            down.Clear();
            scroll = 0f;
            currentTouches = new Touch[0];
        }

        internal static void Clear()
        {
            EndFrame();
            held.Clear();
        }
    }

    public enum RuntimePlatform { WindowsPlayer, WindowsEditor, LinuxPlayer, OSXPlayer, Android, IPhonePlayer }

    public static class Application
    {
        /// <summary>
        /// Platform can be set here, while in Unity it is read-only. It starts as LinuxPlayer.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static bool isEditor { get; set; }
        public static string persistentDataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "persistent");
        /// <summary>
        /// Quit only raises a flag that the host loop reads; it does not end the process.
        /// </summary>
        public static void Quit() { Engine.quitRequested = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Sprite : Object { }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    /// <summary>Reads &lt;root&gt;/&lt;path&gt;.&lt;any extension&gt;: text as TextAsset, images as Sprite, WAV as
    /// AudioClip; the same file gives the same object.</summary>
    public static class Resources
    {
        public static string root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path, Type systemTypeInstance)
        {
            string directory = Path.Combine(root, Path.GetDirectoryName(path) ?? "");
            string name = Path.GetFileName(path);
            string file = Directory.Exists(directory) ? Directory.GetFiles(directory).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name) : null;
            if (file == null) return null;
            string key = systemTypeInstance.Name + ":" + file;
            Object asset;
            if (loaded.TryGetValue(key, out asset)) return asset;
            if (systemTypeInstance == typeof(TextAsset)) asset = new TextAsset { text = File.ReadAllText(file, Encoding.UTF8) };
            else if (systemTypeInstance == typeof(AudioClip)) asset = new AudioClip { length = wavLength(File.ReadAllBytes(file)) };
            else if (systemTypeInstance == typeof(Sprite)) asset = new Sprite();
            else return null;
            asset.name = name;
            loaded[key] = asset;
            return asset;
        }

        static float wavLength(byte[] wav)
        {
            int byteRate = BitConverter.ToInt32(wav, 28);
            for (int i = 12; i + 8 <= wav.Length; i += 8 + BitConverter.ToInt32(wav, i + 4))
            {
                if (Encoding.ASCII.GetString(wav, i, 4) == "data") return BitConverter.ToInt32(wav, i + 4) / (float)byteRate;
            }
            return 0f;
        }
    }

    /// <summary>isPlaying holds from Play (or PlayOneShot) until the clip's length has passed, or Stop;
    /// lastPlayed is the clip (or the one-shot) played last; volume is kept between 0 and 1.</summary>
    public class AudioSource : Component
    {
        public AudioClip clip;
        float level = 1f;
        float playingUntil = -1f;
        internal AudioClip lastPlayed;

        public float volume { get { return level; } set { level = Mathf.Clamp01(value); } }
        public bool isPlaying { get { return Time.time < playingUntil; } }
        public void Play() { playingUntil = clip == null ? -1f : Time.time + clip.length; lastPlayed = clip; }
        public void Stop() { playingUntil = -1f; }
        public void PlayOneShot(AudioClip oneShot) { if (oneShot != null) { playingUntil = Math.Max(playingUntil, Time.time + oneShot.length); lastPlayed = oneShot; } }
    }

    public class Animator : Component
    {
        readonly HashSet<int> triggers = new HashSet<int>();
        /// <summary>
        /// string.GetHashCode can differ between runs of .NET, while Unity's StringToHash gives a
        /// stable id.
        /// </summary>
        public static int StringToHash(string name) { return name.GetHashCode(); }
        public void SetTrigger(int id) { triggers.Add(id); }
        public bool GetBool(int id) { return triggers.Contains(id); }
    }

    public class Canvas : Component
    {
        public bool overrideSorting;
        public int sortingOrder;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    public class Camera : Component { }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public abstract class Collider2D : Component
    {
        public abstract bool OverlapPoint(Vector2 point);
    }

    /// <summary>A box of the given size around the object's position.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size;

        public override bool OverlapPoint(Vector2 point)
        {
            // The box ignores any offset, rotation and scale, which Unity's BoxCollider2D takes
            // into account.
            Vector3 centre = transform.position;
            return Math.Abs(point.x - centre.x) <= size.x / 2 && Math.Abs(point.y - centre.y) <= size.y / 2;
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>Canvases are drawn over the screen, so a screen point is a world point.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            return true;
        }
    }
}
