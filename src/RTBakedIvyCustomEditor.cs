/*
 * The empty override makes the inspector for RuntimeBakedIvy components draw no fields.
 */
using Dynamite3D.RealIvy;
using UnityEditor;

[CustomEditor(typeof(RuntimeBakedIvy))]
public class RTBakedIvyCustomEditor : Editor
{
    public override void OnInspectorGUI()
    {
    }
}
