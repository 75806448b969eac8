// Stand-in for the SRDebugger plug-in's runtime: its service manager (services made on first
// request or registered by their constructors), the debug service that shows the options panel,
// the console service that keeps the log, the settings asset and its MonoBehaviour base. The
// panel is a canvas holding one button per action of the project's SROptions (its public
// parameterless methods, grouped by category) and one text per readable option; a button runs
// its action on SROptions.Current, as the real panel's buttons do.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using SRDebugger.Internal;
using SRDebugger.Services;
using SRF.Service;
using UnityEngine;
using UnityEngine.UI;

namespace SRF
{
    /// <summary>A MonoBehaviour whose Awake and Start subclasses extend, with its game object and transform kept.</summary>
    public abstract class SRMonoBehaviourEx : MonoBehaviour
    {
        public GameObject CachedGameObject { get { return gameObject; } }
        public Transform CachedTransform { get { return transform; } }

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
        }
    }
}

namespace SRF.Service
{
    public static class SRServiceManager
    {
        static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        /// <summary>The service registered for T; one of the debugger's own services is made on first request.</summary>
        public static T GetService<T>() where T : class
        {
            object service;
            if (services.TryGetValue(typeof(T), out service)) return (T)service;
            if (typeof(T) == typeof(IDebugService)) return (T)(object)new SRDebugger.Services.Implementation.DebugServiceImpl();
            if (typeof(T) == typeof(IConsoleService)) return (T)(object)new SRDebugger.Services.Implementation.StandardConsoleService();
            return null;
        }

        public static bool HasService<T>() where T : class
        {
            return services.ContainsKey(typeof(T));
        }

        public static void RegisterService<T>(object service) where T : class
        {
            services[typeof(T)] = service;
        }

        public static void UnRegisterService<T>() where T : class
        {
            services.Remove(typeof(T));
        }
    }
}

namespace SRDebugger
{
    public delegate void VisibilityChangedDelegate(bool isVisible);

    /// <summary>The debugger's settings asset (Resources "SRDebugger/Settings"); enabled unless the asset says otherwise.</summary>
    public class Settings : ScriptableObject
    {
        [SerializeField] bool _isEnabled = true;

        static Settings instance;

        public static Settings Instance
        {
            get
            {
                if (instance == null) instance = Resources.Load<Settings>("SRDebugger/Settings") ?? CreateInstance<Settings>();
                return instance;
            }
        }

        public bool IsEnabled { get { return _isEnabled; } }
    }
}

namespace SRDebugger.Internal
{
    /// <summary>One option of SROptions as the panel shows it: an action (method) or a value (property).</summary>
    public class OptionDefinition
    {
        public string Name;
        public string Category;
        public MethodInfo Method;
        public PropertyInfo Property;

        /// <summary>SROptions' public parameterless methods and readable properties, by category.</summary>
        public static List<OptionDefinition> FromOptions(Type optionsType)
        {
            var options = new List<OptionDefinition>();
            foreach (var member in optionsType.GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                var method = member as MethodInfo;
                var property = member as PropertyInfo;
                if (method != null && (method.IsSpecialName || method.GetParameters().Length > 0 || method.ReturnType != typeof(void))) continue;
                if (method == null && (property == null || !property.CanRead)) continue;
                var category = member.GetCustomAttributes(typeof(CategoryAttribute), true).OfType<CategoryAttribute>().FirstOrDefault();
                options.Add(new OptionDefinition
                {
                    Name = member.Name,
                    Category = category != null ? category.Category : "Default",
                    Method = method,
                    Property = property
                });
            }
            return options;
        }
    }
}

namespace SRDebugger.Services
{
    public interface IDebugService
    {
        bool IsDebugPanelVisible { get; }
        void ShowDebugPanel();
        void HideDebugPanel();
        event VisibilityChangedDelegate PanelVisibilityChanged;
        RectTransform EnableWorldSpaceMode();
    }

    public interface IConsoleService
    {
        IList<string> Entries { get; }
    }
}

namespace SRDebugger.Services.Implementation
{
    /// <summary>Keeps every message logged since it was made.</summary>
    public class StandardConsoleService : IConsoleService
    {
        readonly List<string> entries = new List<string>();

        public StandardConsoleService()
        {
            Application.logMessageReceived += (condition, stackTrace, type) => entries.Add(type + ": " + condition);
            SRServiceManager.RegisterService<IConsoleService>(this);
        }

        public IList<string> Entries { get { return entries; } }
    }

    /// <summary>The PIN entry screen's component (never shown: no PIN is set).</summary>
    public class PinEntryServiceImpl : MonoBehaviour
    {
    }

    public class DebugServiceImpl : IDebugService
    {
        GameObject panel;

        public DebugServiceImpl()
        {
            SRServiceManager.RegisterService<IDebugService>(this);
        }

        public bool IsDebugPanelVisible { get { return panel != null && panel.activeSelf; } }

        public event VisibilityChangedDelegate PanelVisibilityChanged;

        /// <summary>Builds the panel (once) and shows it; the panel reports itself visible when it starts, on the next frame.</summary>
        public void ShowDebugPanel()
        {
            if (panel == null) panel = BuildPanel();
            panel.SetActive(true);
        }

        public void HideDebugPanel()
        {
            if (panel == null || !panel.activeSelf) return;
            panel.SetActive(false);
            OnVisibilityChanged(false);
        }

        /// <summary>Turns the panel into a world-space canvas and gives its root.</summary>
        public RectTransform EnableWorldSpaceMode()
        {
            if (panel == null) panel = BuildPanel();
            panel.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
            return panel.GetComponent<RectTransform>();
        }

        internal void OnVisibilityChanged(bool visible)
        {
            var handler = PanelVisibilityChanged;
            if (handler != null) handler(visible);
        }

        GameObject BuildPanel()
        {
            var root = new GameObject("SRDebugger");
            root.SetActive(false);
            UnityEngine.Object.DontDestroyOnLoad(root);
            root.AddComponent<RectTransform>();
            root.AddComponent<Canvas>();
            root.AddComponent<GraphicRaycaster>();
            root.AddComponent<DebugPanelRoot>().service = this;
            // The project's own SROptions class (in the app's assembly) and its one instance.
            var optionsType = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("SROptions")).First(t => t != null);
            var options = optionsType.GetProperty("Current", BindingFlags.Public | BindingFlags.Static).GetValue(null, null);
            foreach (var group in OptionDefinition.FromOptions(optionsType).GroupBy(o => o.Category))
            {
                var category = new GameObject(group.Key);
                category.transform.SetParent(root.transform, false);
                foreach (var option in group)
                {
                    var item = new GameObject(option.Name);
                    item.transform.SetParent(category.transform, false);
                    if (option.Method != null)
                    {
                        var method = option.Method;
                        item.AddComponent<Button>().onClick.AddListener(() => method.Invoke(options, null));
                    }
                    else
                    {
                        var value = item.AddComponent<OptionValueText>();
                        value.property = option.Property;
                        value.options = options;
                    }
                }
            }
            return root;
        }
    }

    /// <summary>The panel's root: reports the panel visible once it has started.</summary>
    public class DebugPanelRoot : MonoBehaviour
    {
        internal DebugServiceImpl service;

        void OnEnable()
        {
            if (service != null) StartCoroutine(ReportVisible());
        }

        System.Collections.IEnumerator ReportVisible()
        {
            yield return null;
            service.OnVisibilityChanged(true);
        }
    }

    /// <summary>Shows an option's current value while the panel is open.</summary>
    public class OptionValueText : MonoBehaviour
    {
        internal PropertyInfo property;
        internal object options;

        void Update()
        {
            var text = GetComponent<Text>() ?? gameObject.AddComponent<Text>();
            object value;
            try { value = property.GetValue(options, null); }
            catch (Exception) { value = null; }
            text.text = property.Name + ": " + value;
        }
    }
}
