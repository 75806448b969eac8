/*
 * What Unity holds in its scene files and prefabs, for the scenes the code loads: each scene name
 * gives the scene's context with its installers and the start components the scene holds, their
 * serialized references filled with blank placeholder objects. The ProjectContext runs
 * BuildConfigurationInstaller, which installs the installers that ActiveConfiguration names.
 */
using System;
using System.Reflection;
using RenderHeads.Media.AVProVideo;
using Services.VrInput;
using TaldeVik.Multiplayer;
using TaldeVik.Multiplayer.Customization;
using TaldeVik.Services.VrInput;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.Host
{
    using MediaPlayer = RenderHeads.Media.AVProVideo.MediaPlayer;

    public static partial class SceneTable
    {
        /// <summary>The scene the build opens first.</summary>
        public const string FirstScene = "Start";

        /// <summary>Registers the prefabs and scenes and asks for the first scene (whose build makes the ProjectContext).</summary>
        public static void Start()
        {
            Register();
            SceneManager.LoadScene(FirstScene);
        }

        public static void Register()
        {
            EngineLoop.Assets["Prefabs/Cardboard"] = CardboardPrefab();
            EngineLoop.Assets["Prefabs/GearVr"] = GearVrPrefab();
            EngineLoop.Assets["Prefabs/DayDream"] = DayDreamPrefab();
            EngineLoop.Assets["Prefabs/LivatarBuilder"] = LivatarBuilderPrefab();
            EngineLoop.Assets["Prefabs/LivatarHalo"] = LivatarHaloPrefab();
            EngineLoop.Assets["Prefabs/UniWebView"] = UniWebViewPrefab();
            EngineLoop.Assets["Prefabs/VrWebView"] = VrWebViewPrefab();
            VrWebViewParts((GameObject)EngineLoop.Assets["Prefabs/VrWebView"]);
            RegisterDebugToolAssets();
            MultiplayerAssets();
            EngineLoop.Scenes[FirstScene] = StartScene;
            EngineLoop.Scenes["CardboardModeSelect"] = CardboardModeSelectScene;
            EngineLoop.Scenes["SplashScreen"] = SplashScreen;
            EngineLoop.Scenes["Taldevik"] = TaldevikScene;
            EngineLoop.Scenes["MainMenu"] = MainMenuScene;
            EngineLoop.Scenes[Lounge360SceneName] = Lounge360Scene;
            RegisterOldVersionScenes();
            RegisterOldGameScene();
            EngineLoop.Scenes[SuiteScene] += SuiteReplayPart;
        }

        public static ProjectContext BuildProjectContext()
        {
            var go = new GameObject("ProjectContext");
            go.SetActive(false);
            var context = go.AddComponent<ProjectContext>();
            context.Installers = new MonoInstaller[] { go.AddComponent<BuildConfigurationInstaller>() };
            go.SetActive(true);
            return context;
        }

        static GameObject CardboardPrefab()
        {
            var prefab = EngineLoop.NewAsset("Cardboard");
            var magicWindow = new GameObject("MagicWindow");
            magicWindow.transform.SetParent(prefab.transform, false);
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.transform.SetParent(magicWindow.transform, false);
            var cardboard = prefab.AddComponent<Cardboard>();
            Set(cardboard, "mainCamera", camera.AddComponent<Camera>());
            Set(cardboard, "magicWindowTransform", magicWindow.transform);
            prefab.AddComponent<HeadPointer>();
            Set(prefab.AddComponent<GyroCamera>(), "Camera", magicWindow.transform);
            camera.AddComponent<FadeCameraEffect>();
            return prefab;
        }

        /// <summary>The Gear VR rig (VR only): the headset with its pointers, and its main camera.</summary>
        static GameObject GearVrPrefab()
        {
            var prefab = EngineLoop.NewAsset("GearVr");
            var camera = Child<Camera>(prefab, "Main Camera");
            camera.tag = "MainCamera";
            Set(prefab.AddComponent<GearVr>(), "camera", camera);
            prefab.AddComponent<GearPointers>();
            return prefab;
        }

        /// <summary>The Daydream rig (VR only): the headset with its controller pointer, and its main camera.</summary>
        static GameObject DayDreamPrefab()
        {
            var prefab = EngineLoop.NewAsset("DayDream");
            Child<Camera>(prefab, "Main Camera").tag = "MainCamera";
            prefab.AddComponent<DayDream>();
            prefab.AddComponent<ControllerPointer>();
            return prefab;
        }

        static GameObject LivatarBuilderPrefab()
        {
            var prefab = EngineLoop.NewAsset("LivatarBuilder");
            var builder = prefab.AddComponent<LivatarBuilder>();
            builder.shaderController = prefab.AddComponent<AvatarShaderController>();
            var selfieCamera = EngineLoop.NewAsset("SelfieCamera");
            selfieCamera.AddComponent<SelfieCamera>();
            Set(builder, "selfieCameraPrefab", selfieCamera);
            return prefab;
        }

        static GameObject LivatarHaloPrefab()
        {
            var prefab = EngineLoop.NewAsset("LivatarHalo");
            var halo = prefab.AddComponent<LivatarHaloUI>();
            Set(halo, "_playerIcon", Child<PlayerIcon>(prefab, "PlayerIcon"));
            Set(halo, "_nameText", Child<Text>(prefab, "Name"));
            var mute = Child<OtherUserMuteStatusView>(prefab, "MuteStatus");
            Set(mute, "_regularMutedStatusObject", Child<Transform>(mute.gameObject, "Muted").gameObject);
            Set(halo, "_muteStatus", mute);
            return prefab;
        }

        static GameObject UniWebViewPrefab()
        {
            var prefab = EngineLoop.NewAsset("UniWebView");
            Set(prefab.AddComponent<UniWebViewController>(), "currentWebViewInstance", prefab.AddComponent<UniWebView>());
            return prefab;
        }

        static GameObject VrWebViewPrefab()
        {
            var prefab = EngineLoop.NewAsset("VrWebView");
            var controller = prefab.AddComponent<VrWebViewController>();
            Set(controller, "webViewAnimator", Child<Animator>(prefab, "WebView"));
            Set(controller, "keyboardAnimator", Child<Animator>(prefab, "Keyboard"));
            Set(controller, "browserBarCloseButton", Child<Button>(prefab, "Close"));
            Set(controller, "browserBarBackButton", Child<Button>(prefab, "Back"));
            return prefab;
        }

        static SceneContext SceneContext()
        {
            return new GameObject("SceneContext").AddComponent<SceneContext>();
        }

        static void StartScene()
        {
            // As in the engine, the ProjectContext is made in the first scene, when its SceneContext wakes.
            if (!ProjectContext.HasInstance) BuildProjectContext();
            SceneContext();
            var canvas = new GameObject("Canvas").AddComponent<Canvas>();
            var setup = new GameObject("ProjectSetup");
            Set(setup.AddComponent<BackendConfigurationSetter>(), "displayCanvas", canvas);
            setup.AddComponent<ProjectInitializer>();
            DebugToolsObjects();
            StartServicesObjects();
        }

        static void CardboardModeSelectScene()
        {
            SceneContext();
            var controller = new GameObject("ModeSelect").AddComponent<CardboardModeSelectSceneController>();
            var select = new GameObject("SelectExperience");
            select.SetActive(false);
            Child<Button>(select, "VR").onClick.AddListener(controller.SelectVRMode);
            Child<Button>(select, "MagicWindow").onClick.AddListener(controller.SelectMagicWindowMode);
            Set(controller, "selectExperienceUI", select);
            Set(controller, "brandLogo", Child<Image>(controller.gameObject, "BrandLogo"));
            Set(controller, "background", Child<Image>(controller.gameObject, "Background"));
        }

        static void SplashScreen()
        {
            SceneContext();
            var manager = new GameObject("SplashScreen").AddComponent<SplashScreenManager>();
            Set(manager, "waitTimeOut", 3f);
            Set(manager, "enableTutorial", true);
            Set(manager, "tutorialVideoPath", "Tutorial.mp4");
            Set(manager, "mediaPlayer", Child<MediaPlayer>(manager.gameObject, "MediaPlayer"));
            var ui = new GameObject("SplashUI");
            Set(manager, "gazeFollow", ui.AddComponent<GazeFollow>());
            Set(manager, "skipButton", Child<Button>(ui, "Skip"));
        }

        static void TaldevikScene()
        {
            var context = SceneContext();
            context.ScriptableObjectInstallers = new ScriptableObjectInstaller[] { ScriptableObject.CreateInstance<RSNInstaller>() };
            context.ScriptableObjectInstallers = new System.Collections.Generic.List<ScriptableObjectInstaller>(context.ScriptableObjectInstallers) { HighlightCenterInstallerAsset() };
            var installers = new System.Collections.Generic.List<MonoInstaller>();
            EnvironmentObjects(installers);
            ToolsObjects(installers);
            ServicesObjects(installers);
            HomeObjects(installers);
            TableMenuObjects(installers);
            ScrollObjects(installers);
            TabsObjects(installers);
            HighlightCenterObjects(installers);
            SignInObjects();
            MultiplayerObjects(installers);
            SocialObjects(installers);
            context.Installers = installers;
        }

        /// <summary>A new object with the component, under the parent (or at the scene's root).</summary>
        static T Child<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }

        /// <summary>Fills a serialized field, as the scene file does.</summary>
        public static void Set(object target, string field, object value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f == null) continue;
                f.SetValue(target, value);
                return;
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }
    }
}
