using System;
using System.Reflection;
using TaldeVik.Configuration;
using TaldeVik.Multiplayer;
using TaldeVik.Social.Matchmaking;
using TaldeVik.Tests.MainScene;
using UniRx;
using UnityEngine;
using Xunit;
using Zenject;

namespace TaldeVik.Tests.Multiplayer
{
    /// <summary>
    /// The main scene of the shipped build (multiplayer and avatar customization on), with a second
    /// user: a client of the same in-memory Photon server, driven by the test.
    /// </summary>
    public abstract class MultiplayerTest : MainSceneTest
    {
        static readonly FieldInfo configurationField = typeof(ConfigurationManager).GetField("_buildConfiguration", BindingFlags.NonPublic | BindingFlags.Static);
        static System.Action downloadsRestarter;

        // Runs before the base constructor boots the app.
        readonly bool configured = Configure();

        protected readonly PhotonClient Other = new PhotonClient("user-2");

        static bool Configure()
        {
            // The asset bundle downloads run one by one on a queue whose runner object a new engine
            // destroys: the app starts with its own, as a new process does.
            EngineLoop.ResetHooks -= downloadsRestarter;
            downloadsRestarter = () =>
            {
                EngineLoop.ResetHooks -= downloadsRestarter;
                var queue = new CoroutineQueue("AssetBundleManagerCoroutiner");
                queue.StartLoop();
                typeof(AssetBundleManager).GetField("queue", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, queue);
                ((System.Collections.IDictionary)typeof(AssetBundleManager).GetField("dictAssetBundleRefs", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            };
            EngineLoop.ResetHooks += downloadsRestarter;
            // VoiceManager's default status is one shared object that muting changes in place: a new
            // process starts with it unmuted.
            ((VoiceStatus)typeof(VoiceManager).GetField("DefaultVoiceStatus", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).isMuted = false;
            // The relay keeps one instance per process and its subscribers in static events: a new
            // engine starts them afresh, as a new process does.
            var dispatcher = typeof(PhotonNetworkEventDispatcher);
            dispatcher.GetField("instanceExists", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            foreach (var e in dispatcher.GetEvents(BindingFlags.Public | BindingFlags.Static))
            {
                dispatcher.GetField(e.Name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
            return true;
        }

        public override void Dispose()
        {
            base.Dispose();
            configurationField.SetValue(null, null);
        }

        protected static DiContainer Project
        {
            get { return ProjectContext.Instance.Container; }
        }

        protected static IMatchmakingClient Matchmaking
        {
            get { return Project.Resolve<IMatchmakingClient>(); }
        }

        /// <summary>Runs a room operation of the app to its end and gives its last state.</summary>
        protected static State Run(IObservable<State> operation)
        {
            State last = null;
            Exception error = null;
            var done = false;
            operation.Subscribe(s => last = s, e => { error = e; done = true; }, () => done = true);
            Assert.True(Until(() => done));
            if (error != null) throw error;
            return last;
        }

        protected void ConnectOther()
        {
            Other.ConnectUsingSettings("1");
            Assert.True(Until(() => Other.Connected));
        }

        protected static ContentMatchmaking Fans(string contentId)
        {
            return new ContentMatchmaking(RoomType.Public, contentId);
        }

        protected bool OtherHeard(string callback)
        {
            return Other.Callbacks.Exists(c => c.Key == callback);
        }
    }
}
