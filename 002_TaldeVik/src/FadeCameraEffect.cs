/*
 * Draws a full-screen tinted overlay after the camera renders, so the scene can be faded. The
 * tint's colour comes from fadeColor and its opacity from the headset's camera fader, read again
 * each frame.
 */
using TaldeVik.Services.VrInput;
using TaldeVik.Services.VrInput.Utils;
using UnityEngine;
using Zenject;

[RequireComponent(typeof(Camera))]
public class FadeCameraEffect : MonoBehaviour
{
    private const string  ShaderPath = "Oculus/Unlit Transparent Color";
    private const float PlaneDistance = 0;
    
    [Inject] private IVrHeadset headset;
    
    [SerializeField]
    private Color fadeColor = new Color(0.01f, 0.01f, 0.01f, 1f);
    private Material faderMaterial;
    
    private void Awake()
    {
        // The material is built once from a shader looked up by path. The shader must be included
        // in the build for Shader.Find to locate it at runtime.
        faderMaterial = new Material(Shader.Find(ShaderPath));
    }

    private void OnPostRender()
    {
        // The serialized colour sets the RGB, and the fader's alpha replaces its alpha. For
        // example, a FaderAlpha of 0.5 gives a half-opaque dark overlay, and 0 makes it invisible.
        faderMaterial.color = fadeColor;
        var color = faderMaterial.color;
        color.a = headset.CameraFader.FaderAlpha;
        faderMaterial.color = color;
        faderMaterial.SetPass(0);

        // LoadOrtho maps the screen to 0..1, so the unit quad covers the whole view. Push and Pop
        // restore the camera's matrices for any later rendering.
        GL.PushMatrix();
        GL.LoadOrtho();
        GL.Color(faderMaterial.color);
        GL.Begin(GL.QUADS);
        GL.Vertex3(0, 0, 0);
        GL.Vertex3(0, 1, 0);
        GL.Vertex3(1, 1, 0);
        GL.Vertex3(1, 0, 0);
        GL.End();
        GL.PopMatrix();
    }
}
