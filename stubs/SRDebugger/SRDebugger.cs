// Stand-in for SRDebugger's pieces that the project's own SROptions names: the property-changed
// delegate, and the SRF namespace it imports (the app uses nothing from it).
public delegate void SROptionsPropertyChanged(object sender, string propertyName);

namespace SRF
{
    // Keeps the SRF namespace in this assembly.
    static class NamespaceMarker
    {
    }
}
