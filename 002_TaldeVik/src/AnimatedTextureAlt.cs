using UnityEngine;
using System.Collections;

/// <summary>
/// The sprite-sheet animation that suite asset bundles ask for by name
/// ("animatedtexturealt_columns_rows_fps_runmode"): steps the renderer's texture offset through a
/// columns x rows grid at the given frames per second. Run mode "once" stops on the last cell;
/// any other mode loops.
/// </summary>
public class AnimatedTextureAlt : MonoBehaviour
{
    [SerializeField] private int columns = 2;
    [SerializeField] private int rows = 2;
    [SerializeField] private float framesPerSecond = 10.0f;
    [SerializeField] private bool runOnce = false;
    private Material thisMat;
    private int index = 0;

    public void SetColumns(string value) { columns = int.Parse(value); }
    public void SetRows(string value) { rows = int.Parse(value); }
    public void SetFPS(string value) { framesPerSecond = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); }
    public void SetRunMode(string value) { runOnce = value.ToLower() == "once"; }

    void Start()
    {
        var meshRenderer = GetComponent<MeshRenderer>();
        if (meshRenderer != null)
        {
            thisMat = meshRenderer.material;
            thisMat.SetTextureScale("_MainTex", new Vector2(1.0f / columns, 1.0f / rows));
        }
        StartCoroutine(UpdateTiling());
    }

    IEnumerator UpdateTiling()
    {
        while (true)
        {
            if (thisMat != null)
            {
                thisMat.SetTextureOffset("_MainTex", new Vector2((float)(index % columns) / columns, (float)(index / columns) / rows));
            }
            yield return new WaitForSeconds(1.0f / framesPerSecond);
            index++;
            if (index >= rows * columns)
            {
                if (runOnce)
                {
                    yield break;
                }
                index = 0;
            }
        }
    }
}
