/*
 * Registers one shared MediaPlayerState in the Zenject container, bound both as itself and as each
 * interface it implements, so every injection point gets the same instance.
 */
using TaldeVik.Data.Repositories;
using TaldeVik.States;
using TaldeVik.States.MediaPlayerActions;
using Redux;
using UnityEngine;
using Zenject;

[CreateAssetMenu(fileName = "MediaPlayerStateInstaller", menuName = "Installers/MediaPlayerStateInstaller")]
public class MediaPlayerStateInstaller : ScriptableObjectInstaller<MediaPlayerStateInstaller>
{
    public override void InstallBindings()
    {
        Container.BindInterfacesAndSelfTo<MediaPlayerState>().AsSingle();
    }
}
