/*
 * Makes sure the Fusion NetworkProjectConfig lists the assembly named in AssemblyName among its
 * assemblies to weave. The check runs after each editor load and on demand from a menu item. When
 * the name is missing, it is appended, the config file is rewritten and reimported, the cached
 * global config is unloaded and the Fusion weaver menu command runs.
 */
using System.IO;
using System.Linq;
using Fusion;
using UnityEditor;
using UnityEngine;

[InitializeOnLoad]
public static class NetworkDebugSetup
{
    private const string AssemblyName = "RaldaVio.Network";

    static NetworkDebugSetup()
    {
        // delayCall defers the check until the editor has finished the current load.
        EditorApplication.delayCall += Ensure;
    }

    [MenuItem("Community/Setup Debug Networking")]
    private static void ManualSetup()
    {
        Ensure();
    }

    private static void Ensure()
    {
        if (Application.isPlaying)
            return;

        Debug.Log("[NetworkDebugSetup] Check Fusion Config...");

        string[] guids = AssetDatabase.FindAssets("NetworkProjectConfig");
        // Takes the first asset with that name whose path ends in .fusion; other files with the
        // same name are ignored.
        string configPath = guids
            .Select(AssetDatabase.GUIDToAssetPath)
            .FirstOrDefault(p => p.EndsWith(".fusion", System.StringComparison.OrdinalIgnoreCase));

        if (string.IsNullOrEmpty(configPath))
        {
            Debug.LogWarning("[NetworkDebugSetup] NetworkProjectConfig.fusion not found.");
            return;
        }

        string json = File.ReadAllText(configPath);
        var config = NetworkProjectConfig.Deserialize(json);

        var assemblies = config.AssembliesToWeave != null
            ? new System.Collections.Generic.List<string>(config.AssembliesToWeave)
            : new System.Collections.Generic.List<string>();

        // Matched case-insensitively, so a differently cased entry counts as present.
        bool alreadyExists = assemblies.Any(a =>
            string.Equals(a, AssemblyName, System.StringComparison.OrdinalIgnoreCase));

        if (alreadyExists)
        {
            Debug.Log("[NetworkDebugSetup] Setup is correct.");
            return;
        }

        assemblies.Add(AssemblyName);
        config.AssembliesToWeave = assemblies.ToArray();

        File.WriteAllText(configPath, NetworkProjectConfig.Serialize(config));
        AssetDatabase.ImportAsset(configPath);
        // Drops the cached config so later reads load the updated file.
        NetworkProjectConfig.UnloadGlobal();

        Debug.Log("[NetworkDebugSetup] Added 'RaldaVio.Network' to AssembliesToWeave.");

        EditorApplication.ExecuteMenuItem("Tools/Fusion/Run Weaver");
    }
}
