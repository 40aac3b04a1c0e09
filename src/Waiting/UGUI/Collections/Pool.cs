/*
 * Simple object pool: Get hands out a recycled element or a new one, Recycle takes it back. The
 * optional callbacks run on every element handed out and on every element taken back.
 */
using System;
using System.Collections.Generic;

namespace Waiting.UGUI.Collections
{
    internal class Pool<T> where T : new()
    {
        private readonly Stack<T> _stack = new Stack<T>();
        private readonly Action<T> _onGet;
        private readonly Action<T> _onRecycle;

        /// <summary>
        /// Either callback may be null.
        /// </summary>
        public Pool(Action<T> onGet, Action<T> onRecycle)
        {
            _onGet = onGet;
            _onRecycle = onRecycle;
        }

        public T Get()
        {
            T element = _stack.Count > 0 ? _stack.Pop() : new T();
            _onGet?.Invoke(element);
            return element;
        }

        /// <summary>
        /// Null and elements already in the pool are ignored, so one element is never handed out
        /// twice.
        /// </summary>
        public void Recycle(T element)
        {
            if (element == null || _stack.Contains(element))
            {
                return;
            }

            _onRecycle?.Invoke(element);
            _stack.Push(element);
        }
    }
}
