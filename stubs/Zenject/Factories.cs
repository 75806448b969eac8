// Stand-ins for Zenject's Factory<…> bases and BindFactory: Create makes a new object the way the
// factory's binding says (new, a method, a copy of a prefab, a new sub-container), injected by the
// container that holds the binding, handing the parameters on as extra arguments.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    public abstract class FactoryBase
    {
        [Inject] internal DiContainer container = null;

        /// <summary>Set by BindFactory: makes one object from the extra arguments.</summary>
        internal Func<object[], object> make;

        internal object Make(Type valueType, object[] args)
        {
            return make != null ? make(args) : container.Instantiate(valueType, args);
        }
    }

    public abstract class Factory<TValue> : FactoryBase
    {
        public virtual TValue Create()
        {
            return (TValue)Make(typeof(TValue), new object[0]);
        }
    }

    public abstract class Factory<TParam1, TValue> : FactoryBase
    {
        public virtual TValue Create(TParam1 param)
        {
            return (TValue)Make(typeof(TValue), new object[] { TypedArg.Of(param) });
        }
    }

    public abstract class Factory<TParam1, TParam2, TValue> : FactoryBase
    {
        public virtual TValue Create(TParam1 param1, TParam2 param2)
        {
            return (TValue)Make(typeof(TValue), new object[] { TypedArg.Of(param1), TypedArg.Of(param2) });
        }
    }

    public abstract class Factory<TParam1, TParam2, TParam3, TValue> : FactoryBase
    {
        public virtual TValue Create(TParam1 param1, TParam2 param2, TParam3 param3)
        {
            return (TValue)Make(typeof(TValue), new object[] { TypedArg.Of(param1), TypedArg.Of(param2), TypedArg.Of(param3) });
        }
    }

    /// <summary>A factory class of the app's own, named by FromFactory.</summary>
    public interface IFactory<TParam1, TValue>
    {
        TValue Create(TParam1 param);
    }

    /// <summary>Says how a bound factory makes its objects (FromNew unless told otherwise).</summary>
    public class FactoryFromBinder<TValue>
    {
        internal Func<DiContainer, object[], object> Provider = (c, args) => c.Instantiate(typeof(TValue), args);

        public FactoryFromBinder<TValue> FromNew()
        {
            Provider = (c, args) => c.Instantiate(typeof(TValue), args);
            return this;
        }

        public FactoryFromBinder<TValue> FromMethod(Func<DiContainer, TValue> method)
        {
            Provider = (c, args) => method(c);
            return this;
        }

        public FactoryFromBinder<TValue> FromComponentInNewPrefab(Object prefab)
        {
            Provider = (c, args) => c.InstantiatePrefabForComponent<TValue>(prefab, args);
            return this;
        }

        /// <summary>Hands each Create on to one TFactory (an IFactory of the app), made and injected
        /// by the container on first use.</summary>
        public FactoryFromBinder<TValue> FromFactory<TFactory>() where TFactory : class
        {
            TFactory factory = null;
            var create = typeof(TFactory).GetInterfaces()
                .First(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IFactory<,>))
                .GetMethod("Create");
            Provider = (c, args) =>
            {
                if (factory == null) factory = c.Instantiate<TFactory>();
                var values = args.Select(a => a is TypedArg ? ((TypedArg)a).Value : a).ToArray();
                try
                {
                    return create.Invoke(factory, values);
                }
                catch (TargetInvocationException e)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    throw;
                }
            };
            return this;
        }
    }

    /// <summary>The binder of a three-parameter factory, which may also make each object in a
    /// sub-container of its own.</summary>
    public class FactoryFromBinder<TParam1, TParam2, TParam3, TValue> : FactoryFromBinder<TValue>
    {
        public FactorySubContainerBinder<TParam1, TParam2, TParam3, TValue> FromSubContainerResolve()
        {
            return new FactorySubContainerBinder<TParam1, TParam2, TParam3, TValue>(this);
        }
    }

    public class FactorySubContainerBinder<TParam1, TParam2, TParam3, TValue>
    {
        readonly FactoryFromBinder<TValue> binder;

        internal FactorySubContainerBinder(FactoryFromBinder<TValue> binder)
        {
            this.binder = binder;
        }

        /// <summary>Each Create makes a new child container of the factory's, installs it with the
        /// method and the parameters, creates its NonLazy bindings and resolves the object from it.</summary>
        public void ByMethod(Action<DiContainer, TParam1, TParam2, TParam3> installMethod)
        {
            binder.Provider = (c, args) =>
            {
                var values = args.Select(a => a is TypedArg ? ((TypedArg)a).Value : a).ToArray();
                var subContainer = new DiContainer(c);
                installMethod(subContainer, (TParam1)values[0], (TParam2)values[1], (TParam3)values[2]);
                subContainer.ResolveRoots();
                return subContainer.Resolve<TValue>();
            };
        }
    }

    public partial class DiContainer
    {
        public FactoryFromBinder<TValue> BindFactory<TValue, TFactory>() where TFactory : Factory<TValue>
        {
            return BindFactoryType<TValue>(typeof(TFactory));
        }

        public FactoryFromBinder<TValue> BindFactory<TParam1, TValue, TFactory>() where TFactory : Factory<TParam1, TValue>
        {
            return BindFactoryType<TValue>(typeof(TFactory));
        }

        public FactoryFromBinder<TValue> BindFactory<TParam1, TParam2, TValue, TFactory>() where TFactory : Factory<TParam1, TParam2, TValue>
        {
            return BindFactoryType<TValue>(typeof(TFactory));
        }

        public FactoryFromBinder<TParam1, TParam2, TParam3, TValue> BindFactory<TParam1, TParam2, TParam3, TValue, TFactory>() where TFactory : Factory<TParam1, TParam2, TParam3, TValue>
        {
            return (FactoryFromBinder<TParam1, TParam2, TParam3, TValue>)BindFactoryType(typeof(TFactory), new FactoryFromBinder<TParam1, TParam2, TParam3, TValue>());
        }

        /// <summary>Binds the factory once (cached) with the way of making its objects.</summary>
        FactoryFromBinder<TValue> BindFactoryType<TValue>(Type factoryType)
        {
            return BindFactoryType(factoryType, new FactoryFromBinder<TValue>());
        }

        FactoryFromBinder<TValue> BindFactoryType<TValue>(Type factoryType, FactoryFromBinder<TValue> binder)
        {
            var binding = AddBinding(new[] { factoryType }, factoryType);
            binding.Scope = BindScope.Cached;
            binding.Create = ctx =>
            {
                var factory = (FactoryBase)Instantiate(factoryType);
                factory.make = args => binder.Provider(this, args);
                return factory;
            };
            return binder;
        }
    }
}
