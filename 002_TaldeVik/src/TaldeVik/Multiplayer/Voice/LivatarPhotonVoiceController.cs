/*
 * Runs on each networked voice object. For the owner, microphone transmission follows the local
 * mute setting and the voice network is connected. For other players, their audio source is muted
 * according to local mute choices for that user. The latest sample buffer from the speaker is
 * kept, and once per frame one value at the audio source's playback position is published, with
 * the owning player, through a static event. OnDestroy undoes the Start subscriptions through the
 * same _isMine branch.
 */
using UnityEngine;
using System;
using TaldeVik.Multiplayer.Voice;

namespace TaldeVik.Multiplayer.Voice
{
    [RequireComponent(typeof(PhotonVoiceRecorder), typeof(PhotonView))]
    public class LivatarPhotonVoiceController : MonoBehaviour
    {
        /// <summary>
        /// Static, so one listener hears samples from every voice object in the scene.
        /// </summary>
        public static event Action<float, PhotonPlayer> newVoiceSample;

        [SerializeField] PhotonView _photonView;
        [SerializeField] PhotonVoiceSpeaker speaker;
        [SerializeField] AudioSource _audioSource;
        [SerializeField] PhotonVoiceRecorder recorder;

        /// <summary>
        /// Cleared after each publish, so a buffer is reported at most once.
        /// </summary>
        private float[] currentSamples;



        private string _userId;
        private bool _isMine;

        void Awake()
        {
            // Subscribed in Awake, before Start, and removed in OnDestroy.
            speaker.newVoiceSample += this.HandleNewVoiceSample;
        }

        // Use this for initialization
        void Start()
        {
            // Replaces whatever was assigned in the inspector with the PhotonView on this object.
            _photonView = this.GetComponent<PhotonView>();
            _userId = _photonView.owner.UserId;
            _isMine = _photonView.isMine;

            if (_isMine)
            {
                VoiceManager.voiceStatusBroadcaster.SubscribeMy(HandleMyVoiceStatusChange);
                PhotonVoiceNetwork.Connect();
            }
            else
            {
                // Both the local mute list and that user's own voice status change can alter
                // whether they should be heard.
                VoiceManager.userMutedLocallyBroadcaster.SubscribeMy(HandleOtherVoiceStatusChanged);
                VoiceManager.voiceStatusBroadcaster.SubscribeOther(_userId, HandleOtherVoiceStatusChanged);
            }
        }

        //----------
        // Mute handling
        //----------

        void HandleMyVoiceStatusChange(VoiceStatus voiceStatus)
        {
            if (VoiceManager.GetMutedMy())
            {
                recorder.Transmit = false;
            }
            else
            {
                recorder.Transmit = true;
            }
        }

        void HandleOtherVoiceStatusChanged(VoiceStatus voiceStatus)
        {
            // The muted state is looked up per user, so whichever event arrived, the current value
            // is applied.
            var muted = VoiceManager.GetOtherUserMuted(_userId);
            if (muted)
            {
                _audioSource.mute = true;
            }
            else
            {
                _audioSource.mute = false;
            }
        }

        void Update()
        {
            if (currentSamples != null && newVoiceSample != null)
            {
                // The playback position wraps into the buffer; timeSamples 1030 with a 512-sample
                // buffer picks index 6.
                var sample = currentSamples[_audioSource.timeSamples % currentSamples.Length];
                if (_photonView.owner != null)
                {
                    newVoiceSample(sample, _photonView.owner);
                }
                // The buffer is dropped even when there is no owner to report.
                currentSamples = null;
            }
        }


        void OnDestroy()
        {
            speaker.newVoiceSample -= this.HandleNewVoiceSample;

            if (_isMine)
            {
                VoiceManager.voiceStatusBroadcaster.UnsubscribeMy(HandleMyVoiceStatusChange);
                PhotonVoiceNetwork.Disconnect();
            }
            else
            {
                VoiceManager.userMutedLocallyBroadcaster.UnsubscribeMy(HandleOtherVoiceStatusChanged);
                VoiceManager.voiceStatusBroadcaster.UnsubscribeOther(_userId, HandleOtherVoiceStatusChanged);
            }
        }

        void HandleNewVoiceSample(float[] samples)
        {
            currentSamples = samples;
        }
    }
}
