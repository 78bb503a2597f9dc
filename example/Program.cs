// The start: a console program that does the Unity Editor's part for src/ and no more. See README.md.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

// Run's result is the exit code. It is 0 on success, 1 on failure or an unknown command, and 2 for
// bad usage.
try
{
    return Run();
}
catch (Exception e)
{
    // Menu items run through MethodInfo.Invoke, and objects are built by Activator.CreateInstance.
    // Both report a thrown exception wrapped in TargetInvocationException, so the inner message is
    // the one printed.
    Console.WriteLine("error: " + (e is TargetInvocationException ? e.InnerException : e).Message);
    return 1;
}

int Run()
{
    if (args.Length == 0 || !Directory.Exists(Path.Combine(args[0], "Assets")))
    {
        Console.WriteLine("usage: FOLDER [menu PATH | create MENU_NAME FOLDER_IN_ASSETS | inspect ASSET_PATH|TYPE_NAME [ACTION...] | material FILE.json [ACTION...]]");
        Console.WriteLine("FOLDER is a Unity project (it has Assets/); an ACTION is NAME (click) or NAME=VALUE (type), NAME a label or #N");
        return 2;
    }

    // As Unity does when it opens a project or reloads scripts.
    string origin = Directory.GetCurrentDirectory();
    // AssetDatabase scans the relative folder Assets, so the project folder must be current before
    // the Refresh below. origin keeps the starting folder for the material file argument.
    Directory.SetCurrentDirectory(args[0]);
    // TypeCache only sees assemblies already loaded into the domain, so the assembly named Program
    // is loaded before any type lookup.
    Assembly.Load("Program");
    // The scan comes before the static constructors, so asset lookups in them find the project's
    // files. Handlers they add to projectChanged miss this first raise.
    AssetDatabase.Refresh();
    foreach (var type in TypeCache.GetTypesWithAttribute<InitializeOnLoadAttribute>())
        RuntimeHelpers.RunClassConstructor(type.TypeHandle);
    // The queue is taken and cleared before it runs, so a callback that schedules another
    // delayCall is not run in this pass.
    var delayCall = EditorApplication.delayCall;
    EditorApplication.delayCall = null;
    delayCall?.Invoke();

    // With only FOLDER, the project is loaded and the exit code is 0. "menu" gives 1 when no menu
    // item has that exact path.
    return args.Length < 2 ? 0 : args[1] switch
    {
        "menu" => EditorApplication.ExecuteMenuItem(args[2]) ? 0 : 1,
        "create" => Create(args[2], args[3]),
        "inspect" => Inspect(args[2], args[3..]),
        "material" => DrawMaterials(Path.Combine(origin, args[2]), args[3..]),
        _ => throw new ArgumentException($"unknown command '{args[1]}'")
    };
}

int Create(string menuName, string folder)
{
    var type = TypeCache.GetTypesWithAttribute<CreateAssetMenuAttribute>()
        .FirstOrDefault(t => t.GetCustomAttribute<CreateAssetMenuAttribute>().menuName == menuName);
    if (type == null)
        throw new ArgumentException($"no Create menu named '{menuName}'");
    Directory.CreateDirectory(folder);
    // TrimEnd keeps one slash between folder and file name: folder "Assets/Data/" and fileName
    // "Settings" give "Assets/Data/Settings.asset".
    string path = $"{folder.TrimEnd('/')}/{type.GetCustomAttribute<CreateAssetMenuAttribute>().fileName}.asset";
    // The asset's text is the type's full name, which LoadAssetAtPath reads back to build the
    // object. The Refresh after it writes a .meta with a new GUID.
    File.WriteAllText(path, type.FullName);
    AssetDatabase.Refresh();
    Console.WriteLine("created " + path);
    return 0;
}

int Inspect(string assetOrType, string[] actions)
{
    // An asset path is tried first. Otherwise a type with that exact full name is created, even
    // through a non-public constructor.
    Object target = AssetDatabase.LoadAssetAtPath<Object>(assetOrType)
        ?? TypeCache.GetTypesDerivedFrom<Object>().Where(t => t.FullName == assetOrType)
            .Select(t => (Object)Activator.CreateInstance(t, true)).FirstOrDefault();
    if (target == null)
        throw new ArgumentException($"no asset or type '{assetOrType}'");
    // An editor is used only when its inspected type is exactly the target's type. Otherwise the
    // plain Editor draws the public fields.
    var editorType = TypeCache.GetTypesWithAttribute<CustomEditor>()
        .FirstOrDefault(t => t.GetCustomAttribute<CustomEditor>().inspectedType == target.GetType()) ?? typeof(Editor);
    var editor = (Editor)Activator.CreateInstance(editorType, true);
    editor.target = target;
    DrawFrames(actions, editor.OnInspectorGUI);
    return 0;
}

// FILE stands in for a shader's Properties block and the selected .mat files (README.md).
int DrawMaterials(string file, string[] actions)
{
    var json = JObject.Parse(File.ReadAllText(file));
    var materials = json["materials"].Select(m =>
    {
        var material = new Material
        {
            name = (string)m["name"],
            renderQueue = (int?)m["renderQueue"] ?? 2000,
            shaderKeywords = m["keywords"]?.ToObject<string[]>() ?? new string[0]
        };
        // Each value becomes a Vector4 with missing parts set to 0: 0.5 gives (0.5,0,0,0) and
        // [1,0.5] gives (1,0.5,0,0).
        foreach (var value in (JObject)m["values"] ?? new JObject())
        {
            float[] f = value.Value is JArray ? value.Value.ToObject<float[]>() : new[] { (float)value.Value };
            material.SetVector(value.Key, new Vector4(f[0], f.ElementAtOrDefault(1), f.ElementAtOrDefault(2), f.ElementAtOrDefault(3)));
        }
        return material;
    }).ToArray();
    // Every property shares the one materials array, so an edit writes each material and mixed
    // values show across them.
    var properties = json["properties"].Select(p => new MaterialProperty((string)p["name"], (string)p["displayName"],
        Enum.Parse<MaterialProperty.PropType>((string)p["type"]), (string)p["drawer"], materials)).ToArray();
    var editor = new MaterialEditor { targets = materials };
    string guiName = (string)json["shaderGUI"];
    // A shaderGUI name that matches no loaded type makes First throw.
    var gui = guiName == null ? null
        : (ShaderGUI)Activator.CreateInstance(TypeCache.GetTypesDerivedFrom<ShaderGUI>().First(t => t.FullName == guiName));

    DrawFrames(actions, () =>
    {
        if (gui != null)
            gui.OnGUI(editor, properties);
        else
            foreach (var property in properties)
                editor.ShaderProperty(property, property.displayName);
    });

    // After the frames, each material's final state is printed. Float properties show only x.
    foreach (var material in materials)
    {
        Console.WriteLine($"material \"{material.name}\": renderQueue {material.renderQueue}, keywords [{string.Join(", ", material.shaderKeywords)}]");
        foreach (var property in properties)
        {
            Vector4 value = material.GetVector(property.name);
            Console.WriteLine($"  {property.name} = " + (property.type == MaterialProperty.PropType.Float ? GUIScreen.Show(value.x) : value.ToString()));
        }
    }
    return 0;
}

// One frame per action, then one last frame with none.
void DrawFrames(string[] actions, Action draw)
{
    // The loop runs actions.Length+1 times, with frame numbers starting at 1 and a null action in
    // the last frame.
    for (int i = 0; i <= actions.Length; i++)
    {
        GUIScreen.BeginFrame(i + 1, i < actions.Length ? actions[i] : null);
        draw();
        GUIScreen.EndFrame();
    }
}
