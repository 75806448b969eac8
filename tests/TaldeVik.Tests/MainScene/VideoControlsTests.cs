using System.Linq;
using RenderHeads.Media.AVProVideo;
using TaldeVik.Services.VrInput;
using TaldeVik.States;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TaldeVik.Tests.MainScene
{
    /// <summary>The video controls of the main scene on a tablet (magic window): fullscreen, gyro lock, back,
    /// audio tracks and the buffering notice.</summary>
    public class VideoControlsTests : EnvironmentTest
    {
        /// <summary>A control of the video UI, shown or hidden.</summary>
        static T Control<T>() where T : Component
        {
            return Object.FindObjectsOfType<Canvas>().Select(c => c.GetComponentInChildren<T>(true)).First(c => c != null);
        }

        static void Click<T>() where T : Component
        {
            Control<T>().GetComponent<Button>().onClick.Invoke();
        }

        static ScreenState Screen
        {
            get { return Scene.Resolve<ScreenState>(); }
        }

        static void Fire(MediaPlayerEvent.EventType type)
        {
            Player.Events.Invoke(Player, type, default(ErrorCode));
        }

        [Fact]
        public void TheFullscreenToggleZoomsOnTheTvScreenAndBackEachAfterItsTransition()
        {
            Open("rsn-ch1");
            Assert.True(Until(() => Playing("rsn-ch1") && Control<FullScreenToggle>().gameObject.activeSelf));
            var camera = Scene.Resolve<IVrHeadset>().Camera;

            Click<FullScreenToggle>();
            Assert.True(Until(() => Screen.IsFullscreen.Value));
            Assert.True(Screen.IsTransitioning.Value);
            Assert.False(Control<FullScreenToggle>().gameObject.activeSelf);
            EngineLoop.Run(1f);
            Assert.True(Until(() => !Screen.IsTransitioning.Value));
            Assert.True(Control<FullScreenToggle>().gameObject.activeSelf);
            Assert.Equal("DisableFullScreen", Control<FullScreenToggle>().GetComponent<Image>().sprite.name);
            Assert.Equal(45f, camera.fieldOfView);

            Click<FullScreenToggle>();
            Assert.True(Until(() => !Screen.IsFullscreen.Value && Screen.IsTransitioning.Value));
            EngineLoop.Run(0.5f);
            Assert.True(Until(() => !Screen.IsTransitioning.Value));
            Assert.Equal("EnableFullScreen", Control<FullScreenToggle>().GetComponent<Image>().sprite.name);
            Assert.Equal(50f, camera.fieldOfView);
        }

        [Fact]
        public void AVideoEndingDuringTheFullscreenTransitionLeavesFullscreenAfterItsOwnTimer()
        {
            Open("rsn-ch1");
            Assert.True(Until(() => Playing("rsn-ch1") && Control<FullScreenToggle>().gameObject.activeSelf));
            Click<FullScreenToggle>();
            Assert.True(Until(() => Screen.IsFullscreen.Value));

            Fire(MediaPlayerEvent.EventType.FinishedPlaying);
            Assert.True(Until(() => !Screen.IsFullscreen.Value));
            EngineLoop.Run(0.5f);
            Assert.True(Until(() => !Screen.IsTransitioning.Value));
            EngineLoop.Run(1f);
            Assert.False(Screen.IsTransitioning.Value);

            Click<FullScreenToggle>();
            Assert.True(Until(() => Screen.IsFullscreen.Value));
            EngineLoop.Run(1f);
            Assert.True(Until(() => !Screen.IsTransitioning.Value));
        }

        [Fact]
        public void TheGyroToggleLocksAndUnlocksTheGyroOutsideFullscreen()
        {
            Open("rsn-ch1");
            Assert.True(Until(() => Playing("rsn-ch1") && Control<GyroLockingToggle>().gameObject.activeSelf));

            // The rig's GyroCamera turns the magic-window view by the gyro's rate while unlocked.
            var view = Scene.Resolve<IVrHeadset>().Camera.transform.parent;
            Input.gyro.rotationRateUnbiased = new Vector3(0f, -1f, 0f);
            Click<GyroLockingToggle>();
            Assert.True(Screen.IsGyroLocked.Value);
            Assert.Equal("GyroLocked", Control<GyroLockingToggle>().GetComponent<Image>().sprite.name);
            var yaw = view.eulerAngles.y;
            EngineLoop.Run(0.2f);
            Assert.Equal(yaw, view.eulerAngles.y);
            Click<GyroLockingToggle>();
            Assert.False(Screen.IsGyroLocked.Value);
            Assert.Equal("GyroFree", Control<GyroLockingToggle>().GetComponent<Image>().sprite.name);
            EngineLoop.Run(0.2f);
            Assert.True(Mathf.Abs(view.eulerAngles.y - yaw) > 5f);

            Click<FullScreenToggle>();
            Assert.True(Until(() => Screen.IsFullscreen.Value));
            Assert.False(Control<GyroLockingToggle>().gameObject.activeSelf);
        }

        [Fact]
        public void TheBackKeyReturnsToTheDefaultEnvironmentRecentredWithTheContentPanel()
        {
            Open("stadium-1");
            Assert.True(Until(() => Playing("s1-cam1") && ActiveUnder("Venues").Contains("stadium-venue(Clone)")));
            var headset = Scene.Resolve<IVrHeadset>();
            headset.Root.rotation = Quaternion.Euler(0f, 90f, 0f);
            var cdi = Scene.Resolve<CDIViewState>();
            Click<CDIButtonToggle>();
            Assert.False(cdi.IsActive.Value);

            Input.PressKey(KeyCode.Escape);
            Assert.True(Until(() => Environment.CurrentContent.Value.id == "DEFAULT"));
            Assert.Equal(Quaternion.identity, headset.Root.rotation);
            Assert.True(cdi.IsActive.Value);
            Assert.True(Until(() => ActiveUnder("Venues").SequenceEqual(new[] { "lounge-venue(Clone)" })));
            Assert.Null(Player.VideoPath);
        }

        [Fact]
        public void AFinished360ReplayReturnsToTheDefaultEnvironmentRecentred()
        {
            Open("r360-01");
            Assert.True(Until(() => Playing("r360-01")));
            var headset = Scene.Resolve<IVrHeadset>();
            headset.Root.rotation = Quaternion.Euler(0f, 90f, 0f);

            Fire(MediaPlayerEvent.EventType.FinishedPlaying);
            Assert.True(Until(() => Environment.CurrentContent.Value.id == "DEFAULT"));
            Assert.Equal(Quaternion.identity, headset.Root.rotation);
            Assert.True(Until(() => ActiveUnder("Venues").SequenceEqual(new[] { "lounge-venue(Clone)" })));
        }

        [Fact]
        public void TheAudioFeedsOfAMultiTrackVideoSwitchTheTrackAndTheChoiceIsKept()
        {
            Player.AudioTrackCount = 2;
            Open("stadium-1");
            var container = Control<AudioSwitchController>().transform.Find("Feeds").gameObject;
            Assert.True(Until(() => Playing("s1-cam1") && container.activeSelf));
            var feeds = container.GetComponentsInChildren<FeedZone>();
            Assert.Equal(new[] { "Audio Feed 0", "Audio Feed 1" }, feeds.Select(f => f.GetComponentInChildren<Text>().text));
            Assert.Equal(0, Player.AudioTrack);

            feeds[1].FeedButton.onClick.Invoke();
            Assert.Equal(1, Player.AudioTrack);
            Assert.False(feeds[1].FeedButton.interactable);
            Assert.True(feeds[0].FeedButton.interactable);

            Object.FindObjectsOfType<POVButtonUI>().Single().button.onClick.Invoke();
            Assert.True(Until(() => Playing("s1-cam2") && container.activeSelf));
            Assert.Equal(1, Player.AudioTrack);
        }

        [Fact]
        public void TheBufferingNoticeShowsWhileThePlayerBuffers()
        {
            Open("stadium-1");
            Assert.True(Until(() => Playing("s1-cam1")));
            var notice = Control<ScreenBufferingUI>().transform.Find("LoadingSymbol").gameObject;
            var crowd = Scene.Resolve<AudioMixerState>().CrowdSoundActive;

            Fire(MediaPlayerEvent.EventType.StartedBuffering);
            Assert.True(notice.activeSelf);
            Assert.True(crowd.Value);
            Fire(MediaPlayerEvent.EventType.FinishedBuffering);
            Assert.False(notice.activeSelf);
            Assert.False(crowd.Value);
        }
    }
}
