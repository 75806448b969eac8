/*
 * Shows or hides a highlight for one action moment by polling about every half second of real time
 * from a coroutine that starts on the first Activated call. Activated only swaps the stored
 * moment, and the running loop picks it up on its next poll. When the computed state differs from
 * highlightRoot's active flag, the loop switches highlightRoot and gOToDeactivateWhenHighlighted
 * to opposite states.
 */
using RenderHeads.Media.AVProVideo;
using System.Collections;
using UnityEngine;
using Zenject;

namespace TaldeVik.Moments
{
    using MediaPlayer = RenderHeads.Media.AVProVideo.MediaPlayer;
    public class HighlighterMomentsTab : Coroutiner
    {
        [SerializeField]
        private GameObject highlightRoot;
        [SerializeField]
        private GameObject gOToDeactivateWhenHighlighted;

        /// <summary>
        /// The moment the polling loop checks; each Activated call replaces it without restarting
        /// the loop.
        /// </summary>
        private ActionMoment activeActionMoment;

        private const float selectRefreshTimeSec = 0.5f;
        /// <summary>
        /// Set inside the coroutine itself, so later Activated calls do not start a second loop.
        /// </summary>
        private bool coroutineStarted;

        [Inject(Optional = true)]
        private MediaPlayer mediaPlayer;
        [Inject]
        private Environment.EnvironmentProvider environmentProvider;

        public void Activated(ActionMoment actionMoment)
        {
            activeActionMoment = actionMoment;
            if (coroutineStarted == false)
            {
                StartPersistentCoroutine(HighlightElementCoroutine());
            }
        }

        private IEnumerator HighlightElementCoroutine()
        {
            coroutineStarted = true;
            // Starting at zero lets the first check run once half a second of real time has passed
            // since startup.
            float timeWhenSelect = 0;
            while (true)
            {
                // Real time is used, so the half-second interval does not change with
                // Time.timeScale.
                if (timeWhenSelect + selectRefreshTimeSec > Time.realtimeSinceStartup)
                {
                    yield return null;
                }
                else
                {
                    timeWhenSelect = Time.realtimeSinceStartup;

                    bool isActive = IsMomentActive(activeActionMoment, mediaPlayer);
                    // Objects are toggled only when the state changes, which avoids repeated
                    // SetActive calls on every poll.
                    if (highlightRoot.activeSelf != isActive)
                    {
                        GameObjectUtils.SetActiveSafely(highlightRoot, isActive);
                        GameObjectUtils.SetActiveSafely(gOToDeactivateWhenHighlighted, !isActive);
                    }
                }
                yield return null;
            }
        }

        private bool IsMomentActive(ActionMoment actionMoment, MediaPlayer mediaPlayerBase)
        {
            bool isActive = false;
            var currentContentVideo = environmentProvider.CurrentContentVideo.Value;
            var momentInfo = actionMoment.moment;
            bool isFake = momentInfo.is_fake;
            if (currentContentVideo != null && isFake == false)
            {
            }
            return isActive;
        }
    }
}
