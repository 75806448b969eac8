/*
 * Runs the customization menu. It builds the carousels and buttons once CustomizationManager
 * publishes the catalogue, then follows the player's customization, display name and social data
 * from ProfileManager. Edits change a working copy and redraw the preview through LivatarBuilder.
 * Save publishes that copy, and Cancel reapplies the last data received from the profile. Opening
 * and closing are read from the shared CustomizationState, which also pauses RecenterScreen while
 * the menu is open and times each visit for analytics.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;
using TaldeVik.Core;

namespace TaldeVik.Multiplayer.Customization
{
    public class CustomizationMenu : MonoBehaviour
    {
        [SerializeField] LivatarBuilder livatarBuilder;
        [SerializeField] CustomizationGUIElements guiElements;
        [Serializable] class CustomizationGUIElements {
            public Button saveButton;
            public CustomizationMenuSelector modelSelector;
            public CustomizationMenuSelector hatSelector;
            public CustomizationMenuSelector logoSelector;
            public CustomizationColorButton[] colorButtons;
            public Button randomNameButton;
            public Text nameText;
            public Button randomizeButton;
            public Button cancelButton;
            public SocialViewGUIElements socialElements;
        }
        [Serializable] public class SocialViewGUIElements {
            public GameObject root;
            public URLImage profileImage;
        }
        [Serializable] class CustomizationColorButton {
            public Image image;
            public Button button;
        }

        [Inject] CustomizationState state;

        /// <summary>
        /// Working copy that every selector, color and randomize action writes into and Save
        /// publishes. It stays null until the first customization data arrives, which is why Save
        /// returns early.
        /// </summary>
        LivatarCustomizationData currentLivatarData;
        string currentName;
        /// <summary>
        /// True when the social data reports a connection. The name then comes from the profile, so
        /// the random name button is hidden and Save does not publish a random name.
        /// </summary>
        bool hasSocialData;
        /// <summary>
        /// Last data received from the profile broadcaster; Cancel reapplies it to drop unsaved
        /// edits.
        /// </summary>
        LivatarCustomizationData currentCustomizationData;

        [Inject] CustomizationManager customizationManager;
        [Inject] ProfileManager profileManager;
        [Inject] TaldeVik.Analytics.AnalyticsManager analytics;

        /// <summary>
        /// UI setup and the profile subscriptions wait for the first non-null catalogue, so the
        /// carousels exist before any data is applied to them. TakeUntilDestroy drops the wait if
        /// the menu is destroyed first.
        /// </summary>
        void Awake()
        {
            customizationManager.Database
                .Where(x => x != null)
                .First()
                .TakeUntilDestroy(this)
                .Subscribe(database=>
                {
                    InitializeUI(database);

                    profileManager.customizationBroadcaster.SubscribeMy(HandleNewCustomizationData);
                    profileManager.displayNameBroadcaster.SubscribeMy(ApplyDisplayName);
                    profileManager.socialBroadcaster.SubscribeMy(ApplySocialData);
                });
        }

        /// <summary>
        /// Reset each time the menu opens; Cancel reads it to report how long the menu stayed open.
        /// </summary>
        double startCustomizationTimestamp;
        private void OnEnable()
        {
            state.IsActive
                .TakeUntilDisable(this)
                .Subscribe((isActive) => {
                    if (isActive) {
                        startCustomizationTimestamp = Time.realtimeSinceStartup;
                        RecenterScreen.isRunning = false;
                    } else {
                        RecenterScreen.isRunning = true;
                    }
                });
        }

        /// <summary>
        /// Each carousel callback stores the chosen ID in its slot of the working copy, redraws the
        /// preview and logs the change.
        /// </summary>
        private void InitializeUI(CustomizationDatabase database)
        {
            guiElements.socialElements.root.SetActive(false);

            // initialize customization icon carousels
            guiElements.modelSelector.Init(
                database: database,
                attributeID: CustomizationManager.MODEL_ATTRIBUTE_ID,
                callback: (LivatarCustomizationID id) => {
                    currentLivatarData.model = id;
                    RefreshLivatar();
                    analytics.LogEvent_AvatarCustomizationChanged("model", id.selectionID);
                }
            );
            guiElements.hatSelector.Init(
                database: database,
                attributeID: CustomizationManager.HAT_ATTRIBUTE_ID,
                callback: (LivatarCustomizationID id) => {
                    currentLivatarData.hat = id;
                    RefreshLivatar();
                    analytics.LogEvent_AvatarCustomizationChanged("hat", id.selectionID);
                }
            );
            guiElements.logoSelector.Init(
                database: database,
                attributeID: CustomizationManager.LOGO_ATTRIBUTE_ID,
                callback: (LivatarCustomizationID id) => {
                    currentLivatarData.logo = id;
                    RefreshLivatar();
                    analytics.LogEvent_AvatarCustomizationChanged("logo", id.selectionID);
                }
            );

            // initialize random name button
            guiElements.randomNameButton.onClick.AddListener(() =>
            {
                customizationManager.GenerateRandomName().First().Subscribe((randomName) =>
                {
                    guiElements.nameText.text = currentName = randomName;
                });
            });

            // initialize color options
            string[] buttonColors = database.collectionsData[0].colors;
            // Colors come from the first collection only. The loop stops at the shorter of the
            // color list and the button array. A string that fails to parse leaves its button with
            // no tint and no listener.
            for (int i = 0; i < buttonColors.Length && i < guiElements.colorButtons.Length; i++)
            {
                Color buttonColor;
                if (ColorUtility.TryParseHtmlString(buttonColors[i], out buttonColor))
                {
                    guiElements.colorButtons[i].image.color = buttonColor;
                    guiElements.colorButtons[i].button.onClick.AddListener(() =>
                    {
                        // The parsed color is stored as '#' plus six uppercase hex digits, so
                        // '#ff0000' becomes '#FF0000'.
                        currentLivatarData.color = "#" + ColorUtility.ToHtmlStringRGB(buttonColor);
                        RefreshLivatar();
                    });
                }
            }

            // initialize randomize button
            guiElements.randomizeButton.onClick.AddListener(() =>
            {
                // Randomize moves each carousel to its new pick and returns that ID, so the
                // carousels and the working copy show the same choice. The color is picked from
                // the first collection's color strings as listed.
                currentLivatarData.model = guiElements.modelSelector.Randomize();
                currentLivatarData.hat = guiElements.hatSelector.Randomize();
                currentLivatarData.logo = guiElements.logoSelector.Randomize();
                currentLivatarData.color = buttonColors[UnityEngine.Random.Range(0, buttonColors.Length)];
                // A connected social account keeps its own name, so only players without one get a
                // new random name.
                if (!hasSocialData) {
                    customizationManager.GenerateRandomName().First().Subscribe((randomName) =>
                    {
                        guiElements.nameText.text = currentName = randomName;
                    });
                }
                RefreshLivatar();

                analytics.LogEvent_AvatarCustomizationRandomized();
            });

            // initialize save and cancel buttons
            guiElements.saveButton.onClick.AddListener(() =>
            {
                // Clearing the shared state fires the view controller's Off animation and resumes
                // RecenterScreen before the data is saved.
                state.SetActive(false);
                Save();
            });
            guiElements.cancelButton.onClick.AddListener(() =>
            {
                state.SetActive(false);
                Cancel();
            });
        }

        /// <summary>
        /// Keeps the received data for Cancel, then loads it into the menu.
        /// </summary>
        void HandleNewCustomizationData(LivatarCustomizationData newCustomizationData)
        {
            currentCustomizationData = newCustomizationData;
            ApplyCustomizationData(newCustomizationData);
        }

        void ApplyCustomizationData(LivatarCustomizationData newCustomizationData)
        {
            // The working copy is built as a new object from the received data, and each carousel
            // is moved to the matching ID.
            currentLivatarData = new LivatarCustomizationData(newCustomizationData);
            guiElements.modelSelector.ApplyCustomizationToMenu(newCustomizationData.model);
            guiElements.hatSelector.ApplyCustomizationToMenu(newCustomizationData.hat);
            guiElements.logoSelector.ApplyCustomizationToMenu(newCustomizationData.logo);
            RefreshLivatar();
        }

        void ApplyDisplayName(string newName){
            guiElements.nameText.text = currentName = newName;
        }

        /// <summary>
        /// When connected, the profile picture area is shown and the random name button is hidden;
        /// otherwise the reverse.
        /// </summary>
        void ApplySocialData(SocialData newData)
        {
            hasSocialData = newData.IsConnected;
            guiElements.randomNameButton.gameObject.SetActive(!hasSocialData);

            guiElements.socialElements.root.SetActive(hasSocialData);
            if (hasSocialData) {
                guiElements.socialElements.profileImage.SetImage(newData.profilePicURL);
            }
        }

        /// <summary>
        /// The hat and model icons are tinted only when the working color parses, but the preview
        /// is rebuilt either way.
        /// </summary>
        void RefreshLivatar()
        {
            Color newColor;
            if (ColorUtility.TryParseHtmlString(currentLivatarData.color, out newColor))
            {
                guiElements.hatSelector.ApplyColorToIcons(newColor);
                guiElements.modelSelector.ApplyColorToIcons(newColor);
            }
            livatarBuilder.Refresh(currentLivatarData);
        }

        /// <summary>
        /// Does nothing before any customization data has arrived. One new GUID tags all three
        /// saved-attribute events, so they share an identifier for each save.
        /// </summary>
        public void Save()
        {
            if (currentLivatarData == null)
                return;

            profileManager.customizationBroadcaster.SetMyValue(currentLivatarData);
            if (!hasSocialData) {
                profileManager.randomNameBroadcaster.SetMyValue(currentName);
            }

            Guid g = System.Guid.NewGuid();
            analytics.LogEvent_AvatarCustomizationSaved("hat", currentLivatarData.hat.selectionID, g.ToString());
            analytics.LogEvent_AvatarCustomizationSaved("logo", currentLivatarData.logo.selectionID, g.ToString());
            analytics.LogEvent_AvatarCustomizationSaved("model", currentLivatarData.model.selectionID, g.ToString());
        }

        /// <summary>
        /// Reapplies the last received data if there is any, then logs the seconds since the menu
        /// last opened.
        /// </summary>
        public void Cancel()
        {
            if (currentCustomizationData != null)
                ApplyCustomizationData(currentCustomizationData);
            double secondsWatching = Time.realtimeSinceStartup - startCustomizationTimestamp;
            analytics.LogEvent_AvatarCustomizationExited(secondsWatching, "CancelButton");
        }

        /// <summary>
        /// Removes the three handlers added in Awake, passing the same method references.
        /// </summary>
        private void OnDestroy()
        {
            profileManager.customizationBroadcaster.UnsubscribeMy(HandleNewCustomizationData);
            profileManager.displayNameBroadcaster.UnsubscribeMy(ApplyDisplayName);
            profileManager.socialBroadcaster.UnsubscribeMy(ApplySocialData);
        }
    }
}
