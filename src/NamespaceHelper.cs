/*
 * Asset whose custom editor renames namespaces; ASMDEFAsset holds the assembly definition it
 * manages.
 */
using UnityEditorInternal;
using UnityEngine;

[CreateAssetMenu(fileName = "NamespaceHelper", menuName = "- Community Modules/NamespaceHelper")]
public class NamespaceHelper : ScriptableObject
{
    public AssemblyDefinitionAsset ASMDEFAsset;
}
