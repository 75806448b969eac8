using System.Linq;
using TaldeVik.Discovery;
using TaldeVik.Environment;
using Xunit;

namespace TaldeVik.Tests.MainScene
{
    using MediaPlayer = RenderHeads.Media.AVProVideo.MediaPlayer;

    /// <summary>The 360 replays: a collection of the home, each opened in the environment's 360 player.</summary>
    public class ReplayTests : HomeTest
    {
        [Fact]
        public void A360ReplayFromTheCollectionPlaysItsVideoInThe360Player()
        {
            Tab(1).TabToggle.isOn = true;
            Assert.True(Until(() => Titles<CollectionView>().Contains("360/360 replay 3")));

            Tile<CollectionView>("360 replay 3").button.onClick.Invoke();

            var player = Scene.Resolve<MediaPlayer>();
            Assert.True(Until(() => player.VideoPath != null && player.VideoPath.EndsWith("/videos/blank.m3u8?v=r360-03")));
            Assert.Equal("r360-03", CurrentId);
            Assert.Equal("360", Scene.Resolve<EnvironmentProvider>().CurrentContentVideo.Value.Type);
            Assert.False(Scene.Resolve<CDIViewState>().IsActive.Value);
        }
    }
}
