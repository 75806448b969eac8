/*
 * Drives one authentication dialog panel inside the Authenticate menu. Each Show method rewrites
 * the text and switches the icons, device images, box sizes and buttons held in one serialized
 * DialogElements group. Awake publishes the most recently awakened component as Instance and
 * creates an empty LocalizedStrings holder for callers to fetch and fill. ShowAuthenticateMessage
 * activates the menu and resets every element before applying the message type.
 * ShowTakeOffHeadsetMessage neither activates the menu nor touches the unlock, warning or
 * congratulations objects, so it relies on an earlier Show call. The congratulations and timed
 * messages pin the menu open and start a countdown that later unpins and closes it, keeping at
 * most one countdown running.
 */
using System;
using System.Collections;
using TaldeVik;
using UnityEngine;
using UnityEngine.UI;

public class AuthenticationDialog : MonoBehaviour
{
    /// <summary>
    /// Every Show method dereferences these references, so each one must be assigned in the
    /// Inspector.
    /// </summary>
    [Serializable]
    class DialogElements
    {
        public Text mainText;

        public VRButton noButton;
        public VRButton yesButton;

        public GameObject keyIcon;
        public GameObject congratulations;
        public GameObject unlockIcon;
        public GameObject warningIcon;

        public Image gearOutImage;
        public Image phoneImage;
        public Image tvImage;
        public Image cardboardOutImage;
        public Image smallBoxImage;
        public Image boxImage;
        public Text bodyImageText;
    }

    /// <summary>
    /// Nothing in this class reads or writes these strings, so they stay null until a caller fills
    /// the object returned by GetLocalizedStrings.
    /// </summary>
    public class LocalizedStrings
    {
        public string authenticationRequired;
        public string connectionError;
        public string authenticateSuccess;
        public string authenticationExplaination;
    }

    /// <summary>
    /// Selects the icon and layout branch at the end of ShowAuthenticateMessage.
    /// </summary>
    public enum MessageTypes
    {
        Success,
        Required,
        Tutorial,
        Error
    };

    [SerializeField] private DialogElements dialogElements;
    /// <summary>
    /// Assigned in Awake without a check, so if two dialogs exist the last one awakened wins; it is
    /// null before any Awake runs.
    /// </summary>
    public static AuthenticationDialog Instance { get; private set; }


    /// <summary>
    /// Countdown length in seconds for the congratulations message; ShowCongratulationsMessage also
    /// writes it into mainText, giving "5".
    /// </summary>
    private const int Timeout = 5;
    private const string Congratulations = "Congratulations!\nYou've successfully logged in!";
    private const string TakeOffHeadset = "Please take off your headset.";

    
    private LocalizedStrings localizedStrings;

    /// <summary>
    /// Handle of the running ShowGameCards coroutine, kept so a new timed or congratulations
    /// message can stop the previous countdown.
    /// </summary>
    private Coroutine gameCardsRoutine;

    /// <summary>
    /// Returns the same object each time, so values set by one caller are seen by all; it is null
    /// before Awake.
    /// </summary>
    public LocalizedStrings GetLocalizedStrings()
    {
        return localizedStrings;
    }

    void Awake()
    {
        Instance = this;

        localizedStrings = new LocalizedStrings();
    }

    /// <summary>
    /// Shows the authenticate message. It will show the message/dialog in VR only
    /// </summary>
    /// <param name="localizedMessage">Localized message.</param>
    /// <param name="msgType">Message Type</param>
    /// <param name="noCallback">No callback.</param>
    /// <param name="yesCallback">Yes callback.</param>
    public void ShowAuthenticateMessage(string localizedMessage, MessageTypes msgType, Action noCallback, Action yesCallback)
    {
        // write into text control
        dialogElements.mainText.text = localizedMessage;

        // Show VR mainmenu panel
        MainMenuManager.Instance.Activate(MainMenuManager.MenuObject.MenuName.Authenticate);

        // Every element is first put into a known default so nothing left by a previous message or
        // the take-off-headset layout carries over; the callback and type steps below only switch
        // things back on.
        dialogElements.boxImage.gameObject.SetActive(true);
        dialogElements.smallBoxImage.gameObject.SetActive(false);
        
        // default buttons and icons
        dialogElements.keyIcon.SetActive(false);
        dialogElements.unlockIcon.SetActive(false);
        dialogElements.warningIcon.SetActive(false);

        // disable unused platform helpers
        dialogElements.gearOutImage.gameObject.SetActive(false);
        dialogElements.cardboardOutImage.gameObject.SetActive(false);
        dialogElements.tvImage.gameObject.SetActive(false);
        dialogElements.phoneImage.gameObject.SetActive(false);
        dialogElements.bodyImageText.gameObject.SetActive(false);
        dialogElements.mainText.gameObject.SetActive(true);
        dialogElements.noButton.gameObject.SetActive(false);
        dialogElements.yesButton.gameObject.SetActive(false);

        dialogElements.congratulations.SetActive(false);


        // set up buttons
        if (yesCallback != null)
        {
            // A button appears only when its callback is non-null; passing null for both gives a
            // dialog without buttons unless the message type forces the No button.
            dialogElements.yesButton.gameObject.SetActive(true);
            dialogElements.yesButton.Init(()=> { yesCallback(); });
        }

        if (noCallback != null)
        {
            dialogElements.noButton.gameObject.SetActive(true);
            dialogElements.noButton.Init(()=> { noCallback(); });
        }
        switch (msgType)
        {
            // Fill in the message data here e.g. Title, Main Text, and Values
            case MessageTypes.Error:
                dialogElements.warningIcon.SetActive(true);
            break;
            case MessageTypes.Required:
                dialogElements.keyIcon.SetActive(true);
                // Required and Tutorial show the No button even when noCallback is null, and in
                // that case it keeps whatever callback it was last given by Init.
                dialogElements.noButton.gameObject.SetActive(true);
            break;
            case MessageTypes.Success:
                dialogElements.unlockIcon.SetActive(true);
            break;
            case MessageTypes.Tutorial:
                // Tutorial moves the message into bodyImageText and hides mainText; when
                // IsMagicWindow returns true the phone image is shown instead of the TV image.
                bool magicWindow = PlatformManager.IsMagicWindow();

                dialogElements.keyIcon.SetActive(true);
                dialogElements.noButton.gameObject.SetActive(true);

                // enable device images
                dialogElements.tvImage.gameObject.SetActive(!magicWindow);
                dialogElements.phoneImage.gameObject.SetActive(magicWindow);

                dialogElements.bodyImageText.gameObject.SetActive(true);
                dialogElements.bodyImageText.text = localizedMessage;
                dialogElements.mainText.gameObject.SetActive(false);
            break;
        }
    }

    /// <summary>
    /// Switches to the small box with the fixed take-off text. On OVR the Gear image replaces the
    /// TV image, and on Cardboard the Cardboard image replaces the phone and TV images. On any
    /// other platform the device images stay as the previous message left them.
    /// </summary>
    public void ShowTakeOffHeadsetMessage()
    {
        dialogElements.bodyImageText.text = TakeOffHeadset;
        dialogElements.keyIcon.SetActive(false);
        dialogElements.noButton.gameObject.SetActive(false);
        dialogElements.yesButton.gameObject.SetActive(false);

        // enable device images
        if (PlatformManager.IsOVR())
        {
            dialogElements.gearOutImage.gameObject.SetActive(true);
            dialogElements.tvImage.gameObject.SetActive(false);
        }
        else if (PlatformManager.IsCardboard())
        {
            dialogElements.phoneImage.gameObject.SetActive(false);
            dialogElements.cardboardOutImage.gameObject.SetActive(true);
            dialogElements.tvImage.gameObject.SetActive(false);
        }

        dialogElements.boxImage.gameObject.SetActive(false);
        dialogElements.smallBoxImage.gameObject.SetActive(true);

        dialogElements.bodyImageText.gameObject.SetActive(true);
        dialogElements.mainText.gameObject.SetActive(false);
    }

    public void ShowCongratulationsMessage()
    {
        dialogElements.bodyImageText.text = Congratulations;
        dialogElements.mainText.text = Timeout.ToString();

        // default buttons and icons
        dialogElements.boxImage.gameObject.SetActive(true);
        dialogElements.smallBoxImage.gameObject.SetActive(false);
        dialogElements.keyIcon.SetActive(false);
        dialogElements.unlockIcon.SetActive(true);
        dialogElements.warningIcon.SetActive(false);

        // disable unused platform helpers
        dialogElements.gearOutImage.gameObject.SetActive(false);
        dialogElements.cardboardOutImage.gameObject.SetActive(false);
        dialogElements.tvImage.gameObject.SetActive(false);
        dialogElements.phoneImage.gameObject.SetActive(false);
        dialogElements.bodyImageText.gameObject.SetActive(true);
        dialogElements.mainText.gameObject.SetActive(false);
        dialogElements.yesButton.gameObject.SetActive(false);
        dialogElements.noButton.gameObject.SetActive(false);

        dialogElements.congratulations.SetActive(true);

        // The menu is pinned with SetDoNotHide before it is shown; ShowGameCards unpins it when
        // the countdown ends.
        MainMenuManager.Instance.SetDoNotHide(MainMenuManager.MenuObject.MenuName.Authenticate, true);
        MainMenuManager.Instance.ShowMenu(MainMenuManager.MenuObject.MenuName.Authenticate);
        // Stopping the earlier countdown first prevents it from closing the menu while this
        // message is up.
        if (gameCardsRoutine != null) StopCoroutine(gameCardsRoutine);
        gameCardsRoutine = StartCoroutine(ShowGameCards(Timeout));
    }


    //Use this to show a message in the in-game dialog overlay, no actual button functionality
    public void ShowTimedMessage(string title, string message, int timeout)
    {
        // The title goes to bodyImageText and the message to mainText, both shown in the small box
        // with the warning icon; unlike the congratulations path, the menu is opened with
        // Activate.
        dialogElements.bodyImageText.text = title;
        dialogElements.mainText.text = message;

        // default buttons and icons
        dialogElements.boxImage.gameObject.SetActive(false);
        dialogElements.smallBoxImage.gameObject.SetActive(true);
        dialogElements.keyIcon.SetActive(false);
        dialogElements.unlockIcon.SetActive(false);
        dialogElements.warningIcon.SetActive(true);

        // disable unused platform helpers
        dialogElements.gearOutImage.gameObject.SetActive(false);
        dialogElements.cardboardOutImage.gameObject.SetActive(false);
        dialogElements.tvImage.gameObject.SetActive(false);
        dialogElements.phoneImage.gameObject.SetActive(false);
        dialogElements.bodyImageText.gameObject.SetActive(true);
        dialogElements.mainText.gameObject.SetActive(true);
        dialogElements.yesButton.gameObject.SetActive(false);
        dialogElements.noButton.gameObject.SetActive(false);

        dialogElements.congratulations.SetActive(false);

        MainMenuManager.Instance.SetDoNotHide(MainMenuManager.MenuObject.MenuName.Authenticate, true);
        MainMenuManager.Instance.Activate(MainMenuManager.MenuObject.MenuName.Authenticate);
        if (gameCardsRoutine != null) StopCoroutine(gameCardsRoutine);
        // A timeout of zero or less closes the menu before this call returns, because
        // StartCoroutine runs the routine up to its first yield and this routine then has none.
        gameCardsRoutine = StartCoroutine(ShowGameCards(timeout));
    }

    /// <summary>
    /// Waits roughly timout seconds in one-second steps, e.g. 5 gives five waits of one second;
    /// zero or less waits no time at all. It then unpins and closes the Authenticate menu. Starting
    /// a second run from a timed or congratulations message cancels the first.
    /// </summary>
    IEnumerator ShowGameCards(int timout)
    {
        // WaitForSeconds uses scaled time, so a changed Time.timeScale stretches or shrinks the
        // countdown.
        int secondPassed = 1;

        while (secondPassed <= timout)
        {
            yield return new WaitForSeconds(1.0f);
            secondPassed++;
        }

        // Unpins the menu that the Show methods pinned, then closes it.
        MainMenuManager.Instance.SetDoNotHide(MainMenuManager.MenuObject.MenuName.Authenticate, false);
        MainMenuManager.Instance.Deactivate(MainMenuManager.MenuObject.MenuName.Authenticate);
    }
}
