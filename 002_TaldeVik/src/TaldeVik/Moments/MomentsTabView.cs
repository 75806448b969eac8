/*
 * Keeps a copy of the last received moments and hands it to the scrollable list.
 * OnUserSubscribedToPush sends that same copy again so the list can be redrawn.
 */
using UnityEngine;
using TaldeVik.Customization;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace TaldeVik.Moments
{
    public class MomentsTabView : MonoBehaviour, IReceiver<ActionMoment[], bool>
    {
        [SerializeField] private ScrollableMomentList _listItem = null;


        List<ActionMoment> _originalMoments;
        public void Receive(ActionMoment[] items, bool addNotification)
        {
            // The array is copied into a new list, so later changes to the caller's array do not
            // reach redraws.
            _originalMoments = new List<ActionMoment>(items);
            PopulateView(_originalMoments);
        }

        private void OnUserSubscribedToPush()
        {
            // Null before the first Receive, when there is nothing to redraw.
            if (_originalMoments != null)
            {
                PopulateView(_originalMoments);
            }
        }

        void PopulateView(List<ActionMoment> moments)
        {
            _listItem.UpdateData(moments);
        }
    }
}
