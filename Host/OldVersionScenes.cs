/*
 * The older version's scenes, as their scene files hold them: "Login" (CardboardLogin, whose play
 * button opens the mode selection), "ModeSelect" (the older CardboardModeSelector: VR or magic
 * window, then the lobby "MainMenu"), and "Suite", the game scene NetworkedSceneManager loads for
 * a game entered from the lobby (the stadium MoviePlayer with its screen, the suite loader, the
 * networked-resource manager, the buffering manager and the DVR table menu). The sign-in dialog
 * (AuthenticationDialog) sits under the lobby's Authenticate menu: the lobby scene asks for it.
 * The POV manager, suites, DVR controller and replay menu of the suite join this scene once they
 * are in the build (they need SpectatorCameraController, which waits for LivatarController).
 */
using UnityEngine;
using UnityEngine.UI;

namespace TaldeVik.Host
{
    public static partial class SceneTable
    {
        public const string LoginScene = "Login";
        public const string ModeSelectScene = "ModeSelect";
        public const string SuiteScene = "Suite";

        static void RegisterOldVersionScenes()
        {
            EngineLoop.Scenes[LoginScene] = Login;
            EngineLoop.Scenes[ModeSelectScene] = ModeSelect;
            EngineLoop.Scenes[SuiteScene] = Suite;
        }

        static void Login()
        {
            var login = new GameObject("Login").AddComponent<CardboardLogin>();
            Set(login, "loginButton", Child<Button>(login.gameObject, "Play"));
            Set(login, "loggedInSceneName", ModeSelectScene);
        }

        static void ModeSelect()
        {
            var selector = new GameObject("CardboardModeSelector").AddComponent<CardboardModeSelector>();
            var go = selector.gameObject;
            Set(selector, "sceneToLoad", "MainMenu");
            Set(selector, "vrOnButton", new GameObject("VROn").Also(o => o.transform.SetParent(go.transform, false)));
            Set(selector, "vrOffButton", new GameObject("VROff").Also(o => o.transform.SetParent(go.transform, false)));
            Set(selector, "eventSystem", new GameObject("EventSystem"));
            Set(selector, "selectExperienceUI", new GameObject("SelectExperience").Also(o => o.transform.SetParent(go.transform, false)));
            var countDown = new GameObject("CountDown");
            countDown.transform.SetParent(go.transform, false);
            Set(selector, "countDownUI", countDown);
            Set(selector, "vrIcon", new GameObject("VRIcon").Also(o => o.transform.SetParent(countDown.transform, false)));
            Set(selector, "phoneIcon", new GameObject("PhoneIcon").Also(o => o.transform.SetParent(countDown.transform, false)));
            Set(selector, "background", Child<Image>(go, "Background"));
            Set(selector, "countDownFill", Child<Image>(countDown, "Fill"));
            Set(selector, "countDownEndCap", new GameObject("EndCap").transform);
            Set(selector, "countDownText", Child<Text>(countDown, "Text"));
            Set(selector, "countDownDuration", 3);
            Set(selector, "fadeTime", 0.5f);
            Set(selector, "countdown", countDown.AddComponent<CanvasGroup>());
        }

        static void Suite()
        {
            new GameObject("NetworkedResourceManager").AddComponent<NetworkedResourceManager>();
            new GameObject("BufferingManager").AddComponent<BufferingManager>();
            new GameObject("SuiteLoader").AddComponent<SuiteLoader>();
            var screen = new GameObject("StadiumScreen");
            screen.AddComponent<MeshFilter>();
            screen.AddComponent<MeshRenderer>();
            var audio = screen.AddComponent<AudioSource>();
            var player = screen.AddComponent<MoviePlayer>();
            Set(player, "movieAudioSources", new[] { audio });
            var dvr = new GameObject("DVRTableMenu").AddComponent<DVRTableMenu>();
            Set(dvr, "liveButton", Child<VRButton>(dvr.gameObject, "Live"));
            Set(dvr, "rewindButton", Child<VRButton>(dvr.gameObject, "Rewind"));
            Set(dvr, "forwardButton", Child<VRButton>(dvr.gameObject, "Forward"));
            SuiteDebugToolsObjects();
        }

        /// <summary>The sign-in dialog under the lobby's Authenticate menu object.</summary>
        public static AuthenticationDialog AuthenticationDialogObject(GameObject parent)
        {
            var dialog = Child<AuthenticationDialog>(parent, "AuthenticationDialog");
            var go = dialog.gameObject;
            var field = typeof(AuthenticationDialog).GetField("dialogElements", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            var elements = System.Activator.CreateInstance(field.FieldType);
            Set(elements, "mainText", Child<Text>(go, "MainText"));
            Set(elements, "noButton", Child<VRButton>(go, "No"));
            Set(elements, "yesButton", Child<VRButton>(go, "Yes"));
            foreach (var name in new[] { "keyIcon", "congratulations", "unlockIcon", "warningIcon" })
            {
                Set(elements, name, new GameObject(name).Also(o => o.transform.SetParent(go.transform, false)));
            }
            foreach (var name in new[] { "gearOutImage", "phoneImage", "tvImage", "cardboardOutImage", "smallBoxImage", "boxImage" })
            {
                Set(elements, name, Child<Image>(go, name));
            }
            Set(elements, "bodyImageText", Child<Text>(go, "BodyImageText"));
            field.SetValue(dialog, elements);
            return dialog;
        }

        static GameObject Also(this GameObject gameObject, System.Action<GameObject> action)
        {
            action(gameObject);
            return gameObject;
        }
    }
}
