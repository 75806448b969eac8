/*
 * A pooled home-screen tile that shows one piece of content and either starts loading it or
 * schedules a reminder, depending on its state. ConfigureFor fills the texts, date tag, lock and
 * outline, and wires the button to the injected loader. The selected and error signals are shared
 * by every tile: they dim and block all tiles during a load and restore them on failure. The
 * nested Pool hides, cleans and reparents tiles, and CleanItem ends the previous configuration's
 * subscriptions so a reused tile does not react twice.
 */
using System;
using TaldeVik.Core;
using TaldeVik.Analytics;
using TaldeVik.Environment;
using TaldeVik.PushNotifications;
using TaldeVik.Security;
using TaldeVik.Utils;
using Zenject;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using LorraRex;
using TaldeVik.Data.Repositories;

namespace TaldeVik.Discovery
{
    public class ContentTile : MonoBehaviour
    {
        public class Pool : MemoryPool<ContentTile>
        {
            /// <summary>
            /// Overwritten on each creation with the new tile's parent; despawned tiles are
            /// returned under it.
            /// </summary>
            private Transform poolParent;

            protected override void OnCreated(ContentTile item)
            {
                item.gameObject.SetActive(false);
                // Cleaned before any configure; both disposables are still null here, which
                // CleanItem tolerates.
                item.CleanItem();
                poolParent = item.transform.parent;
            }

            protected override void OnDespawned(ContentTile item)
            {
                item.CleanItem();
                item.gameObject.SetActive(false);
                // Passing false keeps the tile's local position, rotation and scale instead of its
                // world placement.
                item.transform.SetParent(poolParent, false);
            }

            protected override void Reinitialize(ContentTile item)
            {
                // Cleaned again on every spawn, so leftovers from the last use are gone before the
                // caller runs ConfigureFor.
                item.CleanItem();
                item.gameObject.SetActive(true);
            }
        }

        [Inject] private PushNotifications.IPushNotificationsController pushNotificationsController;
        /// <summary>
        /// Loader that the click pipeline calls; HomeInstaller binds the authentication proxy for
        /// ContentTile.
        /// </summary>
        [Inject] private IContentLoader home;
        [Inject] private ContentSelectedSignal contentSelectedSignal;
        [Inject] private ContentLoadErrorSignal contentLoadErrorSignal;
        [Inject] private IContentRepository contentRepository;
        [SerializeField] public Core.URLImage backgroundImage = null;
        [SerializeField] public Sprite loadingImage;
        [Inject] private IAuthorizationService authService;
        [Inject] private EnvironmentProvider environmentProvider;

        // SUBJECTS
        private readonly Subject<SpotlightIntents.SelectContentIntent> selectGameSubject
        = new Subject<SpotlightIntents.SelectContentIntent>();

        // BUTTON (WATCH NOW) AND TEXT
        [SerializeField]
        public Button button;
        [SerializeField]
        public Image buttonImage;
        [SerializeField]
        public Image authLockImage;
        [SerializeField]
        public Image outlineImage;
        [SerializeField]
        public Sprite remindMe;
        [SerializeField]
        public Sprite watchNow;
        [SerializeField]
        public TMPro.TextMeshProUGUI buttonText;

        [SerializeField]
        public TMPro.TextMeshProUGUI titleA;
        [SerializeField]
        public TMPro.TextMeshProUGUI titleB;

        [SerializeField]
        public TMPro.TextMeshProUGUI subtitleA;
        [SerializeField]
        public TMPro.TextMeshProUGUI subtitleB;
        [SerializeField]
        public TMPro.TextMeshProUGUI tagA;
        [SerializeField]
        public TMPro.TextMeshProUGUI tagB;

        [SerializeField]
        public Image tagBImage;
        [SerializeField]
        public GameObject tagBgameObject;

        // LOADING SPINNER
        [SerializeField]
        public GameObject loadingSpinner;

        [SerializeField]
        private Canvas rootCanvas;
        [SerializeField]
        private CanvasGroup canvasGroup;

        /// <summary>
        /// Format used for content whose date is still ahead; DATE_FORMAT_YEAR is used for content
        /// whose date has passed.
        /// </summary>
        [SerializeField]
        private string DATE_FORMAT_TIME;
        [SerializeField]
        private string DATE_FORMAT_YEAR;

        /// <summary>
        /// Kept apart from disposables because a click disposes it before the load fires the
        /// signal, so the clicked tile does not dim itself.
        /// </summary>
        private IDisposable contentSelectedDisposable;
        /// <summary>
        /// Holds the load-button subscription; it is replaced on each ConfigureFor and disposed by
        /// CleanItem.
        /// </summary>
        private CompositeDisposable disposables;

        /// <summary>
        /// Listens for click to let user select current spotlight.
        /// </summary>
        /// <param name="content"></param>
        public void ConfigureFor(Data.Content content)
        {
            // A fresh container is needed each call: CleanItem disposed the old one, and a
            // disposed CompositeDisposable disposes anything added to it at once.
            disposables = new CompositeDisposable();

            transform.Reset();

            // default values for preview 
            backgroundImage.RawImage.texture = loadingImage.texture; // spinner gif
            // Turns raycasts back on in case the tile was last used as an empty placeholder.
            SetIsEmptyTile(false);

            //adds the lock if the user needs authentication and isn't authenticated
            if (content.requires_auth && !authService.IsAuthorized.Value)
            {
                // The authorization value is read once here, so the lock stays shown after sign-in
                // until the tile is configured again.
                authLockImage.gameObject.SetActive(true);
            }
            else
            {
                authLockImage.gameObject.SetActive(false);
            }

            // outline the spotlight that is active
            if (environmentProvider.CurrentContent.Value == null)
            {
                // The outline shows only on the tile whose id equals the environment's current
                // content; with no current content, no tile is outlined.
                outlineImage.gameObject.SetActive(false);
            }
            else if (environmentProvider.CurrentContent.Value.id == content.id)
            {
                outlineImage.gameObject.SetActive(true);
            }
            else
            {
                outlineImage.gameObject.SetActive(false);
            }

            // Set Container Texts
            if (titleA != null)
            {
                // Each text comes from the asset with the matching key; if no asset has that key,
                // the text becomes null.
                titleA.text = content.text_assets.FirstOrDefault(asset => asset.key == "cdi-title-a")?.text;
            }

            if (titleB != null)
            {
                titleB.text = content.text_assets.FirstOrDefault(asset => asset.key == "cdi-title-b")?.text;
            }

            if (subtitleA != null)
            {
                subtitleA.text = content.text_assets.FirstOrDefault(asset => asset.key == "cdi-subtitle-a")?.text;
            }

            if (subtitleB != null)
            {
                subtitleB.text = content.text_assets.FirstOrDefault(asset => asset.key == "cdi-subtitle-b")?.text;
            }

            if (tagBgameObject != null)
            {
                // Tag B shows only for live and on-demand content. Live content gets one localized
                // label on red, and anything else gets CDI_TAG_LATEST on grey (85,85,85).
                tagBgameObject.SetActive(content.state == "live" || content.state == "on-demand");
            }
            
            if (tagB != null)
            {   
                tagB.text = content.state == "live" ? LocManager.LocalizeString("PAFXEF9GL5") : LocManager.LocalizeString("CDI_TAG_LATEST");
                if(tagBImage != null)
                {
                    tagBImage.color = content.state == "live" ? Color.red : new Color(85/255f,85/255f,85/255f,1);
                }
            }

            if (loadingSpinner != null)
            {
                loadingSpinner.SetActive(false);
            }

            /* TIME/DATE TAG */
            if (DateTime.TryParse(content.date, null, System.Globalization.DateTimeStyles.RoundtripKind, out DateTime parsedDate))
            {
                if (tagA != null)
                {
                    // If the date fails to parse, this block is skipped and tagA keeps the empty
                    // text CleanItem gave it; RoundtripKind keeps a Z or offset suffix's kind.
                    string displayDate = string.Empty;
                    var cultureInfo = LocUtils.GetCurrentCultureInfoSupportedByLocalization();
                    // Compared against local now, and both branches go through FixTime and the
                    // culture supported by localization.
                    if (DateTime.Now > parsedDate)
                    {
                        // Date is in the past
                        DateTime fixedDate = parsedDate.FixTime();
                        displayDate = fixedDate.ToString(DATE_FORMAT_YEAR, cultureInfo);
                    }
                    else
                    {
                        // Date is in the future
                        displayDate = parsedDate.FixTime().ToString(DATE_FORMAT_TIME, cultureInfo);
                    }
                    var textInfo = cultureInfo.TextInfo;
                    
                    // Title case follows the culture's rules, e.g. "friday, evening" becomes
                    // "Friday, Evening".
                    displayDate = textInfo.ToTitleCase(displayDate);
                    tagA.text = displayDate;
                }
            }

            // Conditionally enabled based on content, check for when we still want to display games before they should be loadable
            if (content.state != "on-demand-upcoming" || SROptions.Current.AllGamesActive)
            {
                // Reached when the state is anything but on-demand-upcoming, or when
                // AllGamesActive forces every game to be loadable.
                buttonText.text = LocManager.LocalizeString("TC76PU8E9N"); //WATCH_LIVE_BUTTON
                buttonImage.sprite = watchNow;

                // Start Loading Button
                button.OnClickAsObservable()
                .Do(_ =>
                {
                    // Drops this tile's selected-signal listener before the load fires the signal,
                    // so only the other tiles dim.
                    contentSelectedDisposable?.Dispose();

                    ActivateButton(false);
                    loadingSpinner.SetActive(true);

                    // The chained assignment sets both the exit and entry contexts to MainMenu.
                    GameAnalytics.GameExitedContext = GameAnalytics.GameEnteredContext = "MainMenu";
                })
                .SelectMany(_ =>
                {
                    // SelectMany starts one load per click; with the proxy, the returned stream
                    // may not emit until the user signs in. The subscription goes into
                    // disposables, so cleaning the tile stops it.
                    return home.LoadContent(content);
                })
                .Subscribe()
                .AddTo(disposables); // auto dispose for preventing multi subscribe
            }
            else
            {
                // The reminder flag is stored in PlayerPrefs per content id as the string "true"
                // or "false", and it defaults to "false".
                var subscribedToNotification = PlayerPrefs.GetString("SUBSCRIBED_TO_PUSH_NOTIFICATION_FOR_" + content.id, "false");
                if (subscribedToNotification == "false")
                {
                    buttonText.text = LocManager.LocalizeString("NUEH32991V"); //PUSH_NOTIFICATION_BUTTON
                    buttonImage.sprite = remindMe;

                    // First() takes a single click, and the flag is written only after the local
                    // notification has been sent.
                    button.OnClickAsObservable().First().Subscribe(_ =>
                    {
                        if (DateTime.TryParse(content.date, out DateTime localTime))
                        {
                            // The notification text fills the localized pattern with the two
                            // titles shown on this tile.
                            pushNotificationsController.SendLocalNotification(localTime, string.Format(LocManager.LocalizeString("WATCH_A_VS_B_PUSH_NOTIFICATION"), titleA.text, titleB.text), LocManager.LocalizeString("NOW_IN_VR_PUSH_NOTIFICATION"), content.id);
                            buttonText.text = LocManager.LocalizeString("WILL_REMIND_YOU_PUSH_NOTIFICATION"); //PUSH_NOTIFICATION_BUTTON_WHEN_BUTTON_IS_CLICKED
                            PlayerPrefs.SetString("SUBSCRIBED_TO_PUSH_NOTIFICATION_FOR_" + content.id, "true");
                        }
                    });
                }
                else
                {
                    buttonText.text = LocManager.LocalizeString("WILL_REMIND_YOU_PUSH_NOTIFICATION"); //PUSH_NOTIFICATION_BUTTON_WHEN_BUTTON_IS_CLICKED
                    buttonImage.sprite = remindMe;
                    // Already subscribed, so the button shows the reminder text and cannot be
                    // pressed.
                    button.interactable = false;
                }
            }

            // Runs when any tile's load fires the signal: this tile hides its button, stops
            // blocking raycasts and drops to half alpha.
            contentSelectedDisposable = contentSelectedSignal
            .AsObservable
            .Subscribe(_ =>
            {
                ActivateButton(false);
                // dim content on other tiles
                canvasGroup.alpha = 0.5f;
            });


            // On a load error the tile gets its button, full alpha and a hidden spinner back.
            // TakeUntilDisable ends this when the tile is disabled, as the pool does on despawn.
            contentLoadErrorSignal
            .AsObservable
            .TakeUntilDisable(gameObject)
            .Subscribe(_ =>
            {
                ActivateButton(true);
                canvasGroup.alpha = 1f;
                loadingSpinner.SetActive(false);
            });

            // As the last sibling, the tile comes after earlier-configured tiles in layout and
            // draws over them.
            transform.SetAsLastSibling();
        }

        /// <summary>
        /// Showing or hiding the button also toggles raycast blocking, so a hidden button leaves
        /// the whole tile unclickable.
        /// </summary>
        private void ActivateButton(bool isActive)
        {
            button.gameObject.SetActive(isActive);
            canvasGroup.blocksRaycasts = isActive;
        }

        /// <summary>
        /// Undoes what ConfigureFor sets and ends its subscriptions. It works before the first
        /// configure because both disposables are null-checked.
        /// </summary>
        private void CleanItem()
        {
            SetIsEmptyTile(false);

            contentSelectedDisposable?.Dispose();
            disposables?.Dispose();

            backgroundImage?.SetToDefaultImage();

            button.onClick.RemoveAllListeners();
            // Reset because a reminder tile that was already subscribed disables the button.
            button.interactable = true;
            transform.position = Vector3.zero;

            buttonText.text = string.Empty;

            if (titleA != null)
            {
                titleA.text = string.Empty;
            }

            if (titleB != null)
            {
                titleB.text = string.Empty;
            }

            if (subtitleA != null)
            {
                subtitleA.text = string.Empty;
            }

            if (subtitleB != null)
            {
                subtitleB.text = string.Empty;
            }

            if (tagA != null)
            {
                tagA.text = string.Empty;
            }

            if (tagB != null)
            {
                tagB.text = string.Empty;
            }
            
            if (loadingSpinner != null)
            {
                loadingSpinner.SetActive(false);
            }

            button.gameObject.SetActive(true);
            canvasGroup.alpha = 1f;

            buttonImage.sprite = watchNow;

            rootCanvas.overrideSorting = true;

            if (tagBgameObject != null)
            {
                tagBgameObject.SetActive(false);
            }
        }

        /// <summary>
        /// True marks a placeholder tile: it stops blocking raycasts and shows the default image.
        /// False only restores raycasts. Without a canvas group the method does nothing.
        /// </summary>
        public void SetIsEmptyTile(bool isEmpty)
        {
            if (canvasGroup == null)
            {
                return;
            }

            canvasGroup.blocksRaycasts = !isEmpty;

            if (isEmpty)
            {
                backgroundImage?.SetToDefaultImage();
            }
        }

        public enum TileType
        {
            Featured,
            Normal4X3,
            Hero
        }
    }
}
