/*
 * Registers one shared StatsState with the Zenject container, bound to itself and its interfaces,
 * so injected consumers get the same instance.
 */
using TaldeVik.States;
using Redux;
using UnityEngine;
using UnityEngine.Rendering;
using Zenject;

[CreateAssetMenu(fileName = "StatsStateInstaller", menuName = "Installers/StatsStateInstaller")]
public class StatsStateInstaller : ScriptableObjectInstaller<StatsStateInstaller>
{
    public override void InstallBindings()
    {
        Container.BindInterfacesAndSelfTo<StatsState>().AsSingle();
    }
}
