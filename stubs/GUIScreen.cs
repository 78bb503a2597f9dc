// Stand-in for the screen and input of Unity's immediate-mode GUI, not part of Unity's API: every control
// prints one numbered line as it is drawn, and the frame's action (set by example/) reaches the control
// that it names by label or by number.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEditor;

namespace UnityEngine
{
    public static class GUIScreen
    {
        private static int _count;
        private static string _name;
        private static string _typed;
        private static bool _taken;
        private static readonly Stack<bool> _changeChecks = new Stack<bool>();

        /// <summary>Starts a frame; ACTION is NAME (a click) or NAME=VALUE (typed), or null for none.</summary>
        public static void BeginFrame(int number, string action)
        {
            _count = 0;
            _taken = action == null;
            _changeChecks.Clear();
            int equals = action?.IndexOf('=') ?? -1;
            _name = equals < 0 ? action : action.Substring(0, equals);
            _typed = equals < 0 ? null : action.Substring(equals + 1);
            Console.WriteLine($"== frame {number}: {action ?? "(no action)"}");
        }

        public static void EndFrame()
        {
            if (!_taken)
                Console.WriteLine($"(no control \"{_name}\" in this frame)");
            if (EditorGUIUtility.labelWidth != 150 || EditorGUIUtility.fieldWidth != 50)
                Console.WriteLine($"(the frame left labelWidth {Show(EditorGUIUtility.labelWidth)}, fieldWidth {Show(EditorGUIUtility.fieldWidth)})");
        }

        /// <summary>
        /// Draws one control: a bool control (button, foldout) flips on a click, any other takes a typed
        /// value; HOLD keeps the result in range. A changed value is seen by the open change checks.
        /// </summary>
        public static T Control<T>(string kind, string label, T value, Func<T, T> hold = null)
        {
            int number = ++_count;
            T result = value;
            bool click = typeof(T) == typeof(bool);
            if (!_taken && (_name == label || _name == "#" + number) && click == (_typed == null))
            {
                _taken = true;
                result = click ? (T)(object)!(bool)(object)value : (T)Parse(_typed, typeof(T));
            }
            if (hold != null)
                result = hold(result);
            if (!Equals(result, value))
                MarkChanged();
            Say(number, kind, label, kind == "Button" ? null : EditorGUI.showMixedValue ? "—" : Show(result));
            return result;
        }

        /// <summary>A line that takes no input: a label, a help box, a field shown with its value.</summary>
        public static void Say(string kind, string label, string value = null) => Say(++_count, kind, label, value);

        private static void Say(int number, string kind, string label, string value) =>
            Console.WriteLine($"{number} {kind} \"{label}\"" + (value == null ? "" : " = " + value));

        public static void BeginChangeCheck() => _changeChecks.Push(false);

        public static bool EndChangeCheck()
        {
            bool changed = _changeChecks.Pop();
            if (changed)
                MarkChanged();
            return changed;
        }

        private static void MarkChanged()
        {
            if (_changeChecks.Count > 0)
            {
                _changeChecks.Pop();
                _changeChecks.Push(true);
            }
        }

        public static string Show(object value) => value switch
        {
            null => "None",
            string text => "\"" + text + "\"",
            Object asset => AssetDatabase.GetAssetPath(asset) is { Length: > 0 } path ? path : asset.name,
            Array array => "[" + string.Join(", ", array.Cast<object>().Select(Show)) + "]",
            IFormattable number => number.ToString(null, CultureInfo.InvariantCulture),
            _ => value.ToString()
        };

        public static string Join(params float[] values) => string.Join(",", values.Select(v => Show(v)));

        private static object Parse(string text, Type type)
        {
            if (type == typeof(string))
                return text;
            float[] f = text.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            if (type == typeof(Vector2))
                return new Vector2(f[0], f[1]);
            if (type == typeof(Vector3))
                return new Vector3(f[0], f[1], f[2]);
            if (type == typeof(Vector4))
                return new Vector4(f[0], f[1], f[2], f[3]);
            return Convert.ChangeType(f[0], type, CultureInfo.InvariantCulture);
        }
    }
}
