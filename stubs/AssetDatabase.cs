// Stand-in for Unity's AssetDatabase, not Unity's: the files under Assets/ of the current directory, by
// asset path, with the GUID of each from its .meta file (written when missing). One object per GUID, so an
// asset keeps its object when it is renamed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEditorInternal;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public static class AssetDatabase
    {
        private static readonly Dictionary<string, string> _paths = new Dictionary<string, string>();
        private static readonly Dictionary<string, Object> _objects = new Dictionary<string, Object>();

        /// <summary>Rescans Assets/ and raises EditorApplication.projectChanged.</summary>
        public static void Refresh()
        {
            Scan();
            EditorApplication.RaiseProjectChanged();
        }

        public static void ImportAsset(string path) => Scan();

        private static void Scan()
        {
            _paths.Clear();
            foreach (string file in Directory.EnumerateFiles("Assets", "*", SearchOption.AllDirectories))
            {
                if (file.EndsWith(".meta"))
                    continue;
                string meta = file + ".meta";
                string guid = File.Exists(meta) ? Regex.Match(File.ReadAllText(meta), @"guid:\s*(\w+)").Groups[1].Value : "";
                if (guid.Length == 0)
                {
                    guid = Guid.NewGuid().ToString("N");
                    File.WriteAllText(meta, "fileFormatVersion: 2\nguid: " + guid + "\n");
                }
                _paths[guid] = file.Replace('\\', '/');
            }
        }

        /// <summary>
        /// Searches the folders and their subfolders (all of Assets/ without folders): t:MonoScript finds
        /// .cs files, t:AssemblyDefinitionAsset .asmdef files, any other filter files whose name holds it.
        /// </summary>
        public static string[] FindAssets(string filter, string[] searchInFolders = null) => _paths
            .Where(p => searchInFolders == null || searchInFolders.Any(f => p.Value.StartsWith(f.TrimEnd('/') + "/")))
            .Where(p => filter switch
            {
                "t:MonoScript" => p.Value.EndsWith(".cs"),
                "t:AssemblyDefinitionAsset" => p.Value.EndsWith(".asmdef"),
                _ => Path.GetFileName(p.Value).Contains(filter)
            })
            .OrderBy(p => p.Value, StringComparer.Ordinal)
            .Select(p => p.Key)
            .ToArray();

        public static string GUIDToAssetPath(string guid) => _paths.TryGetValue(guid, out var path) ? path : "";

        public static string GetAssetPath(Object assetObject) =>
            _objects.Where(o => o.Value == assetObject).Select(o => GUIDToAssetPath(o.Key)).FirstOrDefault() ?? "";

        /// <summary>A MonoScript for .cs, an AssemblyDefinitionAsset for .asmdef, the ScriptableObject named in a .asset.</summary>
        public static T LoadAssetAtPath<T>(string assetPath) where T : Object
        {
            string guid = _paths.FirstOrDefault(p => p.Value == assetPath).Key;
            if (guid == null)
                return null;
            if (!_objects.TryGetValue(guid, out var asset))
            {
                asset = Path.GetExtension(assetPath) switch
                {
                    ".cs" => new MonoScript(),
                    ".asmdef" => new AssemblyDefinitionAsset(),
                    ".asset" => TypeCache.GetTypesDerivedFrom<ScriptableObject>()
                        .Where(t => t.FullName == File.ReadAllText(assetPath).Trim())
                        .Select(t => (Object)Activator.CreateInstance(t, true)).FirstOrDefault(),
                    _ => null
                };
                if (asset == null)
                    return null;
                asset.name = Path.GetFileNameWithoutExtension(assetPath);
                _objects[guid] = asset;
            }
            return asset as T;
        }
    }
}
