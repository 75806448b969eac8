using System.Linq;
using RenderHeads.Media.AVProVideo;
using TaldeVik.Services.VrInput;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace TaldeVik.Tests.OldVersion
{
    using MediaPlayer = RenderHeads.Media.AVProVideo.MediaPlayer;

    public class Lounge360Tests : MainMenuTest
    {
        static Text SlotText(int slot, string name)
        {
            return GameObject.Find("Slot" + slot).GetComponentsInChildren<Text>(true).First(t => t.name == name);
        }

        [Fact]
        public void TheLobbyOpensThe360LoungeWhichListsTheBackendsVideosAndPlaysTheChosenOne()
        {
            Assert.True(Until(() => CardItems().Length == 2));

            GameObject.Find("LaunchButton").GetComponent<VRButton>().InvokeOnClick();

            // The main menu's replays360URL is loaded into the replay database, then the lounge opens
            // with a page of eight of its ten videos.
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "Lounge360" && GameObject.Find("Slot0") != null && SlotText(0, "Description").text == "360 replay 1"));
            Assert.Equal("1:05", SlotText(0, "TimeLeft").text);
            Assert.Equal("360 replay 8", SlotText(7, "Description").text);
            var list = GameObject.Find("Virtualized360VidList").transform;
            Assert.True(list.Find("Next").gameObject.activeSelf);
            Assert.False(list.Find("Prev").gameObject.activeSelf);

            // Choosing a video plays its URL on the lounge's sphere, with the headset moved into it.
            GameObject.Find("Slot1").GetComponentsInChildren<Button>().First(b => b.name == "PlayButton").onClick.Invoke();
            var controller = Object.FindObjectOfType<Video360Controller>();
            var player = Object.FindObjectOfType<MediaPlayer>();
            Assert.True(Until(() => controller.transform.Find("Visual/BackButton").gameObject.activeSelf));
            Assert.Equal("http://127.0.0.1:5080/videos/blank.m3u8?v=r360-02", player.VideoPath);
            Assert.True(controller.VideoRunning);
            Assert.True(controller.transform.Find("Visual").gameObject.activeSelf);
            var headset = ProjectContext.Instance.Container.Resolve<IVrHeadset>();
            Assert.Equal(controller.GetCameraRoot().position, headset.Root.localPosition);

            // The back button ends it: the player closes and the sphere hides.
            controller.transform.Find("Visual/BackButton").GetComponent<Button>().onClick.Invoke();
            Assert.Null(player.VideoPath);
            Assert.False(controller.VideoRunning);
            Assert.False(controller.transform.Find("Visual").gameObject.activeSelf);

            // Next pages to the last two videos: the other slots go empty, and only Prev is left.
            list.Find("Next/Button").GetComponent<Button>().onClick.Invoke();
            Assert.True(Until(() => !GameObject.Find("Slot7").transform.Find("Content").gameObject.activeSelf));
            Assert.Equal("360 replay 9", SlotText(0, "Description").text);
            Assert.Equal("360 replay 10", SlotText(1, "Description").text);
            Assert.False(list.Find("Next").gameObject.activeSelf);
            Assert.True(list.Find("Prev").gameObject.activeSelf);
            // The page counter (an Image, so with a RectTransform) took the pages without an exception.
            Assert.DoesNotContain(Warnings, w => w.StartsWith("Exception"));
        }
    }
}
