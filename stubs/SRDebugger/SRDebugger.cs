// Stand-in for SRDebugger's pieces that the project's own SROptions names: the property-changed
// delegate, the SRF namespace it imports, and the SRF transform helpers the highlight center calls.
public delegate void SROptionsPropertyChanged(object sender, string propertyName);

// SRF's transform helpers, seen by the app without a using (HighlightCenterCameraIcon has none).
public static class SRFTransformExtensions
{
    /// <summary>Parents the transform, keeping its local position, rotation and scale.</summary>
    public static void SetParentMaintainLocals(this UnityEngine.Transform transform, UnityEngine.Transform parent)
    {
        transform.SetParent(parent, false);
    }

    /// <summary>Puts the transform at its parent's origin, unrotated and unscaled.</summary>
    public static void ResetLocal(this UnityEngine.Transform transform)
    {
        transform.localPosition = UnityEngine.Vector3.zero;
        transform.localRotation = UnityEngine.Quaternion.identity;
        transform.localScale = UnityEngine.Vector3.one;
    }

    /// <summary>Destroys every child object of the transform.</summary>
    public static void DestroyChildren(this UnityEngine.Transform transform)
    {
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            UnityEngine.Object.Destroy(transform.GetChild(i).gameObject);
        }
    }
}

namespace SRF
{
    // Keeps the SRF namespace in this assembly.
    static class NamespaceMarker
    {
    }
}
