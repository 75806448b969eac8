/*
 * Follows the screen's fullscreen state: while fullscreen, the notification broadcaster is
 * disabled, and on entering fullscreen the animator's isShowing flag is set false. Leaving
 * fullscreen re-enables the broadcaster but leaves the animator unchanged.
 */
using System;
using TaldeVik.Notifications;
using TaldeVik.States;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.UI {
    public class ParseNotificationViewController : MonoBehaviour
    {
        [SerializeField]
        NotificationViewBroadcaster viewBroadcaster;

        [SerializeField]
        Animator animator;

        const string IsShowingHash = "isShowing";

        [Inject]
        ScreenState screenState;

        void Start()
        {
            screenState.IsFullscreen.TakeUntilDestroy(this).Subscribe(isFullscreen =>
            {
                viewBroadcaster.enabled = !isFullscreen;
            });

            screenState.IsFullscreen.TakeUntilDestroy(this).Where(isFullscreen => isFullscreen).Subscribe(_ =>
            {
                animator.SetBool(IsShowingHash, false);
            });
        }
    }
}
