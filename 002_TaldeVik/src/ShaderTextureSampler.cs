/*
 * Every frame, in the editor as well, each SamplerItem's render texture is read back to the CPU,
 * all of its pixels are averaged into one colour, and that colour is written to a property of one
 * shared material on the target mesh. Start resolves the material from targetMaterialIndex, and
 * Update resolves it again whenever that slot holds a different material.
 */
using System;
using UnityEngine;

[Serializable]
public class SamplerItem
{
    public RenderTexture renderTexture;
    public MeshRenderer targetMesh;
    public int targetMaterialIndex;
    public Color resultingColor;
    public Material targetMaterial;

    /// <summary>
    /// Name of the colour property that receives the averaged colour.
    /// </summary>
    public string shaderTargetValue = "_Sampler";
}

[ExecuteInEditMode]
public class ShaderTextureSampler : MonoBehaviour
{
    public SamplerItem[] samplerItems;

    // Start is called before the first frame update
    private void Start()
    {
        // Items without a target mesh keep whatever targetMaterial was assigned, and
        // targetMaterialIndex must be a valid index into sharedMaterials.
        foreach (var s in samplerItems)
            if (s.targetMesh != null)
                s.targetMaterial = s.targetMesh.sharedMaterials[s.targetMaterialIndex];
    }

    // Update is called once per frame
    private void Update()
    {
        foreach (var s in samplerItems)
            if (s.targetMaterial != null && s.renderTexture != null)
            {
                if (s.targetMesh.sharedMaterials[s.targetMaterialIndex] != s.targetMaterial)
                    s.targetMaterial = s.targetMesh.sharedMaterials[s.targetMaterialIndex];

                // ReadPixels copies from the active render texture, so this has to be set before
                // the read.
                RenderTexture.active = s.renderTexture;
                // A temporary texture is made for each item on every frame. It is freed with
                // Destroy in play mode and with DestroyImmediate in edit mode, where Destroy is
                // not allowed.
                var tex = new Texture2D(s.renderTexture.width, s.renderTexture.height, TextureFormat.RGB24, false);
                tex.ReadPixels(new Rect(0, 0, s.renderTexture.width, s.renderTexture.height), 0, 0);
                tex.Apply();
                var texColors = tex.GetPixels();
                if (Application.isPlaying) Destroy(tex);
                else DestroyImmediate(tex);

                // Plain mean of all pixels: the two pixels (1,0,0) and (0,0,1) sum to (1,0,1), and
                // dividing by 2 gives (0.5,0,0.5).
                var internalColor = new Color(0, 0, 0, 0);
                foreach (var color in texColors) internalColor += color;
                internalColor /= texColors.Length;

                s.resultingColor = internalColor;
                s.targetMaterial.SetColor(s.shaderTargetValue, s.resultingColor);
            }
    }
}
