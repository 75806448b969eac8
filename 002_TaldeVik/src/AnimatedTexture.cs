/*
 * Plays a sprite-sheet animation by stepping the texture offset of the shared material through a
 * columns × rows grid. Start scales the texture to one cell and starts a coroutine that advances
 * one cell every 1/framesPerSecond seconds.
 */
using UnityEngine;
using System.Collections;

internal class AnimatedTexture : MonoBehaviour
{

    //Amount of columns and rows in tile sheet - set in the inspector
    [SerializeField] private int columns = 2;
    [SerializeField] private int rows = 2;
    [SerializeField] private float framesPerSecond = 10.0f;
    private Material thisMat;
    private int index = 0;
    void Start()
    {
        if (GetComponent<MeshRenderer>() != null)
        {
            // sharedMaterial is used, so the scale and offset change every renderer that shares
            // this material.
            thisMat = GetComponent<MeshRenderer>().sharedMaterial;
        }
        StartCoroutine(updateTiling());

        //Set the tile texture scale
        Vector2 size = new Vector2(1.0f / columns, 1.0f / rows);
        if (thisMat != null)
        {
            thisMat.SetTextureScale("_MainTex", size);
        }
    }

    IEnumerator updateTiling()
    {

        while (true)
        {
            index = index + 1;
            if (index >= rows * columns)
            {
                index = 0;
            }

            // Integer index / columns gives the row and the fractional part gives the column. With
            // 2×2 and index 3: x = 1.5 − 1 = 0.5, y = 1 / 2 = 0.5.
            Vector2 offset = new Vector2((float)index / columns - (index / columns), (float)(index / columns) / rows);
            if (thisMat != null)
            {
            thisMat.SetTextureOffset("_MainTex", offset);
            }
            // At 10 frames per second this waits 0.1 s.
            yield return new WaitForSeconds(1.0f / framesPerSecond);
        }

    }

}
