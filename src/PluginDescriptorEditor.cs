/*
 * Inspector for PluginDescriptor that draws the default fields plus an Advanced foldout, whose Get
 * Scripts button fills Scripts with every MonoScript in the asset's folder and subfolders. On
 * every draw it also resets DateVersion to today when it does not match dd/MM/yyyy, and Version to
 * 1.0.0 when it is not dot-separated digits.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEditor;
using UnityEngine;

[CustomEditor(typeof(PluginDescriptor))]
public class PluginDescriptorEditor : Editor
{
    private bool _advancedSection = false;

    private string[] _scriptsPath = new string[0];
    private string[] _scriptsName = new string[0];
    private string[] _scriptsNameSpace = new string[0];
    private MonoScript[] _scripts = new MonoScript[0];

    /// <summary>
    /// Checks only each field's range: day 01-31, month 01-12 and a four-digit year, so day 31 with
    /// month 02 still passes.
    /// </summary>
    private const string DATE_PATERN = @"^(0[1-9]|[12][0-9]|3[01])/(0[1-9]|1[0-2])/(\d{4})$";
    /// <summary>
    /// Accepts 1 and 1.2.10; rejects v1.0, 1. and 1..2.
    /// </summary>
    private const string VERSION_PATERN = @"^\d+(\.\d+)*$";
    public override void OnInspectorGUI()
    {
        base.DrawDefaultInspector();
        PluginDescriptor descriptor = (PluginDescriptor)target;

        EditorGUILayout.Space();
        _advancedSection = EditorGUILayout.Foldout(_advancedSection, "Advanced");
        if (_advancedSection)
        {
            if (GUILayout.Button("Get Scripts", GUILayout.Width(80)))
            {
                string[] scriptsGuids = GetAllScriptGUID(descriptor);
                _scriptsPath = GetScriptsPath(scriptsGuids);
                _scriptsName = GetScriptsName(scriptsGuids);
                _scripts = GetScriptsReference(scriptsGuids);

                // The same array fills the cached field and the asset, which is marked dirty so
                // the change is saved.
                descriptor.Scripts = _scripts;
                EditorUtility.SetDirty(descriptor);
            }
        }
        EditorGUILayout.EndFoldoutHeaderGroup();

        if (!Regex.IsMatch(descriptor.DateVersion, DATE_PATERN))
        {
            descriptor.DateVersion = System.DateTime.Now.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
        }

        if (!Regex.IsMatch(descriptor.Version, VERSION_PATERN))
        {
            descriptor.Version = "1.0.0";
        }

    }

    private string[] GetAllScriptGUID(PluginDescriptor so)
    {
        string soPath = AssetDatabase.GetAssetPath(so);

        if (soPath.Length == 0)
            return new string[0];

        string folderPath = Path.GetDirectoryName(soPath);
        // FindAssets includes subfolders, so scripts in nested folders are listed too.
        return AssetDatabase.FindAssets("t:MonoScript", new[] { folderPath });
    }

    private string[] GetScriptsPath(string[] guids)
    {
        string[] paths = new string[guids.Length];

        for (int i = 0; i < guids.Length; i++)
        {
            paths[i] = AssetDatabase.GUIDToAssetPath(guids[i]);
        }

        return paths;
    }

    private string[] GetScriptsName(string[] guids)
    {
        string[] names = new string[guids.Length];

        for (int i = 0; i < guids.Length; i++)
        {
            string path = AssetDatabase.GUIDToAssetPath(guids[i]);
            names[i] = Path.GetFileName(path);
        }

        return names;
    }

    private MonoScript[] GetScriptsReference(string[] guids)
    {
        MonoScript[] ms = new MonoScript[guids.Length];

        for (int i = 0; i < guids.Length; i++)
        {
            string path = AssetDatabase.GUIDToAssetPath(guids[i]);
            ms[i] = AssetDatabase.LoadAssetAtPath<MonoScript>(path);
        }

        return ms;
    }

    /// <summary>
    /// Matches the namespace keyword anywhere after a word boundary, not only at the start of a
    /// line, so text inside a comment or string can be returned; gives the first match, or empty.
    /// </summary>
    private string GetScriptNamespace(string filePath)
    {
        string content = File.ReadAllText(filePath);

        string nspPatern = @"\bnamespace\s+([a-zA-Z_][\w\.]*)";
        Match match = Regex.Match(content, nspPatern);
        if (match.Success && match.Groups.Count > 1)
        {
            return match.Groups[1].Value;
        }

        return string.Empty;
    }
}
