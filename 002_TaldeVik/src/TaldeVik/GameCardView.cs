/*
 * Fills a menu game card from a DataSourceItem: team abbreviations, the local day and month of the
 * start time, the sport icon, and play buttons for VR and magic window mode. After the user
 * presses a play button, the item's LoadingAssetBundles events update the progress bar. Preloaded
 * games get a fake fill, and FinalizedEnteringGame runs the bar to full. Reactivating the VOD menu
 * clears the play flag, so later loading events are ignored. Subscriptions to the item and to
 * static events are released in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using TaldeVik.Customization;
using System;
using System.Collections.Generic;

namespace TaldeVik
{
    public class GameCardView : MonoBehaviour, IReceiver<DataSourceItem>
    {
        static Dictionary<string, int> monthDict;

        [Tooltip( "The home team text component" )]
        [SerializeField]
        protected Text _homeTeamTextUI;

        [SerializeField]
        [Tooltip( "The away team text component" )]
        protected Text _awayTeamTextUI;

        [Tooltip( "The day of month text component" )]
        [SerializeField]
        protected Text _dayText;

        [Tooltip( "The month text component" )]
        [SerializeField]
        protected Text _monthText;

        [Tooltip( "The image that represents the progressbar." )]
        [SerializeField]
        protected Image _progressBar;

        [SerializeField]
        [Tooltip( "The button that will be used to activate the click action that is sent" )]
        protected VRButton _vrPlayButton;

        [Tooltip( "The button that will be used for magic window mode" )]
        [SerializeField]
        protected VRButton _magicWindowPlayButton;

        [SerializeField]
        [Tooltip( "This object will be turned on in magic window mode when the game card is pressed." )]
        protected Image _selectedState;

        [Tooltip( "The button that will be used to activate the click action that is sent" )]
        [SerializeField]
        protected Image _soccerIcon;

        [SerializeField]
        [Tooltip( "The button that will be used to activate the click action that is sent" )]
        protected Image _footballIcon;

        [SerializeField]
        protected bool _forceMonthCapitalization;

        //Used to store copy of action which we'll use if you choose to play in magic window mode
        protected DataSourceItem _dataSourceItem;
        /// <summary>
        /// Added to fillAmount as speed × Time.deltaTime each frame, so 0.1 fills an empty bar in
        /// about 10 seconds.
        /// </summary>
        private float _fakedProgressBarSpeed = 0.1f; //time interval to wait before updating progress bar

        /// <summary>
        /// Set by either play button and cleared when the VOD menu is reactivated. It gates
        /// UpdateProgressBar.
        /// </summary>
        private bool _userInitiatedLoadGameAction;
        /// <summary>
        /// Marks that the first-time subscriptions in Receive have been made, so they are not
        /// repeated on a reused card.
        /// </summary>
        private bool _receivedItemOnce;
        private bool _loadingEventIsRegistered;

        protected static void SetText( Text textObject, string text, bool forceUpper = false )
        {
            // The comparison uses the text before upper-casing, so with forceUpper and lower-case
            // input the text is reassigned on every call. A null Text is ignored.
            if (textObject != null && textObject.text != text)
            {
                textObject.text = forceUpper ? text.ToUpper() : text;
            }
        }

        /// <summary>
        /// For example, ("Barcelona", true, 3) returns "BAR". A null or empty value returns an
        /// empty string, and numCharacters -1 means no cut.
        /// </summary>
        protected static string GetDisplayText( string value, bool toUpper = false, int numCharacters = -1 )
        {
            if (string.IsNullOrEmpty( value ))
            {
                return string.Empty;
            }

            if (toUpper)
            {
                value = value.ToUpper();
            }

            if (numCharacters > -1 && value.Length > numCharacters)
            {
                value = value.Substring( 0, numCharacters );
            }
            return value;
        }

        /// <summary>
        /// Populates the data.
        /// </summary>
        /// <param name="item">Item holding the game card data and the click action.</param>
        public virtual void Receive( DataSourceItem item )
        {
            // item and its mainMenuGameCard are used here without checks, so both must be
            // non-null.
            SetText( _homeTeamTextUI, GetDisplayText( item.mainMenuGameCard.homeTeamAbbreviation ) );
            SetText( _awayTeamTextUI, GetDisplayText( item.mainMenuGameCard.awayTeamAbbreviation ) );

            if (!string.IsNullOrEmpty( item.mainMenuGameCard.startsAt ))
            {
                // DateTime.Parse uses the current culture and throws on text it can't read. The
                // conversion to local time can move the day, and sometimes the month, across a
                // boundary.
                DateTime time = DateTime.Parse( item.mainMenuGameCard.startsAt ).ToLocalTime();
                SetText( _dayText, time.Day.ToString() );
                SetText( _monthText, GetMonthAbr( time.Month ), _forceMonthCapitalization );
            }

            // On the first call nothing is registered yet; registration happens at the bottom of
            // this method.
            if (_receivedItemOnce && _dataSourceItem != item)
            {
                // A reused card moves its loading handler from the old item to the new one.
                UnregisterLoadingEvent();
                _dataSourceItem = item;
                RegisterLoadingEvent();
            }
            _dataSourceItem = item;
            if (_vrPlayButton != null)
            {
                // Buttons are re-wired on every Receive; their callbacks read _dataSourceItem, so
                // they always act on the latest item.
                _vrPlayButton.Init( PlayInVRMode );
            }

            if (_magicWindowPlayButton != null)
            {
                _magicWindowPlayButton.Init( PlayInMagicWindow );
            }

            // An unknown sport leaves both icons as they were, possibly from a previous item on a
            // reused card.
            switch (item.mainMenuGameCard.sportName)
            {
                case "college-football":
                    if (_footballIcon != null)
                        _footballIcon.gameObject.SetActive( true );
                    if (_soccerIcon != null)
                        _soccerIcon.gameObject.SetActive( false );
                    break;
                case "soccer":
                    if (_footballIcon != null)
                        _footballIcon.gameObject.SetActive( false );
                    if (_soccerIcon != null)
                        _soccerIcon.gameObject.SetActive( true );
                    break;
                default:
                    break;
            }

            // Receive may run many times for a reused card; the menu handler is hooked only the
            // first time.
            if (_dataSourceItem != null && !_receivedItemOnce)
            {
                RegisterLoadingEvent();
                // Subscribed only once; OnDestroy removes it only when _receivedItemOnce is true.
                MainMenuManager.MainMenuActivated += OnMainMenuReActivated;
                _receivedItemOnce = true;
            }
        }

        private void OnMainMenuReActivated(MainMenuManager.MenuObject.MenuName name)
        {
            if (name == MainMenuManager.MenuObject.MenuName.VOD)
            {
                // Going back to the VOD menu means the user left or cancelled the game. Later
                // loading events are ignored until play is pressed again.
                _userInitiatedLoadGameAction = false;
            }
        }

        void PlayInVRMode()
        {
            if (_dataSourceItem.clickAction != null)
            {
                _userInitiatedLoadGameAction = true;
                _dataSourceItem.clickAction();
            }
        }

        private System.Collections.IEnumerator CompleteLoader()
        {
            //rounding is done here to speed up the progress if user has already made a selection
            int percent = Mathf.CeilToInt( _progressBar.fillAmount * 100 );
            float interval = 0.0f;

            // For example, a fill of 0.25 gives percent 25 and an interval of 2/75 s, about 0.027
            // s. That is 76 steps, about 2 seconds.
            if (percent != 100)
            {
                interval = 2.0f / (100 - percent);
            }
            else
            {
                interval = 0.02f;
            }

            for (int x = percent; x <= 100; x++)
            {
                _progressBar.fillAmount = x / 100f;
                yield return new WaitForSeconds( interval );
            }
        }

        /// <summary>
        /// Starts Game in Magic Window Mode
        /// </summary>
        void PlayInMagicWindow()
        {
            // Requires magic window mode and a click action. The selected state is shown before
            // the action runs.
            if (PlatformManager.IsMagicWindow() && _dataSourceItem.clickAction != null)
            {
                _userInitiatedLoadGameAction = true;
                if (_selectedState != null)
                {
                    _selectedState.gameObject.SetActive( true );
                }
                _dataSourceItem.clickAction();
            }
        }

        void OnLoadingAssetBundles()
        {
            UpdateProgressBar();
        }

        void UpdateProgressBar()
        {
            if (!_userInitiatedLoadGameAction)
            {
                return;
            }

            // Shown on every loading update after a play press, whichever button was used.
            if (_selectedState != null)
            {
                _selectedState.gameObject.SetActive( true );
            }

            if (_dataSourceItem.preloadedGame)
            {
                // Preloaded games start a fake fill instead of reading the item's progress.
                StartFakeSpinnerAnimation();
            }
            else
            {
                if (_progressBar != null)
                {
                    // Keeps a single subscription across loading updates; OnEnteredGame removes it.
                    MainMenuViewController.FinalizedEnteringGame -= OnEnteredGame;
                    // Removing before adding keeps a single subscription, so OnEnteredGame starts
                    // CompleteLoader only once per entry.
                    MainMenuViewController.FinalizedEnteringGame += OnEnteredGame;
                    if (_dataSourceItem.isDownloading)
                    {
                        _progressBar.gameObject.SetActive( true );
                        // item.loading is used directly as the 0–1 fill fraction.
                        _progressBar.fillAmount = _dataSourceItem.loading;
                    }
                    else
                    {
                        _progressBar.gameObject.SetActive( false );
                    }
                }
            }
        }

        void StartFakeSpinnerAnimation()
        {
            //This game is preloaded and so we won't ever get progress updates
            //So set it manually to match
            StartCoroutine( AnimateProgressBar( _fakedProgressBarSpeed ) );

            // Unregistering after the first call means later loading events can't start more
            // fake-fill coroutines.
            UnregisterLoadingEvent();
        }

        void OnEnteredGame()
        {
            if (_progressBar != null)
            {
                StartCoroutine( CompleteLoader() );
            }
            // The handler removes itself, so one game entry completes the bar once.
            MainMenuViewController.FinalizedEnteringGame -= OnEnteredGame;
        }

        System.Collections.IEnumerator AnimateProgressBar( float speed )
        {
            MainMenuViewController.FinalizedEnteringGame -= OnEnteredGame;
            MainMenuViewController.FinalizedEnteringGame += OnEnteredGame;
            // Runs until StopAllCoroutines or deactivation. Unity clamps fillAmount to 0–1, so the
            // bar stays full once it reaches 1.
            while (true)
            {
                if (_progressBar != null)
                {
                    _progressBar.gameObject.SetActive( true );
                    _progressBar.fillAmount += speed * Time.deltaTime;
                }
                yield return new WaitForEndOfFrame();
            }
        }

        void OnDestroy()
        {
            // Static events would otherwise keep references to this destroyed card.
            StopAllCoroutines();
            MainMenuViewController.FinalizedEnteringGame -= OnEnteredGame;
            UnregisterLoadingEvent();
            if (_receivedItemOnce)
            {
                MainMenuManager.MainMenuActivated -= OnMainMenuReActivated;
            }
        }

        void RegisterLoadingEvent()
        {
            if (_loadingEventIsRegistered)
            {
                return;
            }

            // _dataSourceItem must be non-null here. The flag prevents a second subscription,
            // which would make each loading event update the bar twice.
            _dataSourceItem.LoadingAssetBundles += OnLoadingAssetBundles;
            _loadingEventIsRegistered = true;
        }

        void UnregisterLoadingEvent()
        {
            if (!_loadingEventIsRegistered)
            {
                return;
            }

            if (_dataSourceItem != null)
            {
                _dataSourceItem.LoadingAssetBundles -= OnLoadingAssetBundles;
            }
            _loadingEventIsRegistered = false;
            if (_dataSourceItem != null)
            {
                _dataSourceItem.LoadingAssetBundles -= OnLoadingAssetBundles;
            }
        }

        /// <summary>
        /// Maps 1–12 to English three-letter abbreviations regardless of culture, such as 3 to
        /// "Mar". Any other number returns an empty string.
        /// </summary>
        public string GetMonthAbr( int i )
        {
            switch (i)
            {
                case 1: return "Jan";
                case 2: return "Feb";
                case 3: return "Mar";
                case 4: return "Apr";
                case 5: return "May";
                case 6: return "Jun";
                case 7: return "Jul";
                case 8: return "Aug";
                case 9: return "Sep";
                case 10: return "Oct";
                case 11: return "Nov";
                case 12: return "Dec";
                default:
                    break;
            }
            return string.Empty;
        }
    }
}
