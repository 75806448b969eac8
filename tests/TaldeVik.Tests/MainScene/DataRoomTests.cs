using System.Linq;
using TaldeVik.DataRoom;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TaldeVik.Tests.MainScene
{
    /// <summary>The data room: the current content's past matches, and the picked match's details beside them.</summary>
    public class DataRoomTests : TabTest
    {
        static GameObject Room
        {
            get { return Object.FindObjectOfType<TaldeVik.DataRoom.DataRoom>().gameObject; }
        }

        static DataRoomRightPanelView Panel
        {
            get { return Object.FindObjectOfType<DataRoomRightPanelView>(); }
        }

        static string[] Matches()
        {
            return Shown<ElementItem>(Room.GetComponent<Transform>())
                .Select(m => Field<TextMeshProUGUI>(m, "opponentA").text + " v " + Field<TextMeshProUGUI>(m, "opponentB").text).ToArray();
        }

        /// <summary>The panel's match: its tournament, then each team's name and score.</summary>
        static string PanelMatch()
        {
            var teams = Field<System.Array>(Panel, "teamList").Cast<object>()
                .Select(t => Field<TextMeshProUGUI>(t, "teamName").text + " " + Field<TextMeshProUGUI>(t, "score").text);
            return Field<TextMeshProUGUI>(Panel, "matchInfos").text + ": " + string.Join(", ", teams);
        }

        [Fact]
        public void TheRoomListsTheContentsMatchesAndPickingOneShowsItsDetails()
        {
            Open(Final);

            Assert.True(Until(() => Matches().Length == 2));
            Assert.Equal(new[] { "Aurelia v Borealis", "Borealis v Aurelia" }, Matches());
            Assert.True(Until(() => PanelMatch() == "Nations Cup: Aurelia 2, Borealis 1"));
            Assert.True(Field<GameObject>(Panel, "leftPanel").activeSelf);
            Assert.False(Field<GameObject>(Panel, "placeholderImage").activeSelf);

            Field<Button>(Shown<ElementItem>(Room.transform)[1], "matchDetailsData").onClick.Invoke();

            Assert.True(Until(() => PanelMatch() == "Continental Trophy: Borealis 0, Aurelia 3"));
            Assert.False(Field<GameObject>(Panel, "rightLoader").activeSelf);
        }

        [Fact]
        public void AContentWithNoDataRoomLeavesItEmptyAndTheNextOneFillsIt()
        {
            Open("stadium-1");
            Assert.True(Until(() => Environment.CurrentContent.Value != null && Environment.CurrentContent.Value.id == "stadium-1"));
            EngineLoop.Run(1f);
            Assert.Empty(Matches());

            Open(Final);

            Assert.True(Until(() => Matches().Length == 2));
        }

        [Fact]
        public void AfterEachTripHomeTheRoomListsTheCurrentContentsMatchesAlone()
        {
            Open(Final);
            Assert.True(Until(() => Matches().Length == 2));

            // Home (the default content has no urls), then another content with its own data room, home, and the first again.
            Input.PressKey(KeyCode.Escape);
            Assert.True(Until(() => Environment.CurrentContent.Value.id == "DEFAULT"));
            Open("tennis-1");
            Assert.True(Until(() => Matches().SequenceEqual(new[] { "Spring v Centre", "Centre v Spring" })));

            Input.PressKey(KeyCode.Escape);
            Assert.True(Until(() => Environment.CurrentContent.Value.id == "DEFAULT"));
            Open(Final);
            Assert.True(Until(() => Matches().SequenceEqual(new[] { "Aurelia v Borealis", "Borealis v Aurelia" })));
        }

        [Fact]
        public void AMatchThatFailsToLoadShowsThePlaceholder()
        {
            using (var client = new System.Net.WebClient())
            {
                client.UploadString(Server + "/api/v2/games/olympic-final/data-room/match-1", "DELETE", "");
            }

            Open(Final);

            Assert.True(Until(() => Matches().Length == 2));
            Assert.True(Until(() => Field<GameObject>(Panel, "placeholderImage").activeSelf));
            Assert.False(Field<GameObject>(Panel, "leftLoader").activeSelf);
            Assert.False(Field<GameObject>(Panel, "leftPanel").activeSelf);
        }
    }
}
