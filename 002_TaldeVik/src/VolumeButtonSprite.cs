/*
 * Shows the mute sprite while the shared MediaPlayerState volume is exactly 0 and the unmuted
 * sprite otherwise. It resubscribes on each enable and drops the subscription on disable.
 */
using System;
using TaldeVik.States;
using Redux;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class VolumeButtonSprite : MonoBehaviour
{
    [SerializeField] private Sprite muteSprite;
    [SerializeField] private Sprite unMutedSprite;
    [SerializeField] private Image volumeIcon;
    
    [Inject] private Store store;
    [Inject] private MediaPlayerState mediaPlayerState;

    private void OnEnable()
    {
        mediaPlayerState.MediaPlayerVolume.TakeUntilDisable(this).Subscribe(volume =>
        {
            volumeIcon.sprite = volume == 0f ? muteSprite : unMutedSprite;
        });
    }
}
