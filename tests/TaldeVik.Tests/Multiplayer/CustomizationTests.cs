using System.Linq;
using Newtonsoft.Json;
using TaldeVik.Multiplayer.Customization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TaldeVik.Tests.Multiplayer
{
    public class CustomizationTests : MultiplayerTest
    {
        static Button Find(CustomizationMenu menu, string path)
        {
            return menu.transform.Find(path).GetComponent<Button>();
        }

        /// <summary>The model the editor's avatar wears.</summary>
        static string ShownModel(CustomizationMenu menu)
        {
            return menu.GetComponentInChildren<LivatarBuilder>().currentModelReferences.hatPin.parent.name;
        }

        static LivatarCustomizationData Published()
        {
            return JsonConvert.DeserializeObject<LivatarCustomizationData>((string)PhotonNetwork.player.CustomProperties["Customization"]);
        }

        [Fact]
        public void TheAvatarEditor_ChoosesRandomizesSavesAndCancels_AndTheRoomSeesTheSavedLook()
        {
            Open("stadium-1");
            var profile = Project.Resolve<ProfileManager>();
            Assert.True(Until(() => profile.customizationBroadcaster != null && Project.Resolve<CustomizationManager>().Database.Value != null));
            var menu = Scene.Resolve<CustomizationMenu>();
            var state = Scene.Resolve<CustomizationState>();
            Assert.Equal("MenuPin", menu.transform.parent.name);
            var room = Run(Matchmaking.JoinRandomOrCreate(Fans("stadium-1")));
            ConnectOther();
            Other.JoinRoom(room.RoomId);
            Assert.True(Until(() => Other.Room != null));

            // The look given at start is this user's value, and the room has it.
            LivatarCustomizationData start = null;
            Assert.True(Until(() => (start = profile.customizationBroadcaster.MyValue()) != null));
            Assert.Equal(start.model.selectionID, Published().model.selectionID);

            // Choose: the next model and a colour, then save.
            state.SetActive(true);
            Find(menu, "ModelSelector/Right").onClick.Invoke();
            var chosenModel = start.model.selectionID == "model-1" ? "model-2" : "model-1";
            Find(menu, "Color2").onClick.Invoke();
            Assert.True(Until(() => ShownModel(menu) == chosenModel + "(Clone)"));
            Assert.Equal(start.model.selectionID, profile.customizationBroadcaster.MyValue().model.selectionID);
            Find(menu, "Save").onClick.Invoke();
            Assert.False(state.IsActive.Value);
            var saved = profile.customizationBroadcaster.MyValue();
            Assert.Equal(chosenModel, saved.model.selectionID);
            Assert.Equal("#DC143C", saved.color);
            Assert.Equal(chosenModel, Published().model.selectionID);
            Assert.True(Until(() => Other.Callbacks.Any(c => c.Key == "OnPhotonPlayerPropertiesChanged" && ((PhotonPlayer)((object[])c.Value)[0]).IsLocal)));

            // The next model, then cancel: opened again and saved, the saved model is still the chosen one.
            state.SetActive(true);
            Find(menu, "ModelSelector/Right").onClick.Invoke();
            var otherModel = chosenModel == "model-1" ? "model-2" : "model-1";
            Assert.True(Until(() => ShownModel(menu) == otherModel + "(Clone)"));
            Find(menu, "Cancel").onClick.Invoke();
            state.SetActive(true);
            Find(menu, "Save").onClick.Invoke();
            saved = profile.customizationBroadcaster.MyValue();
            Assert.Equal(chosenModel, saved.model.selectionID);

            // Randomize, then cancel: the saved look stays, and the editor's avatar goes back to it.
            state.SetActive(true);
            Find(menu, "Randomize").onClick.Invoke();
            Find(menu, "Cancel").onClick.Invoke();
            Assert.False(state.IsActive.Value);
            Assert.Same(saved, profile.customizationBroadcaster.MyValue());
            Assert.Equal(chosenModel + "(Clone)", ShownModel(menu));

            // Another user's saved look reaches this one.
            var theirs = new LivatarCustomizationData(saved) { color = "#FFFFFF" };
            Other.Player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "Customization", JsonConvert.SerializeObject(theirs) } });
            LivatarCustomizationData heard = null;
            profile.customizationBroadcaster.SubscribeOther("user-2", data => heard = data);
            Assert.True(Until(() => heard != null && heard.color == "#FFFFFF"));
        }
    }

    static class BroadcasterExtensions
    {
        /// <summary>This user's current value.</summary>
        public static T MyValue<T>(this UserPropertyBroadcaster<T> broadcaster)
        {
            var value = default(T);
            System.Action<T> read = v => value = v;
            broadcaster.SubscribeMy(read);
            broadcaster.UnsubscribeMy(read);
            return value;
        }
    }
}
