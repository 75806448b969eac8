/*
 * Binds one ControllerState, as itself and its interfaces, as a single instance in the container.
 */
using TaldeVik.States;
using UnityEngine;
using Zenject;
using Redux;

[CreateAssetMenu(fileName = "ControllerStateInstaller", menuName = "Installers/ControllerStateInstaller")]
public class ControllerStateInstaller : ScriptableObjectInstaller<ControllerStateInstaller>
{
    public override void InstallBindings()
    {
        Container.BindInterfacesAndSelfTo<ControllerState>().AsSingle();
    }
}
