using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds inspector references only; it carries no behaviour of its own.
/// </summary>
public class ExoPlayerLogger : MonoBehaviour 
{
    [SerializeField]
    private GameObject debugVideoCanvas = null;

    /// <summary>
    /// Debug log TextBox.
    /// </summary>
    [SerializeField]
    private Text debugLogTextBox = null;

    /// <summary>
    /// A Text UI element for displaying our stats info.
    /// </summary>
    [SerializeField]
    private Text debugStatsTextBox = null;

    /// <summary>
    /// The Text UI element for displaying the current video player state.
    /// </summary>
    [SerializeField]
    private Text debugStateTextBox = null;

    /// <summary>
    /// The Text UI element for displaying the current video URL of the player.
    /// </summary>
    [SerializeField]
    private Text debugVideoURLTextBox = null;

    /// <summary>
    /// Debug controller scripts for adding interactive multi-tap support.
    /// </summary>
    [SerializeField]
    private MultiTapGesture multiTapGesture = null;

    /// <summary>
    /// Serialized as null so an unassigned slot stays null rather than throwing at load.
    /// </summary>
    [SerializeField]
    private MoviePlayer moviePlayer = null;
}
