/*
 * How the query layer reads the scene: a game object's children are its child objects, named by
 * their names, and its attributes are its components, named by their class names, then its own
 * members.
 */
using System.Linq;
using cydarel.gql;
using UnityEngine;

namespace cydarel.unium
{
    public class GameObjectInterpreter : Interpreter
    {
        public override object Attr(object obj, string name)
        {
            var go = (GameObject)obj;
            var component = go.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == name);
            if (component != null) return component;
            return Interpreters.Get(typeof(object)).Attr(obj, name);
        }

        public override Child[] Children(object obj)
        {
            var transform = ((GameObject)obj).transform;
            var children = new Child[transform.childCount];
            for (int i = 0; i < children.Length; i++)
            {
                var child = transform.GetChild(i).gameObject;
                children[i] = new Child(child.name, child);
            }
            return children;
        }
    }
}
