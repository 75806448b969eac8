/*
 * Registers the social and multiplayer services in a Zenject container. It adds prefab factories
 * for avatar pieces, singletons for the managers and the REST client, and factories for the room
 * operations. It also chooses one of two share-flow strategies by platform.
 */
using TaldeVik.Multiplayer;
using TaldeVik.Multiplayer.Customization;
using TaldeVik.Social.Matchmaking;
using UnityEngine;
using Zenject;

namespace TaldeVik.Social
{
    [CreateAssetMenu(menuName = "Installers/Social")]
    public class SocialInstaller : ScriptableObjectInstaller
    {
        [SerializeField]
        private LivatarBuilder livatarBuilderPrefab;
        [SerializeField] 
        private LivatarHaloUI livatarHaloPrefab;
        public override void InstallBindings()
        {
            // Each Create on these factories instantiates the given prefab and returns its
            // component, with injection applied.
            Container.BindFactory<LivatarBuilder, LivatarBuilder.Factory>().FromComponentInNewPrefab(livatarBuilderPrefab);
            Container.BindFactory<LivatarHaloUI, LivatarHaloUI.Factory>().FromComponentInNewPrefab(livatarHaloPrefab);
            
            //Social
            Container.BindInterfacesAndSelfTo<FacebookManager>().FromNew().AsSingle();
            Container.BindInterfacesAndSelfTo<P2PManager>().FromNew().AsSingle();
            Container.Bind<UserManager>().FromNew().AsSingle();
            Container.BindInterfacesAndSelfTo<SocialManager>().FromNew().AsSingle();
            Container.BindInterfacesAndSelfTo<ProfileManager>().FromNew().AsSingle();
            Container.BindInterfacesAndSelfTo<CustomizationManager>().FromNew().AsSingle();
            
            Container.Bind<IMatchmakingClient>().To<PhotonMatchmakingClient>().FromNewComponentOnNewGameObject().AsSingle();
            // Each Create makes a new GameObject with the given name, adds the component, and
            // injects it.
            Container.BindFactory<JoinRandomRoom, JoinRandomRoom.Factory>()
                .FromMethod(container => container.InstantiateComponentOnNewGameObject<JoinRandomRoom>("JoinRandomRoom"));
            Container.BindFactory<CreateRoom, CreateRoom.Factory>()
                .FromMethod(container => container.InstantiateComponentOnNewGameObject<CreateRoom>("CreateRoom"));
            Container.BindFactory<JoinRoom, JoinRoom.Factory>()
                .FromMethod(container => container.InstantiateComponentOnNewGameObject<JoinRoom>("Join Room"));

            Container.Bind<IRestClient>().To<UniRxRestClient>().FromNew().AsSingle();

            // BindInterfacesAndSelfTo also binds IDisposable, so Zenject calls Dispose on
            // FriendRequestClient when the container is disposed. The two other clients declare no
            // interfaces here, so they are reachable only by their own type.
            Container.BindInterfacesAndSelfTo<FriendRequestClient>().FromNew().AsSingle();
            Container.BindInterfacesAndSelfTo<RoomInviteClient>().FromNew().AsSingle();
            Container.BindInterfacesAndSelfTo<RoomJoinClient>().FromNew().AsSingle();

            // The first matching branch picks the share flow. If neither branch matches, no share
            // strategy is bound. NonLazy creates the chosen strategy when the container starts.
            if (Application.isEditor || PlatformManager.IsOVR() || PlatformManager.IsDaydream())
            {
                Container.BindInterfacesAndSelfTo<OpenSharePageInWebViewStrategy>().AsSingle().NonLazy();
            }
            else if (PlatformManager.IsCardboard() || PlatformManager.IsMagicWindow())
            {
                Container.Bind<IShareFlowStrategy>().To<OpenShareSheetStrategy>().AsSingle().NonLazy();
            }

            // NonLazy creates the manager when the container starts, not when it is first
            // injected.
            Container.Bind<MultiplayerWebRequestManager>().AsSingle().NonLazy();

        }
    }
}
