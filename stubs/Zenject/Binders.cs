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

        public ConcreteIdBinderGeneric<TContract> FromResolve()
        {
            var concrete = binding.Concrete;
            binding.Create = ctx => container.Resolve(concrete == typeof(TContract) || concrete == null ? ctx.MemberType : concrete);
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> FromResolveGetter<TObj>(Func<TObj, TContract> getter)
        {
            binding.Create = ctx => getter(container.Resolve<TObj>());
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> FromComponentInHierarchy(bool includeInactive = true)
        {
            var type = binding.Concrete;
            binding.Create = ctx =>
            {
                var found = EngineLoop_FindAll(type, includeInactive).FirstOrDefault();
                if (found == null && !ctx.Optional) throw new ZenjectException("Could not find component of type '" + type + "' in the hierarchy");
                return found;
            };
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> FromComponentsInHierarchy(bool includeInactive = true)
        {
            return FromComponentInHierarchy(includeInactive);
        }

        static IEnumerable<object> EngineLoop_FindAll(Type type, bool includeInactive)
        {
            foreach (var root in UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects()
                .Concat(new UnityEngine.SceneManagement.Scene(-1).GetRootGameObjects()))
            {
                foreach (var c in root.GetComponentsInChildren<Component>(includeInactive))
                {
                    if (type.IsInstanceOfType(c)) yield return c;
                }
            }
        }

        public ConcreteIdBinderGeneric<TContract> FromNewComponentOnNewGameObject()
        {
            var type = binding.Concrete;
            binding.Create = ctx => container.InstantiateComponent(type, container.CreateEmptyGameObject(type.Name), binding.Args);
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> FromNewComponentOn(GameObject gameObject)
        {
            var type = binding.Concrete;
            binding.Create = ctx => container.InstantiateComponent(type, gameObject, binding.Args);
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> FromNewComponentOnRoot()
        {
            return FromNewComponentOnNewGameObject();
        }

        public ConcreteIdBinderGeneric<TContract> FromComponentOn(GameObject gameObject)
        {
            var type = binding.Concrete;
            binding.Create = ctx => gameObject.GetComponent(type);
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> FromComponentSibling()
        {
            var type = binding.Concrete;
            binding.Create = ctx => ((Component)ctx.ObjectInstance).GetComponent(type);
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> FromComponentInNewPrefab(Object prefab)
        {
            var type = binding.Concrete;
            binding.Create = ctx =>
            {
                // AsSingle bindings from one prefab share one copy of it, as in Zenject.
                GameObject go;
                if (binding.Scope != BindScope.Single || !container.singlePrefabCopies.TryGetValue(prefab, out go) || go == null)
                {
                    go = container.InstantiatePrefab(prefab);
                    if (binding.Scope == BindScope.Single) container.singlePrefabCopies[prefab] = go;
                }
                return go.GetComponentsInChildren<Component>(true).FirstOrDefault(c => type.IsInstanceOfType(c));
            };
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> FromComponentInNewPrefabResource(string resourcePath)
        {
            var type = binding.Concrete;
            binding.Create = ctx =>
            {
                var go = container.InstantiatePrefab(Resources.Load<GameObject>(resourcePath));
                return go.GetComponentsInChildren<Component>(true).FirstOrDefault(c => type.IsInstanceOfType(c));
            };
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> FromNewScriptableObjectResource(string resourcePath)
        {
            var type = binding.Concrete;
            binding.Create = ctx =>
            {
                var so = Object.Instantiate(Resources.Load(resourcePath, type));
                container.Inject(so);
                return so;
            };
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> FromScriptableObjectResource(string resourcePath)
        {
            var type = binding.Concrete;
            binding.Create = ctx =>
            {
                var so = Resources.Load(resourcePath, type);
                container.Inject(so);
                return so;
            };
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

        public ConcreteIdBinderGeneric<TContract> AsTransient()
        {
            binding.Scope = BindScope.Transient;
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

        public ConcreteIdBinderGeneric<TContract> CopyIntoAllSubContainers()
        {
            return this;
        }
    }
}
