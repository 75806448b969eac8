    /*
     * Chooses the push-notification backend from the build configuration: Localytics wins when its
     * flag is set, OneSignal is used only otherwise, and with neither flag no controller is bound.
     * A Parse client singleton is bound in every case.
     */
    using UnityEngine;
using Zenject;

namespace TaldeVik.PushNotifications
{
    [CreateAssetMenu(fileName = "PushNotificationsInstaller", menuName = "Installers/PushNotificationsInstaller")]
    public class PushNotificationsInstaller : ScriptableObjectInstaller<PushNotificationsInstaller>
    {
        public override void InstallBindings()
        {
            if (TaldeVik.Configuration.ConfigurationManager.BuildConfiguration.Localytics)
            {
                Container.Bind<IPushNotificationsController>().To<LocalyticsManager>().AsSingle();
            }
            else if (TaldeVik.Configuration.ConfigurationManager.BuildConfiguration.OneSignal)
            {
                Container.Bind<IPushNotificationsController>().To<OneSignalManager>().AsSingle();
                Container.Bind<IInitializable>().To<OneSignalManager>().AsSingle();
            }

            Container.Bind<Parse.ParseClient>().AsSingle();
        }
    }
}
