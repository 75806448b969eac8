// Stand-in for Zenject's ZenjectBinding component: binds the components it lists, as they are, into the
// context that owns it (the one set, else the nearest context above it, else the context installing),
// as the type itself or also as its interfaces, optionally with an identifier.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenject
{
    public class ZenjectBinding : MonoBehaviour
    {
        public enum BindTypes
        {
            Self,
            AllInterfaces,
            AllInterfacesAndSelf,
            BaseType
        }

        [SerializeField] Component[] _components = new Component[0];
        [SerializeField] string _identifier = string.Empty;
        [SerializeField] Context _context;
        [SerializeField] BindTypes _bindType = BindTypes.Self;

        public Component[] Components { get { return _components; } set { _components = value; } }
        public string Identifier { get { return _identifier; } set { _identifier = value; } }
        public Context Context { get { return _context; } set { _context = value; } }
        public BindTypes BindType { get { return _bindType; } set { _bindType = value; } }

        /// <summary>Binds every ZenjectBinding under the roots that belongs to this context.</summary>
        internal static void InstallAll(Context context, IEnumerable<GameObject> roots)
        {
            foreach (var binding in roots.SelectMany(root => root.GetComponentsInChildren<ZenjectBinding>(true)))
            {
                if (binding.OwnerOr(context) == context) binding.Install(context.Container);
            }
        }

        Context OwnerOr(Context installing)
        {
            if (_context != null) return _context;
            for (var t = transform; t != null; t = t.parent)
            {
                var owner = t.GetComponent<Context>();
                if (owner != null) return owner;
            }
            return installing;
        }

        void Install(DiContainer container)
        {
            foreach (var component in _components.Where(c => c != null))
            {
                var type = component.GetType();
                IEnumerable<Type> contracts;
                switch (_bindType)
                {
                    case BindTypes.AllInterfaces: contracts = type.GetInterfaces(); break;
                    case BindTypes.AllInterfacesAndSelf: contracts = type.GetInterfaces().Concat(new[] { type }); break;
                    case BindTypes.BaseType: contracts = new[] { type.BaseType }; break;
                    default: contracts = new[] { type }; break;
                }
                var binder = container.Bind(contracts.ToArray());
                if (!string.IsNullOrEmpty(_identifier)) binder.WithId(_identifier);
                binder.FromInstance(component);
            }
        }
    }
}
