/*
 * Switches between the sphere and dynamic screens from a projection string, and publishes that
 * string in CurrentProjection before any switch. The first SetActive(false) on the other screen
 * runs as soon as LoadAsync is called. The later ContinueWith steps that activate, configure and
 * emit the target run only once the returned observable is subscribed. Unknown strings return an
 * empty sequence, and CurrentProjection still takes the unknown value.
 */
namespace TaldeVik.Screen
{
    using System;
    using UnityEngine;
    using UniRx;
    using Zenject;

    public class ScreenProvider : MonoBehaviour
    {
        [Inject]
        private SphereScreen sphereScreen;
        [Inject]
        private DynamicScreen dynamicScreen;

        public ReactiveProperty<string> CurrentProjection { get; private set; } = new ReactiveProperty<string>();

        private void Awake()
        {
            sphereScreen.SetActive(false);
        }

        public IObservable<IScreen> LoadAsync(string screenType)
        {
            CurrentProjection.Value = screenType;
            
            switch (screenType)
            {
                case "360":
                    return dynamicScreen
                        .SetActive(false)
                        .ContinueWith(_ => sphereScreen.SetActive(true))
                        .Select(_ => sphereScreen);
                // "180" applies the stadium shape before turning calibration on. "2dScreen" turns
                // calibration off before applying the Imax shape.
                case "180":
                    return sphereScreen
                        .SetActive(false)
                        .ContinueWith(_ => dynamicScreen.SetActive(true))
                        .ContinueWith(_ => dynamicScreen.SetToStadium())
                        .ContinueWith(_ => dynamicScreen.SetCalibratedScreen(true))
                        .Select(_ => dynamicScreen);
                case "2dScreen": 
                    return sphereScreen
                        .SetActive(false)
                        .ContinueWith(_ => dynamicScreen.SetActive(true))
                        .ContinueWith(_ => dynamicScreen.SetCalibratedScreen(false))
                        .ContinueWith(_ => dynamicScreen.SetToImax())
                        .Select(_ => dynamicScreen);
                default:
                    return Observable.Empty<IScreen>();
            }
        }
    }
}
