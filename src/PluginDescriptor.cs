/*
 * Metadata asset describing a plugin: its name, version, date, author, scripts, the other
 * descriptors it depends on, and notes. DateVersion defaults to the creation date as dd/MM/yyyy.
 */
using System;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

[CreateAssetMenu(fileName = "Plugin Descriptor", menuName = "- Community Modules/Plugin Descriptor")]
public class PluginDescriptor : ScriptableObject
{
    public string Name;
    public string Version = "1.0.0";
    public string DateVersion = DateTime.Now.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
    public string Author;
    [Space]
    public MonoScript[] Scripts;

    public PluginDescriptor[] Dependencies;

    [TextArea(0, 12)]
    public string Notes = "";
}
