/*
 * Sets the client id from the device language and goes straight to the first scene, with no stored
 * flag or deep link. A language code containing "fr" selects the French client id, and any other
 * code keeps the built-in one. A settings fetch is dispatched before the scene is chosen by
 * headset type.
 */
using TaldeVik;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TaldeVik.Services.VrInput;
using Zenject;
using TaldeVik.ApplicationActions;
using Redux;
using TaldeVik.Configuration;
using LorraRex;

namespace MiriTro
{
    public class TELRORIABackendSetter : MonoBehaviour
    {
        [Inject] ApplicationState applicationState;
        [Inject] Store store;

        private void Awake()
        {
            string locLanguageCode = LocManager.FindSystemLanguage(); // the current language of the device
            ConfigurationManager.BuildConfiguration.ClientId = ((locLanguageCode.Contains("fr")) ? "telroria-vr-fr" : ConfigurationManager.BuildConfiguration.ClientId);
            store.Dispatch(new FetchSettings());

            //If Magic Window, load SplashScreen and if not load CardboardModeSelect
            if (ConfigurationManager.BuildConfiguration.Hmd == HeadsetType.MagicWindow)
            {
                SceneManager.LoadScene("SplashScreen");
            }
            else
            {
                SceneManager.LoadScene("CardboardModeSelect");
            }
        }
    }
}
