// Stand-ins for Zenject's installers: plain, MonoBehaviour and ScriptableObject installers whose
// Container is injected by the context before it calls InstallBindings.
using UnityEngine;

namespace Zenject
{
    public interface IInstaller
    {
        void InstallBindings();
        bool IsEnabled { get; }
    }

    public abstract class InstallerBase : IInstaller
    {
        [Inject] DiContainer _container = null;

        protected DiContainer Container
        {
            get { return _container; }
        }

        public virtual bool IsEnabled
        {
            get { return true; }
        }

        public abstract void InstallBindings();
    }

    public abstract class Installer : InstallerBase
    {
    }

    public abstract class Installer<TDerived> : InstallerBase where TDerived : Installer<TDerived>
    {
        public static void Install(DiContainer container)
        {
            container.Instantiate<TDerived>().InstallBindings();
        }
    }

    public abstract class Installer<TParam1, TDerived> : InstallerBase where TDerived : Installer<TParam1, TDerived>
    {
        public static void Install(DiContainer container, TParam1 p1)
        {
            container.Instantiate<TDerived>(new object[] { p1 }).InstallBindings();
        }
    }

    public class MonoInstallerBase : MonoBehaviour, IInstaller
    {
        [Inject] DiContainer _container = null;

        protected DiContainer Container
        {
            get { return _container; }
        }

        public virtual bool IsEnabled
        {
            get { return enabled; }
        }

        public virtual void InstallBindings()
        {
            throw new System.NotImplementedException();
        }
    }

    public class MonoInstaller : MonoInstallerBase
    {
    }

    public class MonoInstaller<TDerived> : MonoInstaller where TDerived : MonoInstaller<TDerived>
    {
    }

    public class ScriptableObjectInstallerBase : ScriptableObject, IInstaller
    {
        [Inject] DiContainer _container = null;

        protected DiContainer Container
        {
            get { return _container; }
        }

        bool IInstaller.IsEnabled
        {
            get { return true; }
        }

        public virtual void InstallBindings()
        {
            throw new System.NotImplementedException();
        }
    }

    public class ScriptableObjectInstaller : ScriptableObjectInstallerBase
    {
    }

    public class ScriptableObjectInstaller<TDerived> : ScriptableObjectInstaller where TDerived : ScriptableObjectInstaller<TDerived>
    {
    }
}
