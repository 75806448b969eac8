// Stand-in for Zenject's fluent binding API: one binder type carries every form the app uses
// (To, From*, As*, WithId, WithArguments, When*, NonLazy) over the binding it edits.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    public class ConcreteIdBinderGeneric<TContract>
    {
        readonly DiContainer container;
        readonly Binding binding;

        internal ConcreteIdBinderGeneric(DiContainer container, Binding binding)
        {
            this.container = container;
            this.binding = binding;
        }

        public ConcreteIdBinderGeneric<TConcrete> To<TConcrete>()
        {
            binding.Concrete = typeof(TConcrete);
            return new ConcreteIdBinderGeneric<TConcrete>(container, binding);
        }

        public ConcreteIdBinderGeneric<TContract> To(Type concreteType)
        {
            binding.Concrete = concreteType;
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> WithId(object id)
        {
            binding.Id = id;
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> FromNew()
        {
            binding.Create = null;
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> FromInstance(TContract instance)
        {
            binding.Create = ctx => instance;
            if (instance != null) binding.Concrete = instance.GetType();
            container.QueueForInject(instance);
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> FromMethod(Func<InjectContext, TContract> method)
        {
            binding.Create = ctx => method(ctx);
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> FromMethod(Func<TContract> method)
        {
            binding.Create = ctx => method();
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> FromResolveGetter<TObj>(Func<TObj, TContract> getter)
        {
            binding.Create = ctx => getter(container.Resolve<TObj>());
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> FromNewComponentOnNewGameObject()
        {
            var type = binding.Concrete;
            binding.Create = ctx => container.InstantiateComponent(type, container.CreateEmptyGameObject(type.Name), binding.Args);
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> FromComponentInNewPrefab(Object prefab)
        {
            var type = binding.Concrete;
            binding.Create = ctx =>
            {
                // AsSingle bindings from one prefab share one copy of it, as in Zenject.
                // The copy and its component are kept before the copy is injected, as in Zenject.
                Func<GameObject, Component> find = copy => copy.GetComponentsInChildren<Component>(true).FirstOrDefault(c => type.IsInstanceOfType(c));
                GameObject go;
                if (binding.Scope != BindScope.Single || !container.singlePrefabCopies.TryGetValue(prefab, out go) || go == null)
                {
                    go = container.InstantiatePrefab(prefab, binding.Parent != null ? binding.Parent : container.DefaultParent, copy =>
                    {
                        if (binding.Scope == BindScope.Single) container.singlePrefabCopies[prefab] = copy;
                        binding.Keep(find(copy));
                    });
                }
                return find(go);
            };
            return this;
        }

        /// <summary>Puts the object made from a prefab under this parent.</summary>
        public ConcreteIdBinderGeneric<TContract> UnderTransform(Transform parent)
        {
            binding.Parent = parent;
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> AsSingle()
        {
            binding.Scope = BindScope.Single;
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> AsCached()
        {
            binding.Scope = BindScope.Cached;
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> WithArguments<TParam1>(TParam1 param1)
        {
            binding.Args = new object[] { TypedArg.Of(param1) };
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> WithArguments<TParam1, TParam2>(TParam1 param1, TParam2 param2)
        {
            binding.Args = new object[] { TypedArg.Of(param1), TypedArg.Of(param2) };
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> WithArguments<TParam1, TParam2, TParam3>(TParam1 param1, TParam2 param2, TParam3 param3)
        {
            binding.Args = new object[] { TypedArg.Of(param1), TypedArg.Of(param2), TypedArg.Of(param3) };
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> When(Func<InjectContext, bool> condition)
        {
            binding.Condition = condition;
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> WhenInjectedInto<T>()
        {
            return WhenInjectedInto(typeof(T));
        }

        public ConcreteIdBinderGeneric<TContract> WhenInjectedInto(params Type[] targets)
        {
            binding.Condition = ctx => ctx.ObjectType != null && targets.Any(t => t.IsAssignableFrom(ctx.ObjectType));
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> WhenNotInjectedInto<T>()
        {
            binding.Condition = ctx => ctx.ObjectType == null || !typeof(T).IsAssignableFrom(ctx.ObjectType);
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> OnInstantiated<T>(Action<InjectContext, T> callback)
        {
            binding.OnInstantiated = (ctx, o) => callback(ctx, (T)o);
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> NonLazy()
        {
            binding.NonLazy = true;
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> Lazy()
        {
            binding.NonLazy = false;
            return this;
        }
    }
}
