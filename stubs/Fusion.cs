// Small working replacement for Photon Fusion's NetworkProjectConfig, not Fusion itself: the config file is
// JSON read and written with Newtonsoft.Json, keeping every setting it does not know. The weaver's menu item
// only logs what it would weave; the IL weaving itself is not rebuilt.
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEditor;
using UnityEngine;

namespace Fusion
{
    public class NetworkProjectConfig
    {
        private static NetworkProjectConfig _global;
        private JObject _settings = new JObject();

        public string[] AssembliesToWeave;

        /// <summary>The project's NetworkProjectConfig.fusion, read once and kept until UnloadGlobal.</summary>
        public static NetworkProjectConfig Global => _global ??= Deserialize(File.ReadAllText(
            AssetDatabase.FindAssets("NetworkProjectConfig").Select(AssetDatabase.GUIDToAssetPath)
                .First(p => p.EndsWith("NetworkProjectConfig.fusion"))));

        public static NetworkProjectConfig Deserialize(string json)
        {
            var settings = JObject.Parse(json);
            return new NetworkProjectConfig
            {
                _settings = settings,
                AssembliesToWeave = settings[nameof(AssembliesToWeave)]?.ToObject<string[]>()
            };
        }

        public static string Serialize(NetworkProjectConfig config)
        {
            config._settings[nameof(AssembliesToWeave)] = new JArray(config.AssembliesToWeave ?? new string[0]);
            return config._settings.ToString();
        }

        public static void UnloadGlobal() => _global = null;

        [MenuItem("Tools/Fusion/Run Weaver")]
        private static void RunWeaver() =>
            Debug.Log("[Fusion] Weaving assemblies: " + string.Join(", ", Global.AssembliesToWeave ?? new string[0]));
    }
}
