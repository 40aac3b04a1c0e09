/*
 * Pool of reusable instances of a class. It creates a first batch up front; Allocate hands out an
 * idle instance, or a new one when none is left, and Release takes one back, keeping at most the
 * capacity idle and letting the rest go. Callers reset the instances themselves (see
 * MessageListener).
 */
using System.Collections.Generic;

/// <summary>
/// 对象池
/// </summary>
/// <typeparam name="T"></typeparam>
public class ObjectPool<T> where T : class, new()
{
    private readonly Stack<T> _pool;
    private readonly int _capacity;

    /// <summary>
    /// capacity是池中最多保存的空闲对象数量，preAllocateCount是预先创建的对象数量
    /// </summary>
    public ObjectPool(int capacity, int preAllocateCount)
    {
        _capacity = capacity;
        _pool = new Stack<T>(capacity > 0 ? capacity : 0);

        for (var i = 0; i < preAllocateCount && i < capacity; i++)
        {
            _pool.Push(new T());
        }
    }

    /// <summary>
    /// 取出一个对象，池空了就新建
    /// </summary>
    public T Allocate()
    {
        return _pool.Count > 0 ? _pool.Pop() : new T();
    }

    /// <summary>
    /// 回收对象。Null, an instance already in the pool, or one beyond the capacity is not kept.
    /// </summary>
    public void Release(T obj)
    {
        if (obj == null || _pool.Count >= _capacity || _pool.Contains(obj))
        {
            return;
        }

        _pool.Push(obj);
    }
}
