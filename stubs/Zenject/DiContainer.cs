// Stand-in for Zenject's DiContainer: a small working container. Bindings map contract types
// (with an optional id and condition) to a way of making the instance (new, instance, method,
// component, prefab, resource) and a scope (transient, cached, single); injection fills
// [Inject] constructors, fields, properties and methods, matching extra arguments by type first.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    internal enum BindScope
    {
        Transient,
        Cached,
        Single
    }

    internal class Binding
    {
        public readonly List<Type> Contracts = new List<Type>();
        public Type Concrete;
        public object Id;
        public BindScope Scope = BindScope.Transient;
        public Func<InjectContext, object> Create;
        public object[] Args = new object[0];
        public Func<InjectContext, bool> Condition;
        public bool NonLazy;
        public bool HasCached;
        public object Cached;
        public Action<InjectContext, object> OnInstantiated;
        public bool Creating;
        public Transform Parent;
        /// <summary>Set while Create runs: keeps the new object before it is injected.</summary>
        public Action<object> Keep;
    }

    /// <summary>An extra argument given with its declared type, so that a null one still fills a
    /// member of that type (Zenject's WithArguments and factory parameters keep the type).</summary>
    internal sealed class TypedArg
    {
        public readonly Type Type;
        public readonly object Value;

        public TypedArg(Type type, object value)
        {
            Type = type;
            Value = value;
        }

        public static TypedArg Of<T>(T value)
        {
            return new TypedArg(typeof(T), value);
        }
    }

    /// <summary>Compares objects by identity, whatever Equals the app's classes declare.</summary>
    internal sealed class SameObject : IEqualityComparer<object>
    {
        public static readonly SameObject Comparer = new SameObject();

        public new bool Equals(object a, object b)
        {
            return ReferenceEquals(a, b);
        }

        public int GetHashCode(object o)
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o);
        }
    }

    public partial class DiContainer
    {
        readonly DiContainer parent;
        internal readonly List<Binding> bindings = new List<Binding>();
        readonly Dictionary<Type, object> singletons = new Dictionary<Type, object>();
        readonly List<object> injectQueue = new List<object>();
        readonly HashSet<object> injected = new HashSet<object>(SameObject.Comparer);

        /// <summary>Prefab copies shared by the AsSingle bindings made from the same prefab.</summary>
        internal readonly Dictionary<Object, GameObject> singlePrefabCopies = new Dictionary<Object, GameObject>();

        public DiContainer() : this(null)
        {
        }

        public DiContainer(DiContainer parentContainer)
        {
            parent = parentContainer;
            var self = new Binding { Concrete = typeof(DiContainer), Create = ctx => this };
            self.Contracts.Add(typeof(DiContainer));
            bindings.Add(self);
        }

        public DiContainer ParentContainer
        {
            get { return parent; }
        }

        internal Context OwnerContext;

        /// <summary>Set while the context runs its installers: the instances bound so far are injected
        /// once every installer has run (as Zenject does), not by a resolve in between.</summary>
        internal bool Installing;

        /// <summary>The transform under which prefabs made by this container are placed.</summary>
        public Transform DefaultParent { get; set; }

        internal Binding AddBinding(IEnumerable<Type> contracts, Type concrete)
        {
            var b = new Binding { Concrete = concrete };
            b.Contracts.AddRange(contracts);
            bindings.Add(b);
            return b;
        }

        public ConcreteIdBinderGeneric<TContract> Bind<TContract>()
        {
            return new ConcreteIdBinderGeneric<TContract>(this, AddBinding(new[] { typeof(TContract) }, typeof(TContract)));
        }

        public ConcreteIdBinderGeneric<object> Bind(params Type[] contractTypes)
        {
            return new ConcreteIdBinderGeneric<object>(this, AddBinding(contractTypes, contractTypes.Length == 1 ? contractTypes[0] : null));
        }

        public ConcreteIdBinderGeneric<T> BindInterfacesTo<T>()
        {
            return new ConcreteIdBinderGeneric<T>(this, AddBinding(typeof(T).GetInterfaces(), typeof(T)));
        }

        public ConcreteIdBinderGeneric<object> BindInterfacesTo(Type type)
        {
            return new ConcreteIdBinderGeneric<object>(this, AddBinding(type.GetInterfaces(), type));
        }

        public ConcreteIdBinderGeneric<T> BindInterfacesAndSelfTo<T>()
        {
            return new ConcreteIdBinderGeneric<T>(this, AddBinding(typeof(T).GetInterfaces().Concat(new[] { typeof(T) }), typeof(T)));
        }

        public ConcreteIdBinderGeneric<object> BindInterfacesAndSelfTo(Type type)
        {
            return new ConcreteIdBinderGeneric<object>(this, AddBinding(type.GetInterfaces().Concat(new[] { type }), type));
        }

        public ConcreteIdBinderGeneric<TContract> BindInstance<TContract>(TContract instance)
        {
            return Bind<TContract>().FromInstance(instance);
        }

        /// <summary>Binds the signal once, so that every injection gets the same instance.</summary>
        public ConcreteIdBinderGeneric<TSignal> DeclareSignal<TSignal>()
        {
            return Bind<TSignal>().AsCached();
        }

        public bool HasBinding<TContract>()
        {
            return HasBinding(new InjectContext { Container = this, MemberType = typeof(TContract) });
        }

        public bool HasBinding(InjectContext context)
        {
            return Matches(context, true).Any();
        }

        public void Unbind<TContract>()
        {
            bindings.RemoveAll(b => b.Contracts.Contains(typeof(TContract)));
        }

        public void Rebind<TContract>()
        {
            Unbind<TContract>();
        }

        internal void QueueForInject(object instance)
        {
            // The container's own context (bound as Context) was injected by the parent container.
            if (instance != null && !ReferenceEquals(instance, OwnerContext) && !injected.Contains(instance)) injectQueue.Add(instance);
        }

        /// <summary>Injects the instances bound so far that have not been injected yet.</summary>
        public void FlushInjectQueue()
        {
            while (injectQueue.Count > 0)
            {
                var next = injectQueue[0];
                injectQueue.RemoveAt(0);
                if (!injected.Contains(next)) Inject(next);
            }
        }

        IEnumerable<Binding> Matches(InjectContext ctx, bool searchParents)
        {
            var local = bindings.Where(b => b.Contracts.Contains(ctx.MemberType) && Equals(b.Id, ctx.Identifier)
                && (b.Condition == null || b.Condition(ctx))).ToList();
            if (local.Count > 0 || !searchParents || parent == null || ctx.SourceType == InjectSources.Local) return local;
            return parent.Matches(ctx, true);
        }

        IEnumerable<KeyValuePair<DiContainer, Binding>> AllMatches(InjectContext ctx)
        {
            foreach (var b in bindings.Where(b => b.Contracts.Contains(ctx.MemberType) && Equals(b.Id, ctx.Identifier)
                && (b.Condition == null || b.Condition(ctx))))
            {
                yield return new KeyValuePair<DiContainer, Binding>(this, b);
            }
            if (parent != null && ctx.SourceType != InjectSources.Local)
            {
                foreach (var m in parent.AllMatches(ctx)) yield return m;
            }
        }

        internal object GetInstance(Binding b, InjectContext ctx)
        {
            if (b.HasCached) return b.Cached;
            var concrete = b.Concrete ?? ctx.MemberType;
            object singleton;
            if (b.Scope == BindScope.Single && b.Create == null && singletons.TryGetValue(concrete, out singleton))
            {
                b.Cached = singleton;
                b.HasCached = true;
                return singleton;
            }
            if (b.Creating)
            {
                throw new ZenjectException("Found circular dependency when creating type '" + concrete + "'"
                    + (ctx.ObjectType != null ? " while building object with type '" + ctx.ObjectType + "'" : ""));
            }
            // A new object is kept (for cached and single scopes) before its fields are injected, so
            // that fields, properties and [Inject] methods may point back at it, as in Zenject.
            Action<object> keep = o =>
            {
                if (b.Scope == BindScope.Transient) return;
                b.Cached = o;
                b.HasCached = true;
                if (b.Scope == BindScope.Single && b.Create == null) singletons[concrete] = o;
            };
            object instance;
            b.Creating = true;
            try
            {
                if (b.Create != null)
                {
                    b.Keep = keep;
                    instance = b.Create(ctx);
                    keep(instance);
                }
                else
                {
                    instance = Instantiate(concrete, b.Args, o => { b.Creating = b.Scope == BindScope.Transient; keep(o); });
                }
            }
            catch
            {
                // A failed creation leaves nothing behind, so a later resolve tries again.
                b.HasCached = false;
                b.Cached = null;
                if (b.Scope == BindScope.Single && b.Create == null) singletons.Remove(concrete);
                throw;
            }
            finally
            {
                b.Creating = false;
            }
            if (b.OnInstantiated != null) b.OnInstantiated(ctx, instance);
            return instance;
        }

        object ResolveContext(InjectContext ctx)
        {
            if (!Installing) FlushInjectQueue();
            var matches = Matches(ctx, ctx.SourceType != InjectSources.Local).ToList();
            if (matches.Count == 0)
            {
                if (ctx.Optional) return null;
                throw new ZenjectException("Unable to resolve '" + ctx.MemberType + (ctx.Identifier != null ? "' with ID '" + ctx.Identifier : "")
                    + "'" + (ctx.ObjectType != null ? " while building object with type '" + ctx.ObjectType + "'" : ""));
            }
            if (matches.Count > 1 && matches.Count(m => m.Condition != null) == 1)
            {
                // As in Zenject, a binding with a condition that holds (WhenInjectedInto, ...) wins
                // over the unconditional ones for the same contract.
                matches = matches.Where(m => m.Condition != null).ToList();
            }
            if (matches.Count > 1)
            {
                throw new ZenjectException("Found multiple matches when only one was expected for type '" + ctx.MemberType + "'"
                    + (ctx.ObjectType != null ? " while building object with type '" + ctx.ObjectType + "'" : ""));
            }
            var owner = this;
            while (!owner.bindings.Contains(matches[0])) owner = owner.parent;
            return owner.GetInstance(matches[0], ctx);
        }

        IList ResolveAllContext(InjectContext ctx)
        {
            if (!Installing) FlushInjectQueue();
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(ctx.MemberType));
            foreach (var m in AllMatches(ctx).ToList()) list.Add(m.Key.GetInstance(m.Value, ctx));
            return list;
        }

        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T));
        }

        public object Resolve(Type type)
        {
            return ResolveContext(new InjectContext { Container = this, MemberType = type });
        }

        public T ResolveId<T>(object id)
        {
            return (T)ResolveContext(new InjectContext { Container = this, MemberType = typeof(T), Identifier = id });
        }

        public T TryResolve<T>() where T : class
        {
            return (T)ResolveContext(new InjectContext { Container = this, MemberType = typeof(T), Optional = true });
        }

        public T TryResolveId<T>(object id) where T : class
        {
            return (T)ResolveContext(new InjectContext { Container = this, MemberType = typeof(T), Identifier = id, Optional = true });
        }

        public List<T> ResolveAll<T>()
        {
            return (List<T>)ResolveAllContext(new InjectContext { Container = this, MemberType = typeof(T) });
        }

        public IList ResolveAll(Type type)
        {
            return ResolveAllContext(new InjectContext { Container = this, MemberType = type });
        }

        internal List<T> ResolveAllLocal<T>()
        {
            return (List<T>)ResolveAllContext(new InjectContext { Container = this, MemberType = typeof(T), SourceType = InjectSources.Local });
        }

        /// <summary>Creates every binding marked NonLazy.</summary>
        public void ResolveRoots()
        {
            FlushInjectQueue();
            foreach (var b in bindings.Where(b => b.NonLazy).ToList())
            {
                GetInstance(b, new InjectContext { Container = this, MemberType = b.Contracts.FirstOrDefault() });
            }
        }

        public T Instantiate<T>()
        {
            return (T)Instantiate(typeof(T), new object[0]);
        }

        public T Instantiate<T>(IEnumerable<object> extraArgs)
        {
            return (T)Instantiate(typeof(T), extraArgs);
        }

        public object Instantiate(Type type)
        {
            return Instantiate(type, new object[0]);
        }

        public object Instantiate(Type type, IEnumerable<object> extraArgs)
        {
            return Instantiate(type, extraArgs, null);
        }

        /// <summary>Makes the object, tells onConstructed of it, then injects its members.</summary>
        object Instantiate(Type type, IEnumerable<object> extraArgs, Action<object> onConstructed)
        {
            if (typeof(Component).IsAssignableFrom(type))
            {
                throw new ZenjectException("Cannot instantiate the component '" + type + "' with new: bind it from a GameObject");
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var so = ScriptableObject.CreateInstance(type);
                if (onConstructed != null) onConstructed(so);
                Inject(so, extraArgs);
                return so;
            }
            var args = (extraArgs ?? new object[0]).ToList();
            var ctor = ChooseConstructor(type);
            object instance;
            if (ctor == null)
            {
                instance = Activator.CreateInstance(type, true);
            }
            else
            {
                var values = ctor.GetParameters().Select(p => ResolveMember(type, null, p.ParameterType, p.Name,
                    (InjectAttribute)p.GetCustomAttributes(typeof(InjectAttribute), true).FirstOrDefault(), p.IsOptional, args)).ToArray();
                for (int i = 0; i < values.Length; i++)
                {
                    var p = ctor.GetParameters()[i];
                    if (values[i] == null && p.IsOptional && p.HasDefaultValue) values[i] = p.DefaultValue;
                }
                try
                {
                    instance = ctor.Invoke(values);
                }
                catch (TargetInvocationException e)
                {
                    throw new ZenjectException("Error occurred while instantiating object of type '" + type.Name + "'", e.InnerException);
                }
            }
            if (onConstructed != null) onConstructed(instance);
            Inject(instance, args);
            return instance;
        }

        static ConstructorInfo ChooseConstructor(Type type)
        {
            var ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var marked = ctors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), true));
            if (marked != null) return marked;
            var publics = ctors.Where(c => c.IsPublic).ToList();
            if (publics.Count == 1) return publics[0];
            if (publics.Count > 1) return publics.OrderBy(c => c.GetParameters().Length).First();
            return ctors.OrderBy(c => c.GetParameters().Length).FirstOrDefault();
        }

        object ResolveMember(Type objectType, object instance, Type memberType, string memberName, InjectAttribute attr, bool optional, List<object> args)
        {
            for (int i = 0; i < args.Count; i++)
            {
                var typed = args[i] as TypedArg;
                bool fits = typed != null ? memberType.IsAssignableFrom(typed.Type) : args[i] != null && memberType.IsInstanceOfType(args[i]);
                if (fits && (attr == null || attr.Id == null))
                {
                    var arg = typed != null ? typed.Value : args[i];
                    args.RemoveAt(i);
                    return arg;
                }
            }
            var ctx = new InjectContext
            {
                Container = this,
                ObjectType = objectType,
                ObjectInstance = instance,
                MemberType = memberType,
                MemberName = memberName,
                Identifier = attr == null ? null : attr.Id,
                Optional = optional || (attr != null && attr.Optional),
                SourceType = attr == null ? InjectSources.Any : attr.Source
            };
            var elementType = ListElementType(memberType);
            if (elementType != null)
            {
                ctx.MemberType = elementType;
                var all = ResolveAllContext(ctx);
                if (memberType.IsArray)
                {
                    var array = Array.CreateInstance(elementType, all.Count);
                    all.CopyTo(array, 0);
                    return array;
                }
                return all;
            }
            return ResolveContext(ctx);
        }

        static Type ListElementType(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            if (!t.IsGenericType) return null;
            var def = t.GetGenericTypeDefinition();
            if (def == typeof(List<>) || def == typeof(IList<>) || def == typeof(IEnumerable<>) || def == typeof(IReadOnlyList<>)) return t.GetGenericArguments()[0];
            return null;
        }

        public void Inject(object injectable)
        {
            Inject(injectable, new object[0]);
        }

        public void Inject(object injectable, IEnumerable<object> extraArgs)
        {
            if (injectable == null) return;
            injected.Add(injectable);
            injectQueue.RemoveAll(o => ReferenceEquals(o, injectable));
            var args = (extraArgs ?? new object[0]).ToList();
            var type = injectable.GetType();
            var hierarchy = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType) hierarchy.Insert(0, t);
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (var t in hierarchy)
            {
                foreach (var f in t.GetFields(flags))
                {
                    var attr = (InjectAttribute)f.GetCustomAttributes(typeof(InjectAttribute), true).FirstOrDefault();
                    if (attr == null) continue;
                    var value = ResolveMember(type, injectable, f.FieldType, f.Name, attr, attr.Optional, args);
                    if (value != null || !attr.Optional) f.SetValue(injectable, value);
                }
                foreach (var p in t.GetProperties(flags))
                {
                    var attr = (InjectAttribute)p.GetCustomAttributes(typeof(InjectAttribute), true).FirstOrDefault();
                    if (attr == null) continue;
                    var value = ResolveMember(type, injectable, p.PropertyType, p.Name, attr, attr.Optional, args);
                    if (value == null && attr.Optional) continue;
                    if (p.CanWrite)
                    {
                        p.SetValue(injectable, value, null);
                    }
                    else
                    {
                        // A get-only auto-property is filled through its backing field, as Zenject does.
                        var backing = t.GetField("<" + p.Name + ">k__BackingField", flags);
                        if (backing == null) throw new ZenjectException("Cannot inject the get-only property '" + t.Name + "." + p.Name + "'");
                        backing.SetValue(injectable, value);
                    }
                }
            }
            foreach (var t in hierarchy)
            {
                foreach (var m in t.GetMethods(flags).Where(m => m.IsDefined(typeof(InjectAttribute), true)))
                {
                    var values = m.GetParameters().Select(p => ResolveMember(type, injectable, p.ParameterType, p.Name,
                        (InjectAttribute)p.GetCustomAttributes(typeof(InjectAttribute), true).FirstOrDefault(), p.IsOptional, args)).ToArray();
                    try
                    {
                        m.Invoke(injectable, values);
                    }
                    catch (TargetInvocationException e)
                    {
                        throw new ZenjectException("Error occurred while injecting into '" + type.Name + "." + m.Name + "'", e.InnerException);
                    }
                }
            }
        }

        /// <summary>Injects every MonoBehaviour on the object and below it.</summary>
        public void InjectGameObject(GameObject gameObject)
        {
            InjectGameObject(gameObject, null);
        }

        void InjectGameObject(GameObject gameObject, object alreadyInjected)
        {
            foreach (var mb in gameObject.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (ReferenceEquals(mb, alreadyInjected)) continue;
                if (mb == OwnerContext || (mb is Context && !(mb is GameObjectContext))) continue;
                // An object belongs to the nearest GameObjectContext above it (a context, to the one above
                // itself), which injects it, as in Zenject; nested contexts are injected by their parent context.
                var above = mb is GameObjectContext ? mb.transform.parent : mb.transform;
                var boundary = above != null ? above.GetComponentInParent<GameObjectContext>() : null;
                if (boundary != null && boundary != OwnerContext) continue;
                Inject(mb);
            }
        }

        public T InstantiateComponent<T>(GameObject gameObject) where T : Component
        {
            return (T)InstantiateComponent(typeof(T), gameObject, new object[0]);
        }

        public T InstantiateComponent<T>(GameObject gameObject, IEnumerable<object> extraArgs) where T : Component
        {
            return (T)InstantiateComponent(typeof(T), gameObject, extraArgs);
        }

        public Component InstantiateComponent(Type type, GameObject gameObject, IEnumerable<object> extraArgs)
        {
            bool wasActive = gameObject.activeSelf;
            if (wasActive) gameObject.SetActive(false);
            var c = gameObject.AddComponent(type);
            Inject(c, extraArgs);
            if (wasActive) gameObject.SetActive(true);
            return c;
        }

        public T InstantiateComponentOnNewGameObject<T>() where T : Component
        {
            return InstantiateComponent<T>(CreateEmptyGameObject(typeof(T).Name));
        }

        public T InstantiateComponentOnNewGameObject<T>(string name) where T : Component
        {
            return InstantiateComponent<T>(CreateEmptyGameObject(name));
        }

        public GameObject InstantiatePrefab(Object prefab)
        {
            return InstantiatePrefab(prefab, DefaultParent);
        }

        public GameObject InstantiatePrefab(Object prefab, Transform parentTransform)
        {
            return InstantiatePrefab(prefab, parentTransform, null);
        }

        /// <summary>Hands the copy on before its objects are injected, so that they may point back at it.</summary>
        internal GameObject InstantiatePrefab(Object prefab, Transform parentTransform, Action<GameObject> beforeInject)
        {
            bool wasActive;
            var copy = CloneInactive(prefab, parentTransform, out wasActive);
            if (beforeInject != null) beforeInject(copy);
            InjectGameObject(copy);
            copy.SetActive(wasActive);
            return copy;
        }

        /// <summary>Copies a prefab while it is inactive, so that its objects are injected before Awake.</summary>
        static GameObject CloneInactive(Object prefab, Transform parentTransform, out bool wasActive)
        {
            if (prefab == null) throw new ZenjectException("Received a null prefab to instantiate (is the installer's prefab field set?)");
            var source = prefab as GameObject ?? ((Component)prefab).gameObject;
            wasActive = source.activeSelf;
            source.SetActive(false);
            var copy = Object.Instantiate(source, parentTransform);
            source.SetActive(wasActive);
            copy.name = source.name;
            return copy;
        }

        public T InstantiatePrefabForComponent<T>(Object prefab)
        {
            return InstantiatePrefab(prefab).GetComponentInChildren<T>(true);
        }

        public T InstantiatePrefabForComponent<T>(Object prefab, Transform parentTransform)
        {
            return InstantiatePrefab(prefab, parentTransform).GetComponentInChildren<T>(true);
        }

        public T InstantiatePrefabForComponent<T>(Object prefab, IEnumerable<object> extraArgs)
        {
            return InstantiatePrefabForComponent<T>(prefab, DefaultParent, extraArgs);
        }

        public T InstantiatePrefabForComponent<T>(Object prefab, Transform parentTransform, IEnumerable<object> extraArgs)
        {
            bool wasActive;
            var copy = CloneInactive(prefab, parentTransform, out wasActive);
            var target = copy.GetComponentInChildren<T>(true);
            var component = target as Component;
            var boundary = component != null ? component.GetComponentInParent<GameObjectContext>() : null;
            if (boundary != null && boundary != OwnerContext)
            {
                // A component under a GameObjectContext of the prefab is injected by that context, as in Zenject.
                InjectGameObject(copy);
            }
            else
            {
                Inject(target, extraArgs);
                InjectGameObject(copy, target);
            }
            copy.SetActive(wasActive);
            return target;
        }

        public T InstantiatePrefabResourceForComponent<T>(string resourcePath)
        {
            return InstantiatePrefabForComponent<T>(Resources.Load<GameObject>(resourcePath));
        }

        public GameObject CreateEmptyGameObject(string name)
        {
            var go = new GameObject(name);
            if (DefaultParent != null) go.transform.SetParent(DefaultParent, false);
            return go;
        }
    }
}
