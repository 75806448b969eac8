// Stand-in for Zenject's DiContainer.Bind<TContract1, TContract2>(): one binding for two contracts
// (TalvirioSSOInstaller binds IDisposable and IAuthenticationService to one service).
using System;

namespace Zenject
{
    public partial class DiContainer
    {
        public ConcreteIdBinderGeneric<object> Bind<TContract1, TContract2>()
        {
            return Bind(typeof(TContract1), typeof(TContract2));
        }
    }
}
