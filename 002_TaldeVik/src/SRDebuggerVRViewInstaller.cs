/*
 * Zenject installer asset that binds a single SRDebuggerVRView created from the vrView prefab;
 * NonLazy builds it when the container starts rather than on first injection.
 */
using Zenject;
using UnityEngine;

[CreateAssetMenu(fileName = "SRDebuggerVRViewInstaller", menuName = "Installers/SRDebuggerVRViewInstaller")]
public class SRDebuggerVRViewInstaller :
    ScriptableObjectInstaller<SRDebuggerVRViewInstaller>
{
  [SerializeField] private SRDebuggerVRView vrView;

  public override void InstallBindings()
  {
    Container
        .Bind<SRDebuggerVRView>()
        .FromComponentInNewPrefab(vrView)
        .AsSingle()
        .NonLazy();
  }
}
