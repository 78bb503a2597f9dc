/*
 * Two material property drawers that show a vector property as a Vector2 or Vector3 field and
 * write it back to the material only when the user has changed the field during this draw.
 */
using UnityEditor;
using UnityEngine;

public class ShaderInspectorCustomVector2 : MaterialPropertyDrawer
{
    public override void OnGUI(Rect position, MaterialProperty prop, GUIContent label, MaterialEditor editor)
    {
        Vector4 currentValue = prop.vectorValue;

        EditorGUI.BeginChangeCheck();

        Vector2 newValue = EditorGUI.Vector2Field(position, label, new Vector2(currentValue.x, currentValue.y));

        if (EditorGUI.EndChangeCheck())
        {
            // z and w are carried over from the stored value, so only x and y change.
            prop.vectorValue = new Vector4(newValue.x, newValue.y, currentValue.z, currentValue.w);
        }
    }
}

public class ShaderInspectorCustomVector3 : MaterialPropertyDrawer
{
    public override void OnGUI(Rect position, MaterialProperty prop, GUIContent label, MaterialEditor editor)
    {
        Vector4 currentValue = prop.vectorValue;

        EditorGUI.BeginChangeCheck();

        Vector3 newValue = EditorGUI.Vector3Field(position, label, new Vector3(currentValue.x, currentValue.y, currentValue.z));

        if (EditorGUI.EndChangeCheck())
        {
            // w is written as 0, whatever the property held before.
            prop.vectorValue = new Vector4(newValue.x, newValue.y, newValue.z, 0);
        }
    }
}
