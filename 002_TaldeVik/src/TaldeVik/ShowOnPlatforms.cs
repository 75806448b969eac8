/*
 * Activates its GameObject only when the injected ApplicationState's current platform is in
 * activeOnPlatforms, rechecking on each platform value until destroyed.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik
{
    public class ShowOnPlatforms : MonoBehaviour
    {
        [SerializeField]
        public Platform[] activeOnPlatforms = null;

        [Inject]
        private ApplicationState state = null;

        private void Awake()
        {
            state.Platform.TakeUntilDestroy(this)
                .Subscribe((platform) =>
                {
                    gameObject.SetActive(activeOnPlatforms.Contains(platform));
                });
        }
    }
}
