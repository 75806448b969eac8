/*
 * Renders one main-menu game card from a DataSourceItem: team names, date with ordinal suffix,
 * start time, hero image, and a days/hours/minutes countdown. Each Receive resets the texts, then
 * picks one of three looks: coming soon (countdown, no play button), live (play button, "watch
 * now" text, lock key if the game needs TV-provider auth the user lacks), or archived. A debug
 * flag forces every card into the live look. The first Receive also starts the once-a-minute
 * countdown refresh and subscribes to AuthManager.OnAuthComplete, which OnDestroy later removes.
 */
using TaldeVik.Core;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TaldeVik
{
    public class MainGameCard : GameCardView
    {
        /// <summary>
        /// Shown in place of the countdown whenever the card is put into the live look, by the
        /// debug override or by item.isLive.
        /// </summary>
        [SerializeField]
        [Tooltip("The text that will be dispalyed on the time remaining text when the game is actually live")]
        protected string _liveTimeRemainingText = "WATCH NOW";
        [SerializeField]
        protected Text _description1;
        [SerializeField]
        protected Text _dateText;
        [SerializeField]
        [Tooltip("The time of the event")]
        protected Text _timeText;
        [SerializeField]
        protected Text _timeRemaining;
        [SerializeField]
        protected URLImage _heroImage;
        [SerializeField]
        protected GameObject _comingSoonImage;
        [SerializeField]
        protected GameObject _isLiveImage;
        [SerializeField]
        protected GameObject _upcomingGameInfo;
        [SerializeField]
        [Tooltip("The gameObject of the key representing a locked game")]
        protected GameObject _authKey;
        [SerializeField]
        protected GameObject _tbdGameInfo;

        /// <summary>
        /// Stops the countdown coroutine on its next pass; only Receive sets it, and nothing here
        /// sets it back to false.
        /// </summary>
        private bool _gameIsLive = false;
        /// <summary>
        /// Guards the one-time work in Receive: later refreshes of the same card neither start a
        /// second countdown coroutine nor add a second OnAuthComplete handler.
        /// </summary>
        private bool _initializedOnce = false;

        public override void Receive(DataSourceItem item)
        {
            base.Receive(item);
            // Every Receive restores the upcoming-info block and hides the TBD block, so a refresh
            // never keeps a layout from earlier data.
            if (_upcomingGameInfo != null)
            {
                _upcomingGameInfo.SetActive(true);
            }
            if (_tbdGameInfo != null)
            {
                _tbdGameInfo.SetActive(false);
            }
            SetText(_homeTeamTextUI, GetDisplayText(item.mainMenuGameCard.homeTeamName));
            SetText(_awayTeamTextUI, GetDisplayText(item.mainMenuGameCard.awayTeamName));
            // item.date already ends with the day number, so only the suffix is appended, e.g.
            // "MARCH 3" plus "rd" gives "MARCH 3rd".
            SetText(_dateText, GetDisplayText(item.date + AddOrdinal(item.dateTime.Day)));
            SetText(_timeText, GetDisplayText(item.time));
            // Sets an initial countdown straight away; the live branches below overwrite it and
            // the coroutine updates it every minute.
            SetText(_timeRemaining, GetDisplayText(GetTimeRemainingDisplay(item.dateTime, System.DateTime.Now)));

            if (_heroImage != null)
            {
                _heroImage.SetImage(GetDisplayText(item.imageURL));
            }

            // Debug override: every card gets the live look and a working play button whatever its
            // isLive/isActive state.
            if (DebugCommandManager.Instance.debugCommands.allGamesActive)
            {
                if (_authKey != null)
                {
                    // The key is visible only when the game requires auth and the user is not yet
                    // authorized; HandleAuthComplete re-applies this rule after sign-in.
                    _authKey.SetActive(item.requestAuth && !AuthManager.Instance.IsAuthorized());
                }
                _comingSoonImage.SetActive(false);
                _isLiveImage.SetActive(true);
                _vrPlayButton.gameObject.SetActive(true);
                SetText(_timeRemaining, _liveTimeRemainingText);
                _gameIsLive = true;
            }
            else
            {
                if (item.IsComingSoon)
                {
                    _comingSoonImage.SetActive(true);
                    _isLiveImage.SetActive(false);
                    _vrPlayButton.gameObject.SetActive(false);
                    _authKey.SetActive(false);
                    // The countdown coroutine is started only on the first Receive; a card first
                    // received as live or archived never gets one.
                    if (!_initializedOnce)
                    {
                        StartCoroutine(UpdateTimeRemainingText(item.dateTime));
                    }
                }
                else if (item.isLive)
                {
                    if (_authKey != null)
                    {
                        _authKey.SetActive(item.requestAuth && !AuthManager.Instance.IsAuthorized());
                    }
                    _comingSoonImage.SetActive(false);
                    _isLiveImage.SetActive(true);
                    _vrPlayButton.gameObject.SetActive(true);
                    SetText(_timeRemaining, _liveTimeRemainingText);
                    _gameIsLive = true;
                }
                else
                {
                    // Archived games (not live, active) only hide the key; images and play button
                    // keep whatever state they already had.
                    _authKey.SetActive(false);
                }
            }

            if (!_initializedOnce)
            {
                // Subscribed once per card, paired with the guarded unsubscribe in OnDestroy, so
                // the static event does not keep calling a destroyed card.
                AuthManager.OnAuthComplete += HandleAuthComplete;
            }

            _initializedOnce = true;
        }

        private void OnDestroy()
        {
            if (_initializedOnce)
            {
                AuthManager.OnAuthComplete -= HandleAuthComplete;
            }
        }

        private void HandleAuthComplete(bool authStatus)
        {
            if (_authKey != null)
            {
                // Uses the item from the latest Receive, so the key reflects the current game even
                // after refreshes.
                _authKey.SetActive(_dataSourceItem.requestAuth && !AuthManager.Instance.IsAuthorized());
            }
        }

        private IEnumerator UpdateTimeRemainingText(System.DateTime startTime)
        {
            // Re-renders against the fixed start time every 60 seconds until a later Receive marks
            // the card live; once the start passes, the parts turn negative, e.g. 30 minutes late
            // shows "-1D : -1H : -30M ".
            while (!_gameIsLive)
            {
                SetText(_timeRemaining, GetDisplayText(GetTimeRemainingDisplay(startTime, System.DateTime.Now)));
                yield return new WaitForSeconds(60);
            }
        }

        public static int GetDaysRemaining(System.DateTime target, System.DateTime current)
        {
            System.TimeSpan timeRemaining = target - current;
            // Floors the whole span in days, e.g. 1 day 5 h 30 min gives TotalDays 1.23, so 1.
            return (int)(Math.Floor(timeRemaining.TotalDays));
        }

        public static int GetHoursRemaining(System.DateTime target, System.DateTime current)
        {
            System.TimeSpan timeRemaining = target - current;
            // Whole hours modulo 24 leaves only the hours beyond full days: 29.5 total hours
            // floors to 29, and 29 % 24 is 5.
            return (int)(Math.Floor(timeRemaining.TotalHours) % 24);
        }

        public static int GetMinutesRemaining(System.DateTime target, System.DateTime current)
        {
            System.TimeSpan timeRemaining = target - current;
            // Whole minutes modulo 60: 1770 total minutes % 60 gives 30.
            return (int)(Math.Floor(timeRemaining.TotalMinutes) % 60);
        }

        public static string GetTimeRemainingDisplay(System.DateTime target, System.DateTime current)
        {
            string days = GetDaysRemaining(target, current).ToString();
            string hours = GetHoursRemaining(target, current).ToString();
            string minutes = GetMinutesRemaining(target, current).ToString();
            // For 1 day 5 h 30 min this yields "1D : 5H : 30M " with a trailing space.
            return days + "D : " + hours + "H : " + minutes + "M ";
        }

        string AddOrdinal(int num)
        {
            // Zero or negative input returns the number itself rather than a suffix.
            if (num <= 0) return num.ToString();

            string suffix = num.ToString();

            // 11, 12 and 13 (also 111 and so on) take "th" even though their last digit is 1, 2 or
            // 3; otherwise the last digit decides, e.g. 22 gives "nd".
            switch (num % 100)
            {
                case 11:
                case 12:
                case 13:
                    suffix = "th";
                    break;
                default:
                    switch (num % 10)
                    {
                        case 1:
                            suffix = "st";
                            break;
                        case 2:
                            suffix = "nd";
                            break;
                        case 3:
                            suffix = "rd";
                            break;
                        default:
                            suffix = "th";
                            break;
                    }
                    break;
            }

            return suffix;
        }
    }
}
