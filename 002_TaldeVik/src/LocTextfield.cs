/*
 * Fills the sibling Text or TextMeshProUGUI with the localized string for locID. It does this each
 * time LocManager's initialized flag becomes true.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class LocTextfield : MonoBehaviour
{
    public string comment;

    public bool isEnabled = true;

    public bool isSceneOwned;

    [Tooltip("This value should be uniqued, and unchanged by the user. \nIf duplicated, leave id empty and export Master file to generate a unique id.")]
    public string locID;

    void Start()
    {
        // The filter passes every true value, so the text is set again after downloaded loc lines
        // are merged.
        LorraRex.LocManager.IsLocalisationInitialized
            .Where(isInitialized => isInitialized == true)
            .Subscribe(_ => LocaliseText());
    }

    void LocaliseText()
    {
        // Legacy Text is checked before TextMeshProUGUI. If neither is present, only an error is
        // logged.
        if (GetComponent<Text>() != null)
            GetComponent<Text>().text = LorraRex.LocManager.LocalizeString(locID);
        else if (GetComponent<TextMeshProUGUI>() != null)
            GetComponent<TextMeshProUGUI>().text = LorraRex.LocManager.LocalizeString(locID);
        else
            Debug.LogError("Could not find LOC ID compnent");
    }
}
