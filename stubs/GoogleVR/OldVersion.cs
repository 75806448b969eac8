// Stand-in for the older Google VR SDK's viewer and head (GvrViewer, GvrHead): no headset here;
// the viewer keeps the VR mode it was given and counts its recenters.
using UnityEngine;

public class GvrViewer : MonoBehaviour
{
    static GvrViewer instance;

    /// <summary>The scene's viewer, made on first use as the SDK does.</summary>
    public static GvrViewer Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("GvrViewerMain").AddComponent<GvrViewer>();
            }
            return instance;
        }
    }

    public bool VRModeEnabled { get; set; }

    public int RecenterCount { get; private set; }

    public void Recenter()
    {
        RecenterCount++;
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }
}

public class GvrHead : MonoBehaviour
{
}
