/*
 * Fills one moment card from an ActionMoment and remembers it, so PlayActionMoment can start that
 * moment later. Receive stops this view's coroutines first, then chooses between the push
 * notification UI and the game time and play button based on is_fake. It shows the outline for
 * important moments, sets the three texts and loads the thumbnail when a URL is present.
 */
using UnityEngine;
using TaldeVik.Customization;
using UnityEngine.UI;
using TaldeVik.Core;
using Zenject;

namespace TaldeVik.Moments
{
    public class MomentView : Coroutiner, IReceiver<ActionMoment>
    {
        [SerializeField] private Text title = null;
        [SerializeField] private Text description = null;
        [SerializeField] private Text gametimeText = null;
        [SerializeField] private URLImage thumbnail = null;
        [SerializeField] private GameObject outline = null;
        [SerializeField] private GameObject gameTimeContainer = null;
        [SerializeField] private Button gazePlayButton = null;
        [SerializeField] private GameObject _pushNotificationUI = null;
        /// <summary>
        /// Null until the first Receive; PlayActionMoment does nothing before then.
        /// </summary>
        private ActionMoment currentActionMomentItem = null;
        public int ID { get { return _id; } }
        int _id;

        public virtual void Receive(ActionMoment item)
        {
            // Stops work started for an earlier item, so it does not keep running after the view
            // shows a new moment.
            base.StopAllCoroutines();
            // These three toggles follow is_fake: a fake moment shows only the push notification
            // UI, and a real one shows only the game time and play button.
            GameObjectUtils.SetActiveSafely(_pushNotificationUI, item.moment.is_fake);
            GameObjectUtils.SetActiveSafely(gameTimeContainer, !item.moment.is_fake);
            GameObjectUtils.SetActiveSafely(gazePlayButton.gameObject, !item.moment.is_fake);
            GameObjectUtils.SetActiveSafely(outline, item.moment.is_important);
            TextUtils.SetText(title, item.moment.title);
            TextUtils.SetText(description, item.moment.description);
            TextUtils.SetText(gametimeText, item.moment.game_time);

            // With an empty URL, the error is logged and SetImage is not called, so any earlier
            // image stays on the thumbnail.
            if (!string.IsNullOrEmpty(item.moment.thumbnail) )
            {
                if(thumbnail!=null)
                    thumbnail.SetImage(item.moment.thumbnail);
            }
            else
            {
                Debug.LogError("thumbnail url is null or empty");
            }
            // Stored only after the view is filled, so PlayActionMoment always plays the moment
            // currently on screen.
            currentActionMomentItem = item;
        }

        public void PlayActionMoment()
        {
            if(currentActionMomentItem != null)
                currentActionMomentItem.playMoment();
        }
    }
}
