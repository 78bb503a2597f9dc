/*
 * Draws a custom Unity material inspector for a mirror shader, with a tint field,
 * background-blending options and rendering settings. The background mode decides which extra
 * fields appear below it. Picking a Render Type preset writes matching depth, blend, alpha-clip
 * and cutoff values, shader keywords and render queue onto the selected materials. The Custom type
 * instead exposes those properties for hand editing. The static helpers look properties up by name
 * in the array Unity passes to OnGUI, and draw them or write values to them.
 */
using UnityEditor;
using UnityEngine;

namespace Draridor.Mirrors
{
    public class StandardMirrorShaderGUI : ShaderGUI
    {
        /// <summary>
        /// Member order sets the integers 0 to 3 that the _BlendMode float is cast to, so
        /// reordering members changes how stored materials are read.
        /// </summary>
        public enum BlendMode
        {
            Opaque,
            Cutout,
            Transparent,
            Custom
        }

        /// <summary>
        /// As with BlendMode, the order maps the _Background float to 0 to 3.
        /// </summary>
        public enum Background
        {
            Default,
            Probe,
            ProbeForceBox,
            ProbeCustomBounds
        }

        public override void OnGUI(MaterialEditor materialEditor, MaterialProperty[] properties)
        {
            DrawProperty(materialEditor, properties, "_Color");

            EditorGUILayout.Space();
            EditorGUILayout.LabelField("Background Blending", EditorStyles.boldLabel);

            var backgroundProp = FindProperty("_Background", properties);
            materialEditor.ShaderProperty(backgroundProp, "Blend Transparent Pixels");

            // The cast truncates the float, so 3.0 gives ProbeCustomBounds and shows roughness
            // plus both bounds fields, while 0 (Default) hides all three.
            var background = (Background)(int)backgroundProp.floatValue;
            if (background != Background.Default)
            {
                DrawProperty(materialEditor, properties, "_Roughness");
                if (background == Background.ProbeCustomBounds)
                {
                    DrawVector3(properties, "_CustomProbeBoundsMin");
                    DrawVector3(properties, "_CustomProbeBoundsMax");
                }
            }

            EditorGUILayout.Space();
            EditorGUILayout.LabelField("Rendering", EditorStyles.boldLabel);
            DrawProperty(materialEditor, properties, "_Cull");
            // Everything below, including the Render Type field, is drawn once per selected
            // material. The preset writes go through shared MaterialProperty objects, while the
            // render queue field at the end edits only this iteration's material.
            foreach (Material target in materialEditor.targets)
            {
                // The change check wraps only the Render Type field, so a preset is applied when
                // the user picks a value, not on every repaint. Custom values and a hand-set queue
                // therefore survive later frames.
                EditorGUI.BeginChangeCheck();
                MaterialProperty blendModeProp = FindProperty("_BlendMode", properties);
                materialEditor.ShaderProperty(blendModeProp, "Render Type");
                bool blendModeChanged = EditorGUI.EndChangeCheck();
                BlendMode blendMode = (BlendMode)(int)blendModeProp.floatValue;
                MaterialProperty zWriteProp = FindProperty("_ZWrite", properties);
                MaterialProperty zTestProp = FindProperty("_ZTest", properties);
                MaterialProperty srcBlendProp = FindProperty("_SrcBlend", properties);
                MaterialProperty dstBlendProp = FindProperty("_DstBlend", properties);
                MaterialProperty srcBlendAlphaProp = FindProperty("_SrcBlendAlpha", properties);
                MaterialProperty dstBlendAlphaProp = FindProperty("_DstBlendAlpha", properties);
                MaterialProperty alphaClipProp = FindProperty("_AlphaClip", properties);
                MaterialProperty cutoffProp = FindProperty("_Cutoff", properties);
                MaterialProperty alphaToMaskProp = FindProperty("_AlphaToMask", properties);
                // Custom has no case, so choosing it keeps whatever values the previous preset
                // left as a starting point.
                if (blendModeChanged)
                {
                    switch (blendMode)
                    {
                        case BlendMode.Opaque:
                            // Opaque uses the Geometry queue with depth writes on. One/Zero
                            // blending lets the source replace the destination for both color and
                            // alpha, and clipping is off.
                            SetRenderQueue(materialEditor, (int) UnityEngine.Rendering.RenderQueue.Geometry);
                            zWriteProp.floatValue = 1;
                            zTestProp.floatValue = (float) UnityEngine.Rendering.CompareFunction.LessEqual;
                            srcBlendProp.floatValue = (float) UnityEngine.Rendering.BlendMode.One;
                            dstBlendProp.floatValue = (float) UnityEngine.Rendering.BlendMode.Zero;
                            srcBlendAlphaProp.floatValue = (float) UnityEngine.Rendering.BlendMode.One;
                            dstBlendAlphaProp.floatValue = (float) UnityEngine.Rendering.BlendMode.Zero;
                            alphaToMaskProp.floatValue = 0;
                            alphaClipProp.floatValue = 0;
                            // Keywords are not MaterialProperties, so they are toggled on each
                            // Material directly.
                            foreach (Material material in materialEditor.targets)
                            {
                                material.DisableKeyword("_ALPHATEST_ON");
                                material.DisableKeyword("_ALPHATOMASK_ON");
                            }
                            break;
                        case BlendMode.Cutout:
                            // Cutout matches Opaque's depth and blend settings but uses the
                            // AlphaTest queue. It turns clipping on, resets the cutoff to 0.5 and
                            // enables the _ALPHATEST_ON keyword.
                            SetRenderQueue(materialEditor, (int) UnityEngine.Rendering.RenderQueue.AlphaTest);
                            zWriteProp.floatValue = 1;
                            zTestProp.floatValue = (float) UnityEngine.Rendering.CompareFunction.LessEqual;
                            srcBlendProp.floatValue = (float) UnityEngine.Rendering.BlendMode.One;
                            dstBlendProp.floatValue = (float) UnityEngine.Rendering.BlendMode.Zero;
                            srcBlendAlphaProp.floatValue = (float) UnityEngine.Rendering.BlendMode.One;
                            dstBlendAlphaProp.floatValue = (float) UnityEngine.Rendering.BlendMode.Zero;
                            alphaClipProp.floatValue = 1;
                            alphaToMaskProp.floatValue = 0;
                            cutoffProp.floatValue = 0.5f;
                            foreach (Material material in materialEditor.targets)
                            {
                                material.EnableKeyword("_ALPHATEST_ON");
                                material.DisableKeyword("_ALPHATOMASK_ON");
                            }
                            break;
                        case BlendMode.Transparent:
                            // Transparent turns depth writes off and blends color as src*a +
                            // dst*(1-a). Alpha blends as srcA*(1-dstA) + dstA, so a source alpha
                            // of 0.5 over a destination alpha of 0.5 gives 0.75.
                            SetRenderQueue(materialEditor, (int) UnityEngine.Rendering.RenderQueue.Transparent);
                            zWriteProp.floatValue = 0;
                            zTestProp.floatValue = (float) UnityEngine.Rendering.CompareFunction.LessEqual;
                            srcBlendProp.floatValue = (float) UnityEngine.Rendering.BlendMode.SrcAlpha;
                            dstBlendProp.floatValue = (float) UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha;
                            srcBlendAlphaProp.floatValue = (float) UnityEngine.Rendering.BlendMode.OneMinusDstAlpha;
                            dstBlendAlphaProp.floatValue = (float) UnityEngine.Rendering.BlendMode.One;
                            alphaToMaskProp.floatValue = 0;
                            alphaClipProp.floatValue = 0;
                            foreach (Material material in materialEditor.targets)
                            {
                                material.DisableKeyword("_ALPHATEST_ON");
                                material.DisableKeyword("_ALPHATOMASK_ON");
                            }
                            break;
                    }
                }

                if (blendMode == BlendMode.Custom)
                {
                    EditorGUILayout.Space();
                    EditorGUILayout.LabelField("Custom Render Settings", EditorStyles.boldLabel);
                    materialEditor.ShaderProperty(zWriteProp, zWriteProp.displayName);
                    materialEditor.ShaderProperty(zTestProp, zTestProp.displayName);
                    materialEditor.ShaderProperty(srcBlendProp, srcBlendProp.displayName);
                    materialEditor.ShaderProperty(dstBlendProp, dstBlendProp.displayName);
                    materialEditor.ShaderProperty(srcBlendAlphaProp, srcBlendAlphaProp.displayName);
                    materialEditor.ShaderProperty(dstBlendAlphaProp, dstBlendAlphaProp.displayName);
                    EditorGUI.BeginChangeCheck();
                    materialEditor.ShaderProperty(alphaClipProp, alphaClipProp.displayName);
                    // Turning clipping off also clears alpha-to-mask, so the mask cannot stay on
                    // without clipping.
                    if (EditorGUI.EndChangeCheck() && alphaClipProp.floatValue == 0)
                    {
                        alphaToMaskProp.floatValue = 0;
                    }

                    // The alpha-to-mask toggle is offered only while clipping is on.
                    if (alphaClipProp.floatValue > 0)
                    {
                        EditorGUI.BeginChangeCheck();
                        materialEditor.ShaderProperty(alphaToMaskProp, alphaToMaskProp.displayName);
                        // Enabling alpha-to-mask forces clipping to 1 and the cutoff to 0.5. The
                        // check below then hides the cutoff field, so the cutoff stays at 0.5
                        // while the mask is on.
                        if (EditorGUI.EndChangeCheck() && alphaToMaskProp.floatValue > 0)
                        {
                            alphaClipProp.floatValue = 1;
                            cutoffProp.floatValue = 0.5f;
                        }

                        if (alphaToMaskProp.floatValue == 0)
                        {
                            materialEditor.ShaderProperty(cutoffProp, cutoffProp.displayName);
                        }
                    }
                }

                EditorGUILayout.Space();
                EditorGUI.BeginChangeCheck();
                // A preset chosen earlier in this same pass has already set the queue, so the
                // field shows the new value at once. Only an actual edit is written back to this
                // material.
                int renderQueue = EditorGUILayout.IntField("Render Queue", target.renderQueue);
                if (EditorGUI.EndChangeCheck())
                {
                    target.renderQueue = renderQueue;
                }
            }
        }

        /// <summary>
        /// Render queue is not a shader property, so it is set on each Material object. The cast
        /// requires every target to be a Material.
        /// </summary>
        public static void SetRenderQueue(MaterialEditor materialEditor, int renderQueue)
        {
            foreach (var target in materialEditor.targets)
            {
                ((Material)target).renderQueue = renderQueue;
            }
        }

        /// <summary>
        /// FindProperty is called with its default mandatory lookup, and the label comes from the
        /// property's display name in the shader.
        /// </summary>
        public static void DrawProperty(MaterialEditor materialEditor, MaterialProperty[] properties, string propertyName)
        {
            var prop = FindProperty(propertyName, properties);
            if (prop == null) return;
            materialEditor.ShaderProperty(prop, prop.displayName);
        }

        /// <summary>
        /// Draws a vector property as three fields without going through the MaterialEditor,
        /// exposing only x, y and z.
        /// </summary>
        public static void DrawVector3(MaterialProperty[] properties, string propertyName)
        {
            // Passing false makes a missing property return null instead of throwing, so a shader
            // without this property simply shows no field.
            var prop = FindProperty(propertyName, properties, false);
            if (prop == null) return;
            Vector4 vector = prop.vectorValue;
            EditorGUI.BeginChangeCheck();
            Vector3 newValue = EditorGUILayout.Vector3Field(prop.displayName, new Vector3(vector.x, vector.y, vector.z));
            // Only x, y and z are editable, and only an edit is written back, so the selected
            // materials keep their own bounds; the existing w component is written back unchanged.
            if (EditorGUI.EndChangeCheck())
                prop.vectorValue = new Vector4(newValue.x, newValue.y, newValue.z, vector.w);
        }
    }
}
