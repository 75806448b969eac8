using System.Linq;
using TaldeVik.States;
using TaldeVik.Tests.MainScene;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TaldeVik.Tests.Tools
{
    /// <summary>The media controls of the video UI on a tablet: they drive the scene's player.</summary>
    public class MediaControlsTests : EnvironmentTest
    {
        static Transform Controls
        {
            get { return Object.FindObjectsOfType<Canvas>().Select(c => c.GetComponentInChildren<MagicWindowVideoControl>(true)).First(c => c != null).transform; }
        }

        static void Click(string name)
        {
            Controls.Find(name).GetComponent<Button>().onClick.Invoke();
            EngineLoop.Step();
        }

        [Fact]
        public void TheControlsPlayPauseJumpAndShowTheTimeOfTheVideo()
        {
            Player.DurationMs = 600000f;
            Open("stadium-1");
            Scene.Resolve<CDIViewState>().SetIsActive(false); // the content panel closes as a tile is picked
            Assert.True(Until(() => Playing("s1-cam1")));
            Assert.True(Until(() => Controls.gameObject.activeInHierarchy));
            Assert.True(Controls.Find("forward").GetComponent<Button>().interactable);

            Assert.Equal("Pause", Controls.Find("playPause").GetComponent<Image>().sprite.name);
            Click("playPause");
            Assert.True(Player.Control.IsPaused());
            Assert.Equal("Play", Controls.Find("playPause").GetComponent<Image>().sprite.name);

            var start = Player.Control.GetCurrentTimeMs();
            Click("forward");
            Click("forward");
            Assert.Equal(start + 30000f, Player.Control.GetCurrentTimeMs(), 1);
            Click("backward");
            Assert.Equal(start + 15000f, Player.Control.GetCurrentTimeMs(), 1);
            Assert.Equal(System.TimeSpan.FromMilliseconds(start + 15000f).ToString(@"hh\:mm\:ss"),
                Controls.Find("Timeline/CurrentTime").GetComponent<TextMeshProUGUI>().text);
        }

        [Fact]
        public void ALiveChannelsTimelineStaysLiveWhileItPlays()
        {
            Open("rsn-ch1");
            Scene.Resolve<CDIViewState>().SetIsActive(false);
            Assert.True(Until(() => Playing("rsn-ch1")));
            Assert.True(Until(() => Controls.gameObject.activeInHierarchy));
            EngineLoop.Run(1f);

            var liveDot = Controls.Find("Timeline/LiveDot");
            Assert.Equal("LiveDot", liveDot.GetComponent<Image>().sprite.name);
            Assert.False(liveDot.GetComponent<Button>().interactable);
            Assert.False(Controls.Find("forward").GetComponent<Button>().interactable);
        }
    }
}
