/*
 * Extension methods that pick one random element from a list or an array by delegating to
 * Random.G.GetOne.
 */
using System.Collections.Generic;

namespace Amulet.Collections {
    public static class CollectionsExtensions {
        public static T GetOneRandom<T>(this List<T> list) => Random.G.GetOne<T>(list);
        public static T GetOneRandom<T>(this System.Array array) => Random.G.GetOne<T>(array);
    }
}
