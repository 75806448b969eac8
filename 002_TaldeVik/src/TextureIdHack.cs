using System;
using UnityEngine;

/// <summary>
/// Kept across scene loads so the texture and its native pointer stay the same; later copies
/// destroy themselves.
/// </summary>
public class TextureIdHack : MonoBehaviour
{
    // a Singleton to Preserve Texture ID across Scenes
    // This hack might not be needed if we were to upgrade to the minimum Unity version required by AVPro that might support mediaPlayer.GetTexture().GetNativeTexturePtr()
	// https://forum.unity.com/threads/sharing-texture-between-two-scenes.432550/
    public static TextureIdHack instance = null;
    public Texture texture;
    public IntPtr nativeTexturePtr { get; set; }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            DontDestroyOnLoad(this);
            this.transform.parent = null;
            // The native pointer is read once, when the first instance wakes.
            nativeTexturePtr = texture.GetNativeTexturePtr();
        }
        else
        {
            DestroyImmediate (this.gameObject);
        }
    }
}
