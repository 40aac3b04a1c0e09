/*
 * Iteration helpers that avoid foreach over generic collections, whose enumerator interfaces some
 * AOT platforms fail to generate. The loaders walk their cache dictionaries through them.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// AOT安全的遍历方法
/// </summary>
public static class AOTSafe
{
    /// <summary>
    /// 遍历字典，action不能增删字典的元素
    /// </summary>
    public static void Foreach<TKey, TValue>(Dictionary<TKey, TValue> dic, Action<KeyValuePair<TKey, TValue>> action)
    {
        if (dic == null || action == null)
        {
            return;
        }

        // Uses the dictionary's struct enumerator directly, so no boxed IEnumerator is involved.
        var enumerator = dic.GetEnumerator();
        try
        {
            while (enumerator.MoveNext())
            {
                action(enumerator.Current);
            }
        }
        finally
        {
            enumerator.Dispose();
        }
    }
}
