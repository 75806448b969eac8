/*
 * Single warning dialog that shows a localized message with one button whose click runs a
 * caller-supplied callback. Awake keeps the first instance as Instance and destroys any later one.
 * Start loads the localized strings and wires the button to InvokeCallback, so GetLocalizedStrings
 * returns null until Start has run.
 */
using System;
using LorraRex;
using UnityEngine;
using UnityEngine.UI;

public class WarningDialog : MonoBehaviour
{
    public static WarningDialog Instance { get; private set; }
    
    [SerializeField] private DialogElements dialogElements;

    [Serializable]
    private class DialogElements
    {
        public Text warningText;
        public Button warningBackButton;
        public Text buttonText;
    }

    public class LocalizedStrings
    {
        public string noWifiAvailable;
        public string connectionError;
        public string invalidPassword;
        public string updateNeeded;
        public string carrierNetwork;
    }

    private LocalizedStrings localizedStrings;
    private Action warningButtonCallback;

    public LocalizedStrings GetLocalizedStrings()
    {
        return localizedStrings;
    }

    private void Awake()
    {
        if (Instance != null)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            Instance = this;
        }
    }

    private void Start()
    {
        localizedStrings = new LocalizedStrings();
        localizedStrings.noWifiAvailable = LocManager.LocalizeString("XXEETBL7J5");
        localizedStrings.connectionError = LocManager.LocalizeString("YUI4NSGOES");
        localizedStrings.invalidPassword = LocManager.LocalizeString("0ANYAF98CK");
        localizedStrings.updateNeeded = LocManager.LocalizeString("1MOW3B6N71");
        localizedStrings.carrierNetwork = LocManager.LocalizeString("H5D86D4VXK");

        dialogElements.warningBackButton.onClick.AddListener(InvokeCallback);
    }

    /// <summary>
    /// The default "Retry" acts as a marker for the localized retry label, so passing that exact
    /// text also gets localized; any other text is shown as given. A null callback hides the button
    /// but keeps the previously stored callback.
    /// </summary>
    public void ShowErrorMessage(string localizedMessage, Action callback, string buttonText = "Retry")
    {
        dialogElements.warningText.text = localizedMessage;
        if (buttonText == "Retry")
        {
            dialogElements.buttonText.text = LocManager.LocalizeString("F2KIFYNHL7");
        }
        else
        {
            dialogElements.buttonText.text = buttonText;
        }

        if (callback == null)
        {
            dialogElements.warningBackButton.gameObject.SetActive(false);
        }
        else
        {
            dialogElements.warningBackButton.gameObject.SetActive(true);
            warningButtonCallback = callback;
        }
    }

    public void InvokeCallback()
    {
        // The stored callback is not cleared after it runs, so every click invokes it again until
        // ShowErrorMessage replaces it.
        if (warningButtonCallback != null)
            warningButtonCallback();
    }
}
