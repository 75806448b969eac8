/*
 * Gathers the components of a type that a component's children hold (not the component's own
 * object), as the broadcasting components cache the targets they pass their calls on to.
 */
using System.Linq;
using UnityEngine;

namespace TaldeVik
{
    public static class ComponentExtensions
    {
        public static void CacheChildren<T>(this Component component, out T[] children)
        {
            children = component.GetComponentsInChildren<T>(true)
                .Where(child => ((Component)(object)child).gameObject != component.gameObject)
                .ToArray();
        }
    }
}
