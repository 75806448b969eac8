/*
 * Binds one shared AudioMixerState under its own type and all its interfaces, so every injected
 * consumer gets the instance reducers update.
 */
using TaldeVik.States;
using UnityEngine;
using Zenject;

[CreateAssetMenu(fileName = "AudioMixerStateInstaller", menuName = "Installers/AudioMixerStateInstaller")]
public class AudioMixerStateInstaller : ScriptableObjectInstaller<AudioMixerStateInstaller>
{
    public override void InstallBindings()
    {
        Container.BindInterfacesAndSelfTo<AudioMixerState>().AsSingle();
    }
}
