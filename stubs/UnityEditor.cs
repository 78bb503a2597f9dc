// Stand-in for Unity's UnityEditor and UnityEditorInternal API, not the Unity Editor: only the members
// that src/ calls, and what example/ needs to play the editor. Controls print through GUIScreen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CustomEditor : Attribute
    {
        public readonly Type inspectedType;
        public CustomEditor(Type inspectedType) { this.inspectedType = inspectedType; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class InitializeOnLoadAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MenuItem : Attribute
    {
        public readonly string menuItem;
        public MenuItem(string itemName) { menuItem = itemName; }
    }

    public class MonoScript : Object { }

    public enum MessageType { Warning = 2 }

    /// <summary>The types and methods of the loaded script assemblies: those built against this stand-in.</summary>
    public static class TypeCache
    {
        private static IEnumerable<Type> Scripts()
        {
            var stubs = typeof(TypeCache).Assembly;
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a == stubs || a.GetReferencedAssemblies().Any(r => r.Name == stubs.GetName().Name))
                .SelectMany(a => a.GetTypes());
        }

        public static IEnumerable<Type> GetTypesWithAttribute<T>() where T : Attribute =>
            Scripts().Where(t => t.IsDefined(typeof(T), false));

        public static IEnumerable<Type> GetTypesDerivedFrom<T>() =>
            Scripts().Where(t => t != typeof(T) && typeof(T).IsAssignableFrom(t));

        public static IEnumerable<MethodInfo> GetMethodsWithAttribute<T>() where T : Attribute =>
            Scripts().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(m => m.IsDefined(typeof(T), false));
    }

    public static class EditorApplication
    {
        public delegate void CallbackFunction();

        public static CallbackFunction delayCall;

        public static event Action projectChanged;

        internal static void RaiseProjectChanged() => projectChanged?.Invoke();

        public static bool ExecuteMenuItem(string menuItemPath)
        {
            var method = TypeCache.GetMethodsWithAttribute<MenuItem>()
                .FirstOrDefault(m => m.GetCustomAttribute<MenuItem>().menuItem == menuItemPath);
            if (method == null)
            {
                Debug.LogError($"ExecuteMenuItem failed because there is no menu named '{menuItemPath}'");
                return false;
            }
            method.Invoke(null, null);
            return true;
        }
    }

    public static class EditorUtility
    {
        /// <summary>
        /// This does nothing in this stub, while Unity marks the object as changed so that it gets
        /// saved.
        /// </summary>
        public static void SetDirty(Object target) { }
    }

    public static class EditorStyles
    {
        public static GUIStyle boldLabel { get; } = new GUIStyle { fontStyle = FontStyle.Bold };
    }

    public static class EditorGUIUtility
    {
        public static float labelWidth { get; set; } = 150;
        public static float fieldWidth { get; set; } = 50;
    }

    public static class EditorGUI
    {
        public static bool showMixedValue;

        public static void BeginChangeCheck() => GUIScreen.BeginChangeCheck();

        public static bool EndChangeCheck() => GUIScreen.EndChangeCheck();

        public static Vector2 Vector2Field(Rect position, GUIContent label, Vector2 value) =>
            GUIScreen.Control("Vector2Field", label.text, value);

        public static Vector3 Vector3Field(Rect position, GUIContent label, Vector3 value) =>
            GUIScreen.Control("Vector3Field", label.text, value);

        /// <summary>Keeps minLimit &lt;= minValue &lt;= maxValue &lt;= maxLimit.</summary>
        public static void MinMaxSlider(Rect position, string label, ref float minValue, ref float maxValue, float minLimit, float maxLimit)
        {
            Vector2 range = GUIScreen.Control("MinMaxSlider", label, new Vector2(minValue, maxValue), v =>
            {
                float min = Math.Clamp(v.x, minLimit, maxLimit);
                return new Vector2(min, Math.Clamp(v.y, min, maxLimit));
            });
            minValue = range.x;
            maxValue = range.y;
        }
    }

    public static class EditorGUILayout
    {
        /// <summary>
        /// Space and the horizontal group lay nothing out in this stub. In Unity they add space and
        /// put controls side by side.
        /// </summary>
        public static void Space(float width = 6) { }

        public static void BeginHorizontal() { }

        public static void EndHorizontal() { }

        public static void LabelField(string label, GUIStyle style = null) => GUIScreen.Say("Label", label);

        public static void HelpBox(string message, MessageType type) => GUIScreen.Say("HelpBox " + type, message);

        public static string TextField(string text) => TextField("", text);

        public static string TextField(string label, string text) => GUIScreen.Control("TextField", label, text);

        public static int IntField(string label, int value) => GUIScreen.Control("IntField", label, value);

        public static Vector3 Vector3Field(string label, Vector3 value) => GUIScreen.Control("Vector3Field", label, value);

        public static bool Foldout(bool foldout, string content) => GUIScreen.Control("Foldout", content, foldout);

        private static bool _foldoutHeaderGroupOpen;

        /// <summary>As in Unity, a header group begun while another is open (in this frame or an earlier one) logs an error.</summary>
        public static bool BeginFoldoutHeaderGroup(bool foldout, string content)
        {
            if (_foldoutHeaderGroupOpen)
                Debug.LogError("You can't nest Foldout Headers, end it with EndFoldoutHeaderGroup.");
            _foldoutHeaderGroupOpen = true;
            return Foldout(foldout, content);
        }

        public static void EndFoldoutHeaderGroup() => _foldoutHeaderGroupOpen = false;

        /// <summary>Takes an asset path; one that holds no OBJTYPE gives none.</summary>
        public static Object ObjectField(Object obj, Type objType, bool allowSceneObjects)
        {
            string path = obj == null ? "" : AssetDatabase.GetAssetPath(obj);
            string typed = GUIScreen.Control("ObjectField", "", path);
            if (typed == path)
                return obj;
            Object found = AssetDatabase.LoadAssetAtPath<Object>(typed);
            return objType.IsInstanceOfType(found) ? found : null;
        }
    }

    public class Editor : ScriptableObject
    {
        public Object[] targets { get; set; }

        public Object target
        {
            get => targets?[0];
            set => targets = new[] { value };
        }

        public virtual void OnInspectorGUI() => DrawDefaultInspector();

        /// <summary>Each public field of the target: strings as text fields, the others with their value.</summary>
        public bool DrawDefaultInspector()
        {
            EditorGUI.BeginChangeCheck();
            // Unity draws every serialized field, including private ones marked SerializeField,
            // each with a control for its type. Here only public string fields can be edited, and
            // the rest are printed.
            foreach (var field in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (field.FieldType == typeof(string))
                    field.SetValue(target, EditorGUILayout.TextField(field.Name, (string)field.GetValue(target)));
                else
                    GUIScreen.Say("Field", field.Name, GUIScreen.Show(field.GetValue(target)));
            }
            return EditorGUI.EndChangeCheck();
        }
    }

    /// <summary>One shader property across the selected materials: reads the first, writes them all.</summary>
    public class MaterialProperty
    {
        /// <summary>
        /// Unity also has Range, Texture and Int property types, which this stub lacks.
        /// </summary>
        public enum PropType { Color, Vector, Float }

        public string name { get; }
        public string displayName { get; }
        public PropType type { get; }
        /// <summary>The MaterialPropertyDrawer class that the shader names for this property, or null.</summary>
        public string drawer { get; }
        private readonly Material[] _targets;

        public MaterialProperty(string name, string displayName, PropType type, string drawer, Material[] targets)
        {
            this.name = name;
            this.displayName = displayName;
            this.type = type;
            this.drawer = drawer;
            _targets = targets;
        }

        public Vector4 vectorValue
        {
            get => _targets[0].GetVector(name);
            set
            {
                foreach (var material in _targets)
                    material.SetVector(name, value);
            }
        }

        public float floatValue
        {
            get => vectorValue.x;
            set => vectorValue = new Vector4(value, 0, 0, 0);
        }

        public bool hasMixedValue => _targets.Any(t => !t.GetVector(name).Equals(vectorValue));
    }

    public abstract class MaterialPropertyDrawer
    {
        public virtual void OnGUI(Rect position, MaterialProperty prop, string label, MaterialEditor editor) { }

        public virtual void OnGUI(Rect position, MaterialProperty prop, GUIContent label, MaterialEditor editor) =>
            OnGUI(position, prop, label.text, editor);
    }

    public class MaterialEditor : Editor
    {
        /// <summary>Hands a property with a drawer to that drawer, else draws a field for its type.</summary>
        public void ShaderProperty(MaterialProperty prop, string label)
        {
            var drawer = TypeCache.GetTypesDerivedFrom<MaterialPropertyDrawer>().FirstOrDefault(t => t.Name == prop.drawer);
            if (drawer != null)
            {
                // Unity hands a drawer the row its layout gives. In this stub every drawer gets a
                // Rect with only a width of 320.
                var row = new Rect { width = 320 };
                ((MaterialPropertyDrawer)Activator.CreateInstance(drawer)).OnGUI(row, prop, new GUIContent(label), this);
                return;
            }
            EditorGUI.showMixedValue = prop.hasMixedValue;
            EditorGUI.BeginChangeCheck();
            Vector4 value = prop.type == MaterialProperty.PropType.Float
                ? new Vector4(GUIScreen.Control("FloatField", label, prop.floatValue), 0, 0, 0)
                : GUIScreen.Control(prop.type + "Field", label, prop.vectorValue);
            EditorGUI.showMixedValue = false;
            if (EditorGUI.EndChangeCheck())
                prop.vectorValue = value;
        }
    }

    public abstract class ShaderGUI
    {
        public virtual void OnGUI(MaterialEditor materialEditor, MaterialProperty[] properties) { }

        protected static MaterialProperty FindProperty(string propertyName, MaterialProperty[] properties) =>
            FindProperty(propertyName, properties, true);

        protected static MaterialProperty FindProperty(string propertyName, MaterialProperty[] properties, bool propertyIsMandatory)
        {
            var prop = properties.FirstOrDefault(p => p.name == propertyName);
            if (prop == null && propertyIsMandatory)
                throw new ArgumentException($"Could not find MaterialProperty: '{propertyName}'");
            return prop;
        }
    }
}

namespace UnityEditorInternal
{
    public class AssemblyDefinitionAsset : UnityEngine.Object { }
}
