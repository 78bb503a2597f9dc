/*
 * Material property drawer that edits x and y of a vector property as a min-max range slider
 * between 0 and 1, while z and w pass through unchanged.
 */
using UnityEditor;
using UnityEngine;

public class RemapSliders : MaterialPropertyDrawer
{
    public override void OnGUI(Rect position, MaterialProperty prop, string label, MaterialEditor editor)
    {

        EditorGUI.BeginChangeCheck();
        Vector4 value = prop.vectorValue;

        EditorGUI.showMixedValue = prop.hasMixedValue;

        var savedLabelWidth = EditorGUIUtility.labelWidth;
        var savedFieldWidth = EditorGUIUtility.fieldWidth;

        // For narrow field widths, splits the row 45/55 and moves 30 pixels from label to field; a
        // width of 400 gives label 150 and field 250. Both widths are restored after drawing.
        if (savedFieldWidth <= 64.0f)
        {
            var width = position.width;
            EditorGUIUtility.labelWidth = Mathf.Ceil(0.45f * width) - 30.0f;
            EditorGUIUtility.fieldWidth = Mathf.Ceil(0.55f * width) + 30.0f;
        }


        EditorGUI.MinMaxSlider(position, label, ref value.x, ref value.y, 0.0f, 1.0f);

        EditorGUIUtility.labelWidth = savedLabelWidth;
        EditorGUIUtility.fieldWidth = savedFieldWidth;
        EditorGUI.showMixedValue = false;

        if (EditorGUI.EndChangeCheck())
        {
            prop.vectorValue = value;
        }
    }
}
