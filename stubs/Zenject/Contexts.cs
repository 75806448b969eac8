// Stand-ins for Zenject's contexts. A context builds its container from its installers, injects
// the objects it holds, creates the NonLazy bindings, then on Start initializes every local
// IInitializable, ticks ITickable/ILateTickable each frame and disposes IDisposable on destroy.
// The project and GameObject contexts place the objects their container makes under themselves.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenject
{
    public abstract class Context : MonoBehaviour
    {
        [SerializeField] List<ScriptableObjectInstaller> _scriptableObjectInstallers = new List<ScriptableObjectInstaller>();
        [SerializeField] List<MonoInstaller> _monoInstallers = new List<MonoInstaller>();
        [NonSerialized] List<ITickable> tickables = new List<ITickable>();
        [NonSerialized] List<ILateTickable> lateTickables = new List<ILateTickable>();
        [NonSerialized] List<IDisposable> disposables = new List<IDisposable>();
        [NonSerialized] bool initialized;

        public DiContainer Container { get; protected set; }

        public IEnumerable<MonoInstaller> Installers
        {
            get { return _monoInstallers; }
            set { _monoInstallers = value.ToList(); }
        }

        public IEnumerable<ScriptableObjectInstaller> ScriptableObjectInstallers
        {
            get { return _scriptableObjectInstallers; }
            set { _scriptableObjectInstallers = value.ToList(); }
        }

        protected abstract DiContainer ParentContainer();

        protected abstract IEnumerable<GameObject> InjectableRoots();

        /// <summary>Where the container puts the prefab copies and new objects it makes (null: the scene's root).</summary>
        protected virtual Transform DefaultParentTransform
        {
            get { return null; }
        }

        protected void Install()
        {
            Container = new DiContainer(ParentContainer()) { OwnerContext = this, DefaultParent = DefaultParentTransform };
            Container.Bind<Context>().FromInstance(this);
            Container.Installing = true;
            foreach (var installer in _scriptableObjectInstallers)
            {
                ModestTree.Assert.IsNotNull(installer, "Found null installer in '{0}'", GetType());
                Container.Inject(installer);
                installer.InstallBindings();
            }
            foreach (var installer in _monoInstallers)
            {
                ModestTree.Assert.IsNotNull(installer, "Found null installer in '{0}'", GetType());
                Container.Inject(installer);
                if (installer.IsEnabled) installer.InstallBindings();
            }
            ZenjectBinding.InstallAll(this, InjectableRoots().ToList());
            Container.Installing = false;
            foreach (var root in InjectableRoots().ToList()) Container.InjectGameObject(root);
            Container.ResolveRoots();
        }

        protected void InitializeKernel()
        {
            if (initialized || Container == null) return;
            initialized = true;
            foreach (var i in Container.ResolveAllLocal<IInitializable>()) i.Initialize();
            tickables = Container.ResolveAllLocal<ITickable>();
            lateTickables = Container.ResolveAllLocal<ILateTickable>();
            disposables = Container.ResolveAllLocal<IDisposable>();
        }

        protected virtual void Update()
        {
            foreach (var t in tickables.ToList()) t.Tick();
        }

        protected virtual void LateUpdate()
        {
            foreach (var t in lateTickables.ToList()) t.LateTick();
        }

        protected virtual void OnDestroy()
        {
            foreach (var d in disposables.AsEnumerable().Reverse().ToList())
            {
                try
                {
                    d.Dispose();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            disposables.Clear();
            tickables.Clear();
            lateTickables.Clear();
        }
    }

    [DefaultExecutionOrder(-9999)]
    public class SceneContext : Context
    {
        public bool autoRun = true;
        [NonSerialized] bool hasRun;

        public static Action<DiContainer> ExtraBindingsInstallMethod;

        protected override DiContainer ParentContainer()
        {
            return ProjectContext.HasInstance ? ProjectContext.Instance.Container : null;
        }

        protected override IEnumerable<GameObject> InjectableRoots()
        {
            return gameObject.scene.GetRootGameObjects();
        }

        void Awake()
        {
            if (autoRun) Run();
        }

        public void Run()
        {
            if (hasRun) return;
            hasRun = true;
            Install();
            var extra = ExtraBindingsInstallMethod;
            if (extra != null) extra(Container);
        }

        void Start()
        {
            InitializeKernel();
        }
    }

    [DefaultExecutionOrder(-10000)]
    public class ProjectContext : Context
    {
        static ProjectContext instance;

        public static bool HasInstance
        {
            get { return instance != null; }
        }

        public static ProjectContext Instance
        {
            get
            {
                if (instance == null) throw new ZenjectException("No ProjectContext has been built");
                return instance;
            }
        }

        protected override DiContainer ParentContainer()
        {
            return null;
        }

        /// <summary>Objects the project container makes live under it, so they outlive scene loads.</summary>
        protected override Transform DefaultParentTransform
        {
            get { return transform; }
        }

        protected override IEnumerable<GameObject> InjectableRoots()
        {
            return new[] { gameObject };
        }

        void Awake()
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            Install();
            InitializeKernel();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (instance == this) instance = null;
        }
    }

    [DefaultExecutionOrder(-9998)]
    public class GameObjectContext : Context
    {
        [Inject] DiContainer parentContainer = null;

        protected override DiContainer ParentContainer()
        {
            return parentContainer;
        }

        protected override Transform DefaultParentTransform
        {
            get { return transform; }
        }

        protected override IEnumerable<GameObject> InjectableRoots()
        {
            return new[] { gameObject };
        }

        [Inject]
        void Construct()
        {
            Install();
        }

        void Start()
        {
            InitializeKernel();
        }
    }
}
