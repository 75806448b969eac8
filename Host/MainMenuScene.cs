/*
 * Scene "MainMenu" of the older version (ExitToMainMenu and NetworkedSceneManager's lobby load it):
 * the long-lived singletons of the old data flow (the events manager with the menu and replay
 * databases, the web request manager pointed at the settings' server, sign-in, debug switches,
 * analytics, the networked scene manager), the camera darkener, the warning dialog, and
 * the MainMenuManager with its menu objects; the VOD menu holds the MainMenuViewController with a
 * grid of game cards made from one card (GameCardViewBasic on a VRButton).
 */
using System;
using System.Collections.Generic;
using SolveTor;
using TaldeVik.Configuration;
using UnityEngine;
using UnityEngine.UI;

namespace TaldeVik.Host
{
    public static partial class SceneTable
    {
        static void MainMenuScene()
        {
            var configuration = ConfigurationManager.BuildConfiguration;

            // The data singletons: the events manager holds the menu and replay data managers.
            var data = MainMenuInactive("DataEventsManager");
            var menuData = data.AddComponent<MainMenuDataManager>();
            Set(menuData, "mainMenuDatabase", new MainMenuDatabase
            {
                mainMenuGames = new MainMenuGame.Dictionary(),
                applicationSettings = new ApplicationSettings(),
                tutorials = new List<Tutorial>()
            });
            var replayData = data.AddComponent<ReplayDataManager>();
            Set(replayData, "replayDatabase", new ReplayDatabase { replayCategories = new ReplayCategoryElements { elements = new ReplayCategory[0] } });
            var events = data.AddComponent<DataEventsManager>();
            Set(events, "databaseSourceMode", Enum.Parse(typeof(DataEventsManager.DataSourceMode), configuration.DataSourceMode.ToString()));
            Set(events, "eventSourceMode", Enum.Parse(typeof(DataEventsManager.DataSourceMode), configuration.EventSourceMode.ToString()));
            Set(events, "gameEvents", new List<DataEventsManager.GameEvent>());
            data.SetActive(true);

            var web = MainMenuInactive("WebRequestManager");
            var webRequests = web.AddComponent<WebRequestManager>();
            Set(webRequests, "eventsManager", events);
            Set(webRequests, "serverURL", configuration.ServerUrl);
            Set(webRequests, "apiVersion", configuration.BackendApiVersion);
            Set(webRequests, "clientName", configuration.ClientId);
            web.SetActive(true);

            new GameObject("DebugCommandManager").AddComponent<DebugCommandManager>();
            var auth = MainMenuInactive("AuthManager");
            Set(auth.AddComponent<AuthManager>(), "identityProvider", "tvprovider");
            auth.SetActive(true);
            new GameObject("DeviceAnalytics").AddComponent<DeviceAnalytics>();
            var network = MainMenuInactive("NetworkedSceneManager");
            var sceneManager = network.AddComponent<NetworkedSceneManager>();
            Set(sceneManager, "lobbySceneName", "MainMenu");
            Set(sceneManager, "loadSceneName", "Suite");
            Set(sceneManager, "singlePlayer", !configuration.Multiplayer);
            Set(sceneManager, "roomName", "");
            Set(sceneManager, "webRequestManager", webRequests);
            network.SetActive(true);

            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            var darkener = MainMenuInactive("CameraDarkener");
            Set(darkener.AddComponent<DarkenerEffect>(), "id", DarkenerEffect.CameraID);
            Set(darkener.GetComponent<DarkenerEffect>(), "darkenerCanvasGroups", new[] { darkener.AddComponent<CanvasGroup>() });
            Set(darkener.GetComponent<DarkenerEffect>(), "darkenedRenderers", new Renderer[0]);
            darkener.SetActive(true);

            // The menus: each menu object is a parent with its animator and list controller, and
            // the root that is shown and hidden.
            var canvas = new GameObject("MainMenuCanvas");
            canvas.AddComponent<Canvas>();
            var menus = new List<MainMenuManager.MenuObject>();
            MainMenuManager.MenuObject Menu(MainMenuManager.MenuObject.MenuName name)
            {
                var parent = Child<Animator>(canvas, name.ToString()).gameObject;
                parent.AddComponent<VirtualizedListItemController>();
                var root = new GameObject(name + "Root");
                root.transform.SetParent(parent.transform, false);
                var menu = new MainMenuManager.MenuObject
                {
                    parent = parent,
                    root = root,
                    name = name,
                    hideAnimation = MainMenuManager.HideAnimation.hide_alpha,
                    showAnimation = MainMenuManager.ShowAnimation.show_alpha
                };
                menus.Add(menu);
                return menu;
            }

            var vod = Menu(MainMenuManager.MenuObject.MenuName.VOD).root;
            Menu(MainMenuManager.MenuObject.MenuName.Loading);
            var warning = Menu(MainMenuManager.MenuObject.MenuName.Warning);
            Menu(MainMenuManager.MenuObject.MenuName.Tutorial);
            Menu(MainMenuManager.MenuObject.MenuName.Login);
            var authenticate = Menu(MainMenuManager.MenuObject.MenuName.Authenticate);

            // The dialogs sit on their menus' parents (always active), their panels in the roots.
            var dialog = warning.parent.AddComponent<WarningDialog>();
            var elements = Activator.CreateInstance(typeof(WarningDialog).GetNestedType("DialogElements", System.Reflection.BindingFlags.NonPublic));
            Set(elements, "warningText", Child<Text>(warning.root, "WarningText"));
            var back = Child<Button>(warning.root, "BackButton");
            Set(elements, "warningBackButton", back);
            Set(elements, "buttonText", Child<Text>(back.gameObject, "ButtonText"));
            Set(dialog, "dialogElements", elements);
            AuthenticationDialogObject(authenticate.parent);

            var manager = MainMenuInactive("MainMenuManager");
            Set(manager.AddComponent<MainMenuManager>(), "menuObjects", menus.ToArray());
            // The menus' show and hide clips end with itemReady, which PlayAnim waits for.
            var menuAnimator = manager.AddComponent<Animator>();
            menuAnimator.runtimeAnimatorController = new RuntimeAnimatorController();
            foreach (var trigger in new[] { "show_alpha", "hide_alpha" }) menuAnimator.runtimeAnimatorController.AddTriggerEvents(trigger, "itemReady");
            Set(manager.GetComponent<MainMenuManager>(), "menuAnimatorTemplate", menuAnimator);
            manager.SetActive(true);

            // The VOD menu: the view controller fills a grid of game cards made from one card.
            var list = MainMenuInactive("GameCards");
            list.transform.SetParent(vod.transform, false);
            var controller = list.AddComponent<MainMenuViewController>();
            Set(controller, "_showArchivedGames", true);
            Set(controller, "_showComingSoonGames", true);
            Set(controller, "_showLiveGames", true);
            var grid = Child<CreateRectTransGrid>(list, "Grid");
            var card = Child<RectTransform>(grid.gameObject, "GameCard");
            card.sizeDelta = new Vector2(400f, 240f);
            var button = card.gameObject.AddComponent<VRButton>();
            var cardView = card.gameObject.AddComponent<GameCardViewBasic>();
            Set(cardView, "_playButton", button);
            Set(cardView, "_progressBar", Child<Image>(card.gameObject, "ProgressBar"));
            Set(grid, "_baseItem", card);
            Set(controller, "_viewContainer", grid);
            Set(controller, "_cardView", card);
            list.SetActive(true);

            // The 360 lounge's launch button beside the cards.
            var lounge = MainMenuInactive("Launch360Lounge");
            lounge.transform.SetParent(vod.transform, false);
            var launch = lounge.AddComponent<Launch360Lounge>();
            Set(launch, "launchButton", Child<VRButton>(lounge, "LaunchButton"));
            var loading = new GameObject("LoadingDialog");
            loading.transform.SetParent(lounge.transform, false);
            loading.SetActive(false);
            Set(launch, "loadingDialog", loading);
            lounge.SetActive(true);
        }

        static GameObject MainMenuInactive(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            return go;
        }
    }
}
