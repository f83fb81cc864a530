/*
 * Hands out reusable List instances from static pools: ComponentListPool for List<Component> and
 * ListPool<T> for any element type. Each wraps one shared ObjectPool whose release callback
 * empties the list. A list taken with Get therefore starts empty, and it should go back through
 * Release once the caller is done with it.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public static class ComponentListPool {
        private static readonly ObjectPool<List<Component>> s_ComponentListPool = new ObjectPool<List<Component>>(null, l => l.Clear());

        public static List<Component> Get () {
            return ComponentListPool.s_ComponentListPool.Get();
        }

        public static void Release (List<Component> toRelease) {
            ComponentListPool.s_ComponentListPool.Release(toRelease);
        }
    }

    public static class ListPool<T> {
        // Object pool to avoid allocations.
        private static readonly ObjectPool<List<T>> s_ListPool = new ObjectPool<List<T>>(null, l => l.Clear());

        public static List<T> Get () {
            return ListPool<T>.s_ListPool.Get();
        }

        public static void Release (List<T> toRelease) {
            ListPool<T>.s_ListPool.Release(toRelease);
        }
    }
}
