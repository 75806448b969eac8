/*
 * Binds one MediaPlayer and one Video360Controller for injection, each taken from a new instance
 * of its serialized prefab.
 */
using UnityEngine;
using Zenject;
using RenderHeads.Media.AVProVideo;

public class Video360Installer : MonoInstaller<Video360Installer>
{
    [SerializeField]
    private GameObject controllerPrefab;

    [SerializeField]
    private MediaPlayer mediaPlayer;
    
    public override void InstallBindings()
    {
        Container.Bind<MediaPlayer>().FromComponentInNewPrefab(mediaPlayer).AsSingle();
        Container.Bind<Video360Controller>().FromComponentInNewPrefab(controllerPrefab).AsSingle();
    }
}
