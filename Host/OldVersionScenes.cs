/*
 * The older version's scenes, as their scene files hold them: "Login" (CardboardLogin, whose play
 * button opens the mode selection), "ModeSelect" (the older CardboardModeSelector: its VR or magic
 * window button, then the lobby "MainMenu"), and "Suite", the game scene NetworkedSceneManager loads for
 * a game entered from the lobby (the suite loader, the networked-resource manager, the buffering
 * manager and the suite manager; the POV player parts are added by Host/OldGameScene.cs). The sign-in dialog
 * (AuthenticationDialog) sits under the lobby's Authenticate menu: the lobby scene asks for it.
 * The suite manager builds one suite per POV of the game (SuiteLoader: the rig, the POV's asset
 * bundles, the networked menus on its UI pins, the exit button on its navigation pin).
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
            var select = new GameObject("SelectExperience").Also(o => o.transform.SetParent(go.transform, false));
            Child<Button>(select, "VR").onClick.AddListener(selector.SelectVRMode);
            Child<Button>(select, "MagicWindow").onClick.AddListener(selector.SelectMagicWindowMode);
            Set(selector, "selectExperienceUI", select);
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

            SuiteAssets();
            var suites = new GameObject("Suites");
            var suiteManager = new GameObject("SuiteManager").AddComponent<SuiteManager>();
            suiteManager.suiteParent = suites.transform;
            suiteManager.navigationButtonPrefab = NavigationButtonPrefab();
        }

        /// <summary>
        /// What the suites load: the rig of the POVs' "soccer" "suite" assets ("Suite_Rigs/soccer_suite": the pins
        /// the bundles hang on, a UI pin holding the table menu, the exit navigation pin), the networked table
        /// menu ("Suite_Menus/TableMenu", a scene object of the room, with its tabs: Host/SuiteTableMenu.cs) and the assets the suite bundles hold.
        /// </summary>
        static void SuiteAssets()
        {
            var rig = EngineLoop.NewAsset("soccer_suite");
            var view = rig.AddComponent<POVStadiumView>();
            view.suitePin = Child<Transform>(rig, "SuitePin");
            view.fixedObjectsPin = Child<Transform>(rig, "FixedObjectsPin");
            view.uiPins = new[] { new POVStadiumView.UIPin { pin = Child<Transform>(rig, "TablePin"), menuType = "Suite_Menus/TableMenu" } };
            view.povPins = new[] { new POVStadiumView.POVPin { pin = Child<Transform>(rig, "ExitPin"), type = POVStadiumView.POVType.ExitSuite, arrowDir = POVStadiumView.ArrowDirection.Down } };
            EngineLoop.Assets["Suite_Rigs/soccer_suite"] = rig;

            var menu = EngineLoop.NewAsset("TableMenu");
            menu.AddComponent<PhotonView>();
            menu.AddComponent<NetworkedResource>().isSceneOwned = true;
            OldTableMenuTabs(menu);
            EngineLoop.Assets["Suite_Menus/TableMenu"] = menu;

            foreach (var name in new[] { "soccer-suite", "soccer-suite-window" })
            {
                var asset = EngineLoop.NewAsset(name);
                asset.AddComponent<MeshRenderer>();
                EngineLoop.Assets[name] = asset;
            }
        }

        static GameObject NavigationButtonPrefab()
        {
            var prefab = EngineLoop.NewAsset("NavigationButton");
            var button = prefab.AddComponent<NavigationButtonUI>();
            button.button = prefab.AddComponent<Button>();
            button.vrButton = prefab.AddComponent<VRButton>();
            Set(button, "buttonText", Child<Text>(prefab, "Text"));
            Set(button, "arrowRoot", Child<Transform>(prefab, "Arrow"));
            Set(button, "buttonImage", Child<Image>(prefab, "Image"));
            var field = typeof(NavigationButtonUI).GetField("povImages", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            var images = System.Array.CreateInstance(field.FieldType.GetElementType(), 1);
            var exit = System.Activator.CreateInstance(field.FieldType.GetElementType());
            Set(exit, "type", POVStadiumView.POVType.ExitSuite);
            Set(exit, "text", "Exit");
            images.SetValue(exit, 0);
            field.SetValue(button, images);
            return prefab;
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
