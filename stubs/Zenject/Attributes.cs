// Stand-ins for Zenject's injection attributes and lifecycle interfaces, and ModestTree's Assert and IsEmpty.
using System;

namespace Zenject
{
    public enum InjectSources
    {
        Any,
        Local,
        Parent,
        AnyParent
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Parameter)]
    public class InjectAttribute : Attribute
    {
        public object Id { get; set; }
        public bool Optional { get; set; }
        public InjectSources Source { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter)]
    public class InjectOptionalAttribute : InjectAttribute
    {
        public InjectOptionalAttribute()
        {
            Optional = true;
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter)]
    public class InjectLocalAttribute : InjectAttribute
    {
        public InjectLocalAttribute()
        {
            Source = InjectSources.Local;
        }
    }

    public interface IInitializable
    {
        void Initialize();
    }

    public interface ITickable
    {
        void Tick();
    }

    public interface ILateTickable
    {
        void LateTick();
    }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message)
        {
        }

        public ZenjectException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    /// <summary>What is being injected and where: handed to conditions and FromMethod.</summary>
    public class InjectContext
    {
        public DiContainer Container { get; set; }
        public Type ObjectType { get; set; }
        public object ObjectInstance { get; set; }
        public Type MemberType { get; set; }
        public string MemberName { get; set; }
        public object Identifier { get; set; }
        public bool Optional { get; set; }
        public InjectSources SourceType { get; set; }
    }
}

namespace ModestTree
{
    public static class LinqExtensions
    {
        public static bool IsEmpty<T>(this System.Collections.Generic.IEnumerable<T> source)
        {
            using (var e = source.GetEnumerator()) return !e.MoveNext();
        }
    }

    public static class Assert
    {
        static string Format(string message, object[] args)
        {
            return args == null || args.Length == 0 ? message : string.Format(message, args);
        }

        public static void That(bool condition)
        {
            if (!condition) throw new Zenject.ZenjectException("Assert hit!");
        }

        public static void That(bool condition, string message, params object[] args)
        {
            if (!condition) throw new Zenject.ZenjectException("Assert hit! " + Format(message, args));
        }

        public static void IsNotNull(object value)
        {
            IsNotNull(value, "Unexpected null value");
        }

        public static void IsNotNull(object value, string message, params object[] args)
        {
            if (value == null || (value is UnityEngine.Object && !(UnityEngine.Object)value))
            {
                throw new Zenject.ZenjectException("Assert hit! " + Format(message, args));
            }
        }

        public static void IsNull(object value)
        {
            if (value != null) throw new Zenject.ZenjectException("Assert hit! Expected null");
        }
    }
}
