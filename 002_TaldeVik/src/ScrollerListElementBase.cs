using UnityEngine;

/// <summary>
/// Class <c>ScrollerListElementBase</c> Represents a row on the scroller list where each line is a line element derived from this class
/// <para> <c>ScrollerListElementBase</c> contains references to UI elements for a row in a scroller list
///     - highlighter Pin is the location to put the selection row when selecting an element
/// </para>
/// </summary>
public class ScrollerListElementBase : MonoBehaviour
{
    /// <summary>
    /// Place where the selection highlight goes for this row.
    /// </summary>
    public Transform highlighterPin;
}
