// Stand-in for the Unity engine: values, maths, time, input, rendering settings, sound and animation as console lines.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        public override string ToString() { return FormattableString.Invariant($"({x:0.00}, {y:0.00}, {z:0.00})"); }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1f, 1f, 1f); } }

        public static Color Lerp(Color x, Color y, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
        }

        public override string ToString() { return FormattableString.Invariant($"({r:0.00}, {g:0.00}, {b:0.00}, {a:0.00})"); }
    }

    public static class Mathf
    {
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static float Clamp01(float f) { return Math.Clamp(f, 0f, 1f); }

        public static float MoveTowards(float current, float target, float maxDelta)
        {
            return Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
        }
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static void InitState(int seed) { random = new System.Random(seed); }
        public static int Range(int min, int max) { return random.Next(min, max); }
    }

    public static class Debug
    {
        /// <summary>
        /// Unity logs the word Null for a null message, but this stub calls ToString on it, which
        /// throws NullReferenceException.
        /// </summary>
        public static void Log(object message) { Engine.Print(message.ToString()); }
    }

    public enum KeyCode { Backspace, Escape }

    public static class Input
    {
        internal static KeyCode? pressed;
        public static bool GetKeyDown(KeyCode key) { return pressed == key; }
    }

    public static class Time
    {
        /// <summary>
        /// This is fixed at a tenth of a second here, while in Unity deltaTime is measured each
        /// frame and varies.
        /// </summary>
        public static float deltaTime { get { return 0.1f; } }
        public static float time { get { return Engine.frameCount * deltaTime; } }
    }

    public static class RenderSettings
    {
        static float density;
        static Color colour;

        public static float fogDensity
        {
            get { return density; }
            set { if (density != value) Engine.Print(FormattableString.Invariant($"fog density {value:0.000}")); density = value; }
        }

        public static Color fogColor
        {
            get { return colour; }
            set { if (!colour.Equals(value)) Engine.Print("fog colour " + value); colour = value; }
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public void PlayOneShot(AudioClip sound) { Engine.Print(gameObject.name + " plays sound " + sound.name); }
        public void Play() { Engine.Print(gameObject.name + " plays music " + clip.name); }
        /// <summary>
        /// The body is empty here, while Unity's Stop halts the playing clip.
        /// </summary>
        public void Stop() { }
    }

    public class Animator : Component
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value)
        {
            if (bools.GetValueOrDefault(name) != value)
                Engine.Print(gameObject.name + " animator " + name + (value ? " on" : " off"));
            bools[name] = value;
        }

        public void SetTrigger(string name) { Engine.Print(gameObject.name + " animator trigger " + name); }
    }

    public class Canvas : Component { }

    public class Collider : Component { }

    public class Collision
    {
        public GameObject gameObject;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class SerializeField : Attribute { }
}
