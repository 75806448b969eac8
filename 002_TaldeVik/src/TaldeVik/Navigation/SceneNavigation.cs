/*
 * Keeps a single persistent navigator that reacts to deeplinks. A received deeplink is stored, and
 * the stored link is checked both when it arrives and after every scene load. HandleTaldeVik is
 * called only while a deeplink is stored and the "Taldevik" scene is active, so a link received in
 * another scene waits until that scene loads.
 */
using System;
using System.Collections.Generic;
using TaldeVik;
using TaldeVik.Analytics;
using TaldeVik.Configuration;
using TaldeVik.Deeplinking;
using TaldeVik.Social;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Taldevik.Navigation
{
    public partial class SceneNavigation : MonoBehaviour
    {
        private const string ZENTATIA_GAME_ID = "ZENTATIA";
        public static SceneNavigation Instance { get; set; }
        
        private DeeplinksArgs deeplinksArgs;
        private Queue<Action> actionQueue;
        private bool mainmenuAlreadyLoaded;
        private IDisposable loadGameDisposable;

        private void Awake()
        {
            // The first instance becomes the singleton and subscribes to scene loads and deeplink
            // events. Later copies destroy themselves immediately.
            if (Instance == null)
            {
                Instance = this;

                // Detaches from any parent because DontDestroyOnLoad only applies to root objects.
                transform.SetParent(null);
                SceneManager.sceneLoaded += SceneManagerOnSceneLoaded;
                EventManager.AddListener<DeeplinksEvent>(Events.DEEPLINK_RECEIVED, EventHandlerDeeplinkReceived);
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                DestroyImmediate(gameObject);
            }
        }

        private void OnDestroy()
        {
            EventManager.RemoveListener<DeeplinksEvent>(Events.DEEPLINK_RECEIVED, EventHandlerDeeplinkReceived);
            SceneManager.sceneLoaded -= SceneManagerOnSceneLoaded;

            if (loadGameDisposable != null)
            {
                loadGameDisposable.Dispose();
                loadGameDisposable = null;
            }
        }

        private void SceneManagerOnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            HandleStateChanged();
        }

        private void HandleStateChanged()
        {
            if (deeplinksArgs == null)
            {
                return;
            }

            if (TaldeVikScenes.IsActiveScene("Taldevik"))
            {
                HandleTaldeVik();
            }
        }

        private static void TagAnalytics()
        {
            // Marks both the entered and exited game contexts as "Deeplink" for analytics.
            GameAnalytics.GameExitedContext = GameAnalytics.GameEnteredContext = "Deeplink";
        }

        private void EventHandlerDeeplinkReceived(object sender, DeeplinksEvent deeplinksEvent)
        {
            deeplinksArgs = deeplinksEvent.DeeplinksArgs;
            Debug.Log("Received Deeplink: " + deeplinksArgs);
            HandleStateChanged();
        }
    }
}
