using UnityEngine;
using TMPro;
using UniRx;

/// <summary>
/// Attached to a TextMeshPro component, which allows the localized text to be tracked.
/// </summary>
[RequireComponent(typeof(TextMeshProUGUI))]
public class LocTextMeshfield : MonoBehaviour
{
    public string comment;

    [Tooltip("This value should be uniqued, and unchanged by the user. \nIf duplicated, leave id empty and export Master file to generate a unique id.")]
    public string locID;

    public bool isSceneOwned = false;
    public bool isEnabled = true;

    // Use this for initialization
    void Start()
    {
        LorraRex.LocManager.IsLocalisationInitialized
        .Where(isInitialized => isInitialized)
        .Subscribe(_ => LocaliseText());
    }

    void LocaliseText()
    {
        this.GetComponent<TextMeshProUGUI>().text = LorraRex.LocManager.LocalizeString(this.locID);
    }
}
