/*
 * Inspector for a NamespaceHelper asset that rewrites C# namespaces under the asset's folder.
 * ScanProject finds the assembly definition files in that folder and its subfolders; when there is
 * exactly one, it records that file's path and name and builds four parallel arrays (paths, file
 * names, script assets, current namespaces) in the same GUID order. OnInspectorGUI draws a
 * sanitized namespace field and rename buttons that edit the .asmdef JSON and regex-replace
 * namespace lines in scripts. Each file is copied into a timestamped backup folder beside the
 * .asmdef before it is overwritten, and the scan reruns on every project change.
 */
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using Debug = UnityEngine.Debug;

[CustomEditor(typeof(NamespaceHelper))]
public class NamespaceHelperEditor : Editor
{
    #region Variables

    [Header("V1.2 [2026, 02, 17]")]
    private const string _tmpFolderName = "#Scripts Backup";

    /// <summary>
    /// This array and the three below share one index per script GUID from the last successful
    /// scan; the UI and RenameAllScripts index them together.
    /// </summary>
    private string[] _scriptsPath = new string[0];

    private string[] _scriptsName = new string[0];

    private string[] _scriptsNameSpace = new string[0];

    private MonoScript[] _scripts = new MonoScript[0];

    private string _asmdefAssetGuid = string.Empty;

    /// <summary>
    /// Set only by GetASMDEFAssetNameSpace; SaveFileToTMP skips backups while it is empty, and the
    /// backup folder is created beside this path.
    /// </summary>
    private string _asmdefAssetPath = string.Empty;

    /// <summary>
    /// Text of both namespace fields; seeded from the .asmdef name value on each scan and then
    /// overwritten by user edits.
    /// </summary>
    private string _rootNamespace = string.Empty;

    /// <summary>
    /// False until the first OnInspectorGUI call has run Setup.
    /// </summary>
    private bool _initFlag = false;

    /// <summary>
    /// Set by ScanProject when the folder tree holds more than one .asmdef, or none; either flag
    /// stops the inspector after a warning.
    /// </summary>
    private bool _multipleASMDEFsFound = false;

    private bool _asmdefNotFound = false;

    private bool _sectionAsmdef = false;

    private bool _sectionScripts = false;

    private GUIStyle _fontStyle = null;

    #endregion

    #region Setup

    /// <summary>
    /// Subscribes Setup so every project change rebuilds the style and rescans; OnDestroy removes
    /// the handler again.
    /// </summary>
    private NamespaceHelperEditor()
    {
        EditorApplication.projectChanged += Setup;
    }

    private void OnDestroy()
    {
        EditorApplication.projectChanged -= Setup;
    }

    private void Setup()
    {
        _fontStyle = new GUIStyle() { fontSize = 18 };
        _fontStyle.normal.textColor = Color.white;
        _fontStyle.fontStyle = FontStyle.Bold;
        ScanProject();
    }

    private void ScanProject()
    {
        Debug.Log("[NamespaceHelperEditor] Scan Project");

        NamespaceHelper so = (NamespaceHelper)target;

        // Covers the asset's folder and all subfolders; empty when the asset has no path.
        string[] guids = GetASMDEFsInProject(so);

        int cnt = guids.Length;

        // With zero or several .asmdef files the script arrays keep their previous contents,
        // because the method returns before rebuilding them.
        if (cnt > 1)
        {
            _multipleASMDEFsFound = true;
            _asmdefNotFound = false;
            return;
        }
        else if (cnt == 0)
        {
            _multipleASMDEFsFound = false;
            _asmdefNotFound = true;
            return;
        }

        _multipleASMDEFsFound = false;
        _asmdefNotFound = false;

        // Handle ASMDEF
        _asmdefAssetGuid = guids[0];
        // Reads the JSON name field, not rootNamespace, and as a side effect stores the file path
        // used for backups.
        _rootNamespace = GetASMDEFAssetNameSpace(_asmdefAssetGuid);

        // Handle Scripts
        string[] scriptsGuids = GetAllScriptGUID(so);
        // Each helper walks the same GUID array, so index i refers to one script in every array.
        _scriptsPath = GetScriptsPath(scriptsGuids);
        _scriptsName = GetScriptsName(scriptsGuids);
        _scripts = GetScriptsReference(scriptsGuids);
        _scriptsNameSpace = GetScriptsNameSpace(_scriptsPath);

    }
    #endregion

    #region Main UI
    public override void OnInspectorGUI()
    {
        // The first scan runs on the first draw; after that, scans come only from project-change
        // events.
        if (_initFlag == false)
        {
            Setup();
            _initFlag = true;
        }

        NamespaceHelper so = (NamespaceHelper)target;

        // May fill an empty ASMDEFAsset field before the warning flags are checked.
        CheckASMDEFAsset(so);

        if (_multipleASMDEFsFound)
        {
            EditorGUILayout.HelpBox("More than one AssemblyDefinition found !", MessageType.Warning);
            return;
        }
        else if (_asmdefNotFound)
        {
            EditorGUILayout.HelpBox("No AssemblyDefinition file found in folder or sub-folders", MessageType.Warning);
            return;
        }

        EditorGUILayout.Space(6);
        _fontStyle.fontSize = 18;
        EditorGUILayout.LabelField("Namespace Helper", _fontStyle);

        EditorGUILayout.LabelField("Rename the namespace of all your scripts in one click !");
        EditorGUILayout.Space(6);
        EditorGUILayout.BeginHorizontal();
        _rootNamespace = EditorGUILayout.TextField("Namespace:", _rootNamespace);
        // Sanitized on every draw, so an invalid character disappears as soon as it is typed.
        _rootNamespace = FormatNameSpace(_rootNamespace);

        if (GUILayout.Button("Rename All", GUILayout.Width(80)))
        {
            // Renames the .asmdef and its file first, then rewrites every script whose cached
            // namespace differs, and refreshes once so all changed files are reimported together.
            if (_asmdefAssetGuid.Length > 0 && _rootNamespace.Length > 0)
            {
                SetASMDEFAssetNameSpace(_asmdefAssetGuid, _rootNamespace);
                RenameAllScripts();

                AssetDatabase.Refresh();
            }
        }

        EditorGUILayout.EndHorizontal();

        EditorGUILayout.Space(6);

        // Section ASMDEF
        _sectionAsmdef = EditorGUILayout.BeginFoldoutHeaderGroup(_sectionAsmdef, "Assembly Definition Asset");
        if (_sectionAsmdef)
        {
            EditorGUILayout.LabelField("This is the *.asmdef file of your project");
            EditorGUILayout.Space(6);
            EditorGUILayout.BeginHorizontal();

            so.ASMDEFAsset = (AssemblyDefinitionAsset)EditorGUILayout.ObjectField(so.ASMDEFAsset, typeof(AssemblyDefinitionAsset), false);


            // With no asset assigned, the open horizontal and foldout groups are closed before
            // returning so the layout stays balanced; the Scripts section is not drawn in this
            // case.
            if (so.ASMDEFAsset == null)
            {
                EditorGUILayout.EndHorizontal();
                EditorGUILayout.EndFoldoutHeaderGroup();
                return;
            }

            // Bound to the same _rootNamespace as the top field, so editing either one changes
            // both.
            _rootNamespace = EditorGUILayout.TextField(_rootNamespace);
            _rootNamespace = FormatNameSpace(_rootNamespace);

            // Unlike Rename All, this changes only the .asmdef and leaves the scripts as they are.
            if (GUILayout.Button("Rename", GUILayout.Width(60)))
            {
                if (_asmdefAssetGuid.Length > 0 && _rootNamespace.Length > 0)
                {
                    SetASMDEFAssetNameSpace(_asmdefAssetGuid, _rootNamespace);
                    AssetDatabase.Refresh();
                }
            }

            EditorGUILayout.EndHorizontal();
        }

        EditorGUILayout.EndFoldoutHeaderGroup();

        EditorGUILayout.Space(6);

        // Section Scripts
        _sectionScripts = EditorGUILayout.BeginFoldoutHeaderGroup(_sectionScripts, "Scripts");
        if (_sectionScripts)
        {
            EditorGUILayout.LabelField("Here is the list of all the scripts under the Assembly Definition Asset (Same folder or lower)");
            EditorGUILayout.LabelField("You can individually rename the namespace of scripts here.");

            EditorGUILayout.Space(6);

            EditorGUILayout.BeginHorizontal();
            EditorGUILayout.LabelField("Scripts");
            EditorGUILayout.LabelField("NameSpace");
            EditorGUILayout.EndHorizontal();

            for (int i = 0; i < _scriptsName.Length; i++)
            {
                // Skips rows when the name array is longer than the script array.
                if (i >= _scripts.Length)
                    continue;

                EditorGUILayout.BeginHorizontal();

                _ = EditorGUILayout.ObjectField(_scripts[i], typeof(MonoScript), false);

                // Edits live only in the cached array until Rename; this text is written to the
                // file as typed, without FormatNameSpace.
                _scriptsNameSpace[i] = EditorGUILayout.TextField(_scriptsNameSpace[i]);

                if (GUILayout.Button("Rename", GUILayout.Width(60)))
                {
                    SetCsScriptNamespaceName(_scriptsPath[i], _scriptsNameSpace[i]);
                    AssetDatabase.Refresh();
                }

                EditorGUILayout.EndHorizontal();
            }

            EditorGUILayout.Space(6);
            EditorGUILayout.BeginHorizontal();

            // Applies _rootNamespace to scripts only; the .asmdef is not changed here.
            if (GUILayout.Button("Rename all scripts", GUILayout.Width(160)))
            {
                RenameAllScripts();
                AssetDatabase.Refresh();
            }

            EditorGUILayout.EndHorizontal();
        }

        EditorGUILayout.EndFoldoutHeaderGroup();
    }

    #endregion

    #region Assets methods

    /// <summary>
    /// Compares against namespaces cached at the last scan, so a script already using
    /// _rootNamespace is skipped. A script with no namespace line has an empty cached value, so it
    /// is backed up and rewritten, but the replace matches nothing and its text stays the same.
    /// </summary>
    private void RenameAllScripts()
    {
        for (int i = 0; i < _scriptsNameSpace.Length; i++)
        {
            if (_rootNamespace.Length > 0 && _scriptsNameSpace[i].Equals(_rootNamespace) == false)
                SetCsScriptNamespaceName(_scriptsPath[i], _rootNamespace);
        }
    }

    #endregion

    #region Utils ASMDEF

    /// <summary>
    /// Get all scripts GUID
    /// </summary>
    /// <param name="so"></param>
    /// <returns></returns>
    private string[] GetAllScriptGUID(NamespaceHelper so)
    {
        string soPath = AssetDatabase.GetAssetPath(so);

        if (soPath.Length == 0)
            return new string[0];

        // FindAssets searches this folder and its subfolders, so scripts in nested folders are
        // included.
        string folderPath = Path.GetDirectoryName(soPath);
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

    private string[] GetScriptsNameSpace(string[] paths)
    {
        string[] nameSpaces = new string[paths.Length];

        for (int i = 0; i < paths.Length; i++)
        {
            nameSpaces[i] = GetScriptNamespace(paths[i]);
        }

        return nameSpaces;
    }

    /// <summary>
    /// Returns the first namespace declared at the start of a line, after optional spaces or tabs;
    /// for a file-scoped namespace A.B; the capture stops at the semicolon and gives A.B. Returns
    /// empty when nothing matches.
    /// </summary>
    private string GetScriptNamespace(string filePath)
    {
        string content = File.ReadAllText(filePath);

        string nspPatern = @"^[ \t]*namespace\s+([a-zA-Z_][\w\.]*)";
        Match match = Regex.Match(content, nspPatern, RegexOptions.Multiline);
        if (match.Success && match.Groups.Count > 1)
        {
            return match.Groups[1].Value;
        }

        return string.Empty;
    }

    /// <summary>
    /// Backs the file up, then replaces every line-start namespace declaration in it, nested ones
    /// included, with the same name. An empty file is backed up but not rewritten.
    /// </summary>
    private void SetCsScriptNamespaceName(string filePath, string newNamespace)
    {
        SaveFileToTMP(filePath);

        string content = File.ReadAllText(filePath);

        if (content.Length == 0)
            return;

        // Group 1 keeps the indentation; the whitespace after the keyword collapses to one space
        // and any text after the name is kept, so '  namespace Old.Core {' becomes '  namespace
        // New {'.
        string nspPatern = @"^([ \t]*)namespace\s+([a-zA-Z_]\w*(?:\.[a-zA-Z_]\w*)*)";

        string newContent = Regex.Replace(content, nspPatern, "${1}namespace " + newNamespace, RegexOptions.Multiline);

        File.WriteAllText(filePath, newContent);
    }

    #endregion

    #region Utils

    /// <summary>
    /// Runs only when the field is empty. It assigns an .asmdef lying directly in the asset's own
    /// folder, with directories compared case-insensitively and subfolders ignored. If several
    /// match, the last one loaded is kept, and the asset is marked dirty so the reference is saved.
    /// </summary>
    private void CheckASMDEFAsset(NamespaceHelper so)
    {
        if (so.ASMDEFAsset == null)
        {
            string soPath = AssetDatabase.GetAssetPath(so);
            if (soPath.Length == 0)
                return;

            string folderPath = Path.GetDirectoryName(soPath);

            string[] guids = AssetDatabase.FindAssets("t:AssemblyDefinitionAsset", new string[] { folderPath });

            foreach (string guid in guids)
            {
                string asmdefPath = AssetDatabase.GUIDToAssetPath(guid);

                if (string.Equals(folderPath, Path.GetDirectoryName(asmdefPath), StringComparison.OrdinalIgnoreCase))
                {
                    AssemblyDefinitionAsset foundAsset = AssetDatabase.LoadAssetAtPath<AssemblyDefinitionAsset>(asmdefPath);
                    if (foundAsset != null)
                    {
                        so.ASMDEFAsset = foundAsset;
                        EditorUtility.SetDirty(so);
                        Debug.Log("[NamespaceHelperEditor] Auto assign ASMDEF asset.");
                    }
                }
            }
        }
    }

    private string[] GetASMDEFsInProject(NamespaceHelper so)
    {
        string soPath = AssetDatabase.GetAssetPath(so);

        if (soPath.Length == 0)
            return new string[0];

        string folderPath = Path.GetDirectoryName(soPath);

        return AssetDatabase.FindAssets("t:AssemblyDefinitionAsset", new string[] { folderPath });
    }

    /// <summary>
    /// Expects the JSON to have a name key; also records the path that backups are placed beside.
    /// </summary>
    private string GetASMDEFAssetNameSpace(string guid)
    {
        string guidPath = AssetDatabase.GUIDToAssetPath(guid);
        _asmdefAssetPath = guidPath;

        string jsonContent = File.ReadAllText(guidPath);
        JObject json = JObject.Parse(jsonContent);
        return json["name"].ToString();
    }

    /// <summary>
    /// Backs up the .asmdef, sets both name and rootNamespace to the new value, writes the JSON
    /// back, then renames the file to the new name plus .asmdef. For example,
    /// Assets/Game/Old.asmdef renamed to Game.Core becomes Assets/Game/Game.Core.asmdef.
    /// </summary>
    private void SetASMDEFAssetNameSpace(string guid, string newNameSpace)
    {
        string assetPath = AssetDatabase.GUIDToAssetPath(guid);

        if (assetPath.Length == 0)
        {
            Debug.LogError("[NamespaceHelperEditor] ASMDEF asset not found for GUID: " + guid);
            return;
        }

        // 1. Save to TMP file
        SaveFileToTMP(assetPath);

        // Step 2: Edit the name
        string jsonContent = File.ReadAllText(assetPath);
        var json = JObject.Parse(jsonContent);

        json["name"] = newNameSpace;
        json["rootNamespace"] = newNameSpace;

        File.WriteAllText(assetPath, json.ToString());

        // Step 3: Rename file to match new name
        string folder = Path.GetDirectoryName(assetPath);
        string newPath = Path.Combine(folder, newNameSpace + ".asmdef");

        // The move is skipped when the path does not change, or changes only in letter case.
        if (string.Equals(Path.GetFullPath(assetPath), Path.GetFullPath(newPath), StringComparison.OrdinalIgnoreCase))
            return;

        // The .meta file is moved next, so the asset keeps its GUID and existing references.
        File.Move(assetPath, newPath);

        // Also move the .meta file
        File.Move(assetPath + ".meta", Path.Combine(folder, newNameSpace + ".asmdef.meta"));
    }

    #endregion

    #region Save

    /// <summary>
    /// Copies a file before it is edited, using names of the form file._yyyyMMdd-HHmmss.txt. When
    /// that name already exists within the same second, _2, _3 and so on are appended until a free
    /// name is found. The .txt suffix keeps copied scripts from being compiled, and nothing is
    /// copied until a scan has found the .asmdef.
    /// </summary>
    private void SaveFileToTMP(string sourcePath)
    {
        if (String.IsNullOrEmpty(_asmdefAssetPath) || String.IsNullOrEmpty(sourcePath))
            return;

        string backupDir = GetOrCreateTMPFolder();
        string fileName = Path.GetFileName(sourcePath);
        string timestamp = System.DateTime.Now.ToString("yyyyMMdd-HHmmss");

        string backupPath = Path.Combine(backupDir, fileName + "._" + timestamp + ".txt");
        for (int i = 2; File.Exists(backupPath); i++)
            backupPath = Path.Combine(backupDir, fileName + "._" + timestamp + "_" + i + ".txt");
        File.Copy(sourcePath, backupPath, true);
    }

    /// <summary>
    /// Creates the backup folder next to the .asmdef on first use; logs an error and returns empty
    /// when that directory does not exist.
    /// </summary>
    private string GetOrCreateTMPFolder()
    {
        string basePath = Path.GetDirectoryName(_asmdefAssetPath);

        if (string.IsNullOrEmpty(basePath) || !Directory.Exists(basePath))
        {
            Debug.LogError("[NamespaceHelperEditor] Invalid path: " + basePath);
            return "";
        }

        string tmpPath = Path.Combine(basePath, _tmpFolderName);
        Debug.Log(tmpPath ?? "");
        if (!Directory.Exists(tmpPath))
            Directory.CreateDirectory(tmpPath);

        return tmpPath;
    }

    #endregion
    
    /// <summary>
    /// Keeps letters, digits and dots, collapses runs of dots, strips leading digits from each
    /// segment and drops empty segments; underscores are removed too. For example,
    /// My-Game..2D.9Core becomes MyGame.2D.9Core, and its segments MyGame, D and Core give
    /// MyGame.D.Core.
    /// </summary>
    private string FormatNameSpace(string namespaceName)
    { 
        string cleaned = Regex.Replace(namespaceName, @"[^A-Za-z0-9\.]", ""); // Remove invalid characters
        cleaned = Regex.Replace(cleaned, @"\.{2,}", "."); // Collapse multiple consecutive dots

        string[] parts = cleaned.Split('.');

        string toSend = string.Empty;

        for (int i = 0; i < parts.Length; i++)
        {
            string safePart = Regex.Replace(parts[i], @"^\d+", "");

            if (safePart.Length == 0)
                continue;

            toSend += safePart + ".";
        }
        // Only a trailing dot can remain here, since empty segments were skipped.
        toSend = toSend.Trim('.'); // remove trailing dot
        return toSend;
    }
}
