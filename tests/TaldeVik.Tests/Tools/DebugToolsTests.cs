using System.Linq;
using System.Net;
using System.Threading.Tasks;
using SRDebugger.Services;
using TaldeVik.Tests.MainScene;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TaldeVik.Tests.Tools
{
    /// <summary>The debug tools of the running app: the options panel opened from its hidden button, the debug web server.</summary>
    public class DebugToolsTests : MainSceneTest
    {
        [Fact]
        public void ThreeQuickClicksOnTheHiddenButtonOpenTheOptionsPanelWhoseButtonsRunTheOptions()
        {
            var view = Object.FindObjectOfType<SRDebuggerVRView>();
            var open = view.GetComponentInChildren<Button>();
            open.onClick.Invoke();
            open.onClick.Invoke();
            EngineLoop.Run(1.5f);
            Assert.Null(GameObject.Find("SRDebugger"));

            open.onClick.Invoke();
            open.onClick.Invoke();
            open.onClick.Invoke();
            EngineLoop.Run(1.5f);
            Assert.True(Until(() => SRDebug.Instance.IsDebugPanelVisible && view.GetComponentsInChildren<Button>().Length > 1));
            var panel = view.GetComponent<Canvas>().transform.Cast<Transform>().Single(t => t.name == "SRDebugger");

            PlayerPrefs.SetString("Debug", "1");
            panel.Find("Cache Management").Find("CleanPlayerPrefs").GetComponent<Button>().onClick.Invoke();
            Assert.False(PlayerPrefs.HasKey("Debug"));
        }

        [Fact]
        public void TheDebugWebServerAnswersQueriesOnTheScene()
        {
            var prefix = Object.FindObjectOfType<UniumComponent>().Prefix;
            Assert.Equal("http://127.0.0.1:8342/", prefix);

            Assert.Equal("true", Get(prefix + "q/scene/Screens.activeSelf").Item2);
            Assert.Contains("\"Scene\":\"Taldevik\"", Get(prefix + "about").Item2);
            Assert.Equal(HttpStatusCode.NotFound, Get(prefix + "q/scene/NoSuchObject").Item1);
            Assert.Equal(HttpStatusCode.NotFound, Get(prefix + "nothing").Item1);
        }

        /// <summary>Asks the server while the frames run (queries are answered on the game thread).</summary>
        static System.Tuple<HttpStatusCode, string> Get(string url)
        {
            var task = Task.Run(() =>
            {
                var request = WebRequest.CreateHttp(url);
                try
                {
                    using (var response = (HttpWebResponse)request.GetResponse())
                    using (var reader = new System.IO.StreamReader(response.GetResponseStream()))
                        return System.Tuple.Create(response.StatusCode, reader.ReadToEnd());
                }
                catch (WebException e) when (e.Response != null)
                {
                    return System.Tuple.Create(((HttpWebResponse)e.Response).StatusCode, "");
                }
            });
            Assert.True(Until(() => task.IsCompleted));
            return task.Result;
        }
    }
}
