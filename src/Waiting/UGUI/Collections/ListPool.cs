/*
 * Static per-type pool that hands out and takes back List<T> instances.
 */
using System.Collections.Generic;

namespace Waiting.UGUI.Collections
{
    internal static class ListPool<T>
    {
        /// <summary>
        /// Each T gets its own static pool; the lambda empties a list with Clear.
        /// </summary>
        static readonly Pool<List<T>> _listPool = new Pool<List<T>>(
            null,
            (l) => { l.Clear(); }
        );

        public static List<T> Get()
        {
            return _listPool.Get();
        }

        public static void Recycle(List<T> element)
        {
            _listPool.Recycle(element);
        }
    }
}
