using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using TaldeVik.MediaPlayer;

/// <summary>
/// Shows one player's texture zoomed into a corner so several camera angles can sit side by side.
/// </summary>
public class CombinePOVs : Coroutiner
{
    public enum ScreenCorner
    {
        TopLeft = 0,
        TopRight = 1,
        BottomLeft = 2,
        BottomRight = 3,
    }

    /// <summary>
    /// Size of the texture, relative to the size of the image.
    /// At a value of .5 each versions of the image will be 1/4 the area of the original.
    /// </summary>
    [SerializeField]
    private float ratio = 0.2f; //If this value is greater than 0.5, the look will be off

    private MediaPlayerBase screenMediaPlayer;
    private Material material;
    private ScreenCorner corner;
    private bool cornerInitialized;

    private void Start()
    {
        StartPersistentCoroutine(UpdateTexture());
    }

    /// <summary>
    /// Apply the texture from the videoplayer to the shader
    /// </summary>
    private IEnumerator UpdateTexture()
    {
        while(true)
        {
            // Skips frames until InitializeCorner has supplied a player and material.
            if (cornerInitialized)
            {
                material.mainTexture = screenMediaPlayer.GetTexture();
            }

            yield return null;
        }
    }
    /// <summary>
    /// Sets the texture and applies it to the material.
    /// </summary>
    public void InitializeCorner(MediaPlayerBase mediaPlayer, ScreenCorner screenCorner)
    {
        screenMediaPlayer = mediaPlayer;
        
        // Renderer.material returns a per-object instance, so each corner's scale and offset stay
        // separate.
        material = GetComponent<Renderer>().material;        
 
        material.SetTextureScale("_MainTex", new Vector2(ratio, ratio));

        corner = screenCorner;
        // Offset places the window at the far edge: ratio 0.2 gives offset 0.8, so TopRight
        // samples UVs 0.8 to 1.0 on both axes.
        float offset = 1 - ratio;
        if (corner == ScreenCorner.TopLeft)
        {
            material.SetTextureOffset("_MainTex", new Vector2(0, offset));

        }

        else if (corner == ScreenCorner.TopRight)
        {
            material.SetTextureOffset("_MainTex", new Vector2(offset, offset));

        }

        else if (corner == ScreenCorner.BottomLeft)
        {
            material.SetTextureOffset("_MainTex", new Vector2(0, 0));

        }

        else
        {
            material.SetTextureOffset("_MainTex", new Vector2(offset, 0));

        }

        // Set last so the texture loop never reads a half-configured material.
        cornerInitialized = true;

    }
}
