/*
 * Each frame, checks for the Escape key, which is Unity's Android back button. On a press it loads
 * the default environment, then recenters the headset and opens the CDI view.
 */
using TaldeVik.Environment;
using TaldeVik.Services.VrInput;
using UniRx;
using UnityEngine;
using Zenject;

public class DeviceBackButton : MonoBehaviour
{
    [Inject] EnvironmentProvider environmentProvider;
    [Inject] CDIViewState cdiViewState;
    [Inject] IVrHeadset headset;

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            environmentProvider.LoadDefaultEnvironment().Subscribe(_ =>
            {
                headset.Recenter();
                cdiViewState.SetIsActive(true);
            });
        }
    }
}
