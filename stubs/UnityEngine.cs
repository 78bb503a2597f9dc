// Stand-in for Unity's UnityEngine API, not Unity itself: only the members that src/ calls, and what
// example/ needs to play the editor. Nothing is rendered; GUI calls print lines through GUIScreen.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Equality in this stub is plain reference equality. Unity's Object overloads == so that a
    /// destroyed object also compares equal to null.
    /// </summary>
    public class Object
    {
        public string name { get; set; }
    }

    public class ScriptableObject : Object { }

    public class MonoBehaviour : Object { }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public override string ToString() => GUIScreen.Join(x, y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public override string ToString() => GUIScreen.Join(x, y, z);
    }

    public struct Vector4
    {
        public float x, y, z, w;
        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public override string ToString() => GUIScreen.Join(x, y, z, w);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1, 1);
    }

    public struct Rect
    {
        public float width;
    }

    public static class Mathf
    {
        public static float Ceil(float f) => MathF.Ceiling(f);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine("[Log] " + message);
        public static void LogWarning(object message) => Console.WriteLine("[Warning] " + message);
        public static void LogError(object message) => Console.WriteLine("[Error] " + message);
    }

    public static class Application
    {
        /// <summary>
        /// This is always false in this stub. Unity gives true in Play mode.
        /// </summary>
        public static bool isPlaying => false;
    }

    public class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }

    public enum FontStyle { Bold = 1 }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public int fontSize;
        public FontStyle fontStyle;
        public GUIStyleState normal = new GUIStyleState();
    }

    public class GUILayoutOption { }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) => new GUILayoutOption();
        public static bool Button(string text, params GUILayoutOption[] options) => GUIScreen.Control("Button", text, false);
    }

    /// <summary>Holds the render queue, keywords and property values of one material.</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, Vector4> _values = new Dictionary<string, Vector4>();
        public int renderQueue { get; set; }
        public string[] shaderKeywords { get; set; } = new string[0];
        public void EnableKeyword(string keyword) => shaderKeywords = shaderKeywords.Append(keyword).Distinct().ToArray();
        public void DisableKeyword(string keyword) => shaderKeywords = shaderKeywords.Where(k => k != keyword).ToArray();
        public Vector4 GetVector(string name) => _values.TryGetValue(name, out var value) ? value : default;
        public void SetVector(string name, Vector4 value) => _values[name] = value;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines, int maxLines) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum RenderQueue { Geometry = 2000, AlphaTest = 2450, Transparent = 3000 }

    public enum CompareFunction { LessEqual = 4 }

    public enum BlendMode { Zero = 0, One = 1, SrcAlpha = 5, OneMinusDstAlpha = 8, OneMinusSrcAlpha = 10 }
}
