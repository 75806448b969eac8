using System.Linq;
using System.Reflection;
using TaldeVik.Configuration;
using TaldeVik.Host;
using TaldeVik.Sso;
using UnityEngine;
using Xunit;
using Zenject;

namespace TaldeVik.Tests.SignIn
{
    /// <summary>
    /// The project container with a provider's sign-in installer (its settings in Resources/Installers
    /// point at 127.0.0.1:5081) and the providers' sign-in stand-in answering there; the fixed hosts
    /// the providers' code names reach it through the stand-in network's hosts.json.
    /// </summary>
    public abstract class SignInTest : EngineTest
    {
        protected readonly SsoServer Sso = new SsoServer();

        protected SignInTest()
        {
            typeof(ConfigurationManager).GetField("_buildConfiguration", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            EventManager.RemoveAllListeners();
            Sso.Start(SsoServer.DefaultPrefix);
            Sso.AddAccount("alice", "open-sesame");
        }

        public override void Dispose()
        {
            base.Dispose();
            Sso.Dispose();
            typeof(ConfigurationManager).GetField("_buildConfiguration", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>
        /// The container of the named sign-in installer: for Fox, the ProjectContext as the Host builds it;
        /// for the others, a context of the settings' project installers that sign-in rests on (store, input,
        /// localization, web views) with the provider's installer in Fox's place, and of the analytics the
        /// manager the sign-in analytics log to.
        /// </summary>
        protected DiContainer Boot(string installer = "FoxAuthInstaller")
        {
            SceneTable.Register();
            DiContainer container;
            if (installer == "FoxAuthInstaller")
            {
                SceneTable.BuildProjectContext();
                EngineLoop.Step();
                container = ProjectContext.Instance.Container;
            }
            else
            {
                var installers = ConfigurationManager.BuildConfiguration.ProjectContextInstallers
                    .Where(i => i is global::Redux.ReduxStoreInstaller || i is LorraRex.LocInstaller || i is Installers.InputInstaller || i is WebViewInstaller || i is Security.FoxAuthInstaller)
                    .Select(i => i is Security.FoxAuthInstaller ? Resources.Load<ScriptableObjectInstaller>("Installers/" + installer) : i)
                    .ToList();
                container = LoadContextScene(installers, typeof(AnalyticsManagerInstaller));
            }
            Assert.DoesNotContain(Warnings, w => w.StartsWith("Exception"));
            return container;
        }

        /// <summary>The app is closed (its objects destroyed, what it saved kept) and started again with the named installer.</summary>
        protected DiContainer Restart(string installer)
        {
            EngineLoop.Reset();
            EventManager.RemoveAllListeners();
            typeof(ConfigurationManager).GetField("_buildConfiguration", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Warnings.Clear();
            return Boot(installer);
        }

        public class AnalyticsManagerInstaller : MonoInstaller
        {
            public override void InstallBindings()
            {
                Container.BindInterfacesAndSelfTo<Analytics.AnalyticsManager>().AsSingle();
                Container.BindInterfacesAndSelfTo<PlatformManager>().AsSingle();
            }
        }

        /// <summary>The web view (stand-in) showing a page whose URL starts with the given text.</summary>
        protected static UniWebView Page(string urlStart)
        {
            return Object.FindObjectsOfType<UniWebView>().LastOrDefault(v => v.Url != null && v.Url.StartsWith(urlStart));
        }

        /// <summary>Steps frames until the condition holds, for at most ten seconds (HTTP answers come in on later frames).</summary>
        protected static bool Until(System.Func<bool> condition)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.ElapsedMilliseconds > 10000) return false;
                EngineLoop.Step();
                System.Threading.Thread.Sleep(1);
            }
            return true;
        }
    }
}
