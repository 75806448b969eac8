/*
 * Reads named members and child lists from arbitrary objects for a query layer, with handlers that
 * can be swapped per type. Callers get a type's handler from Interpreters.Get and then call Attr
 * or Children on it. The registry is one static dictionary shared by all callers, and every
 * unregistered type gets the same reflection-based default.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace cydarel.gql
{
  public class Interpreter
  {
    public virtual object Attr(object obj, string name) { return null; }
    public virtual Child[] Children(object obj) { return null; }

    public class Child
    {
      public string Name;
      public object Value;
      public Child(string name, object value) { Name = name; Value = value; }
    }
  }

  public static class Interpreters
  {
    private static Interpreter mDefault = new InterpreterDefault();
    private static Dictionary<Type, Interpreter> mInterpreters = new Dictionary<Type, Interpreter>();

    public static void Add(Type type, Interpreter interpreter) { mInterpreters[type] = interpreter; }
    public static void Remove(Type type) { mInterpreters.Remove(type); }

    /// <summary>
    /// Lookup is by exact type, so a handler registered for a base class or interface is not used
    /// for derived types; those get the default.
    /// </summary>
    public static Interpreter Get(Type type)
    {
      if (!mInterpreters.ContainsKey(type))
        return mDefault;
      return mInterpreters[type];
    }
  }

  public class InterpreterDefault : Interpreter
  {
    /// <summary>
    /// Fields are checked before properties. obj must not be null because GetType is called on it,
    /// and a name that matches nothing yields null rather than throwing.
    /// </summary>
    public override object Attr(object obj, string name)
    {
      Type t = obj.GetType();
      FieldInfo fi = t.GetField(name);
      if (fi != null)
      {
        if (fi.IsPrivate) return null;
        return fi.GetValue(obj);
      }
      PropertyInfo pi = t.GetProperty(name);
      if (pi != null)
      {
        if (!pi.CanRead) return null;
        return pi.GetValue(obj, null);
      }
      return null;
    }

    /// <summary>
    /// A dictionary gives one child per entry, named by key.ToString(). Any other enumerable gives
    /// unnamed children in iteration order, and anything else gives null rather than an empty
    /// array.
    /// </summary>
    public override Child[] Children(object obj)
    {
      IDictionary dict = obj as IDictionary;
      if (dict != null)
      {
        Child[] children = new Child[dict.Count];
        int i = 0;
        foreach (object key in dict.Keys)
          children[i++] = new Child(key.ToString(), dict[key]);
        return children;
      }

      Type t = obj.GetType();
      if (typeof(IEnumerable).IsAssignableFrom(t))
      {
        List<Child> children = new List<Child>();
        foreach (object child in obj as IEnumerable)
          children.Add(new Child(null, child));
        return children.ToArray();
      }

      if (t.IsArray)
      {
        List<Child> children = new List<Child>();
        foreach (object child in obj as object[])
          children.Add(new Child(null, child));
        return children.ToArray();
      }
      return null;
    }
  }
}
