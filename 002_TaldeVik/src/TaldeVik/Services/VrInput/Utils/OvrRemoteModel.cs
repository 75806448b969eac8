/*
 * Shows one of two controller models, chosen by comparing the device model string with a fixed
 * value. A match shows one model and hides the other; otherwise the reverse.
 */
using UnityEngine;

namespace TaldeVik.Services.VrInput.Utils {
    public class OvrRemoteModel : MonoBehaviour
    {
        public GameObject modelGearVrController;  // assign in editor
        public GameObject modelOculusGoController;  // assign in editor
        bool isOculusGo;

        void Start()
        {
            isOculusGo = SystemInfo.deviceModel == "Oculus Pacific";

            modelOculusGoController.SetActive(isOculusGo);
            modelGearVrController.SetActive(!isOculusGo);
        }
    }
}
