/*
 * Scene installer that adds no bindings of its own.
 */
using Zenject;

namespace TaldeVik.Installers
{
    public class CompositionRoot : MonoInstaller<CompositionRoot>
    {
        public override void InstallBindings()
        {
            
        }
    }
}
