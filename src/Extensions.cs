/*
 * Small extension helpers that route Text through the language loader, remove children, set one
 * position axis or the alpha, and run an action over a sequence.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Extensions
{
    /// <summary>
    /// 多语言设置文本
    /// </summary>
    /// <param name="text">文本控件</param>
    /// <param name="key">多语言关键字</param>
    /// <param name="param">多语言关联参数</param>
    public static void SetStr(this Text text, string key, params object[] param)
    {
        LanguageLoader.LoadLanguage(key, text, param);
    }

    public static void SetSimpleStr(this Text text, string value)
    {
        // Passes the value as given rather than a key.
        LanguageLoader.LoadLanguage(text, value);
    }

    public static void DestroyAllChild(this Transform trans)
    {
        while (trans.childCount > 0)
        {
            Transform child = trans.GetChild(0);
            // Detaching drops childCount at once. Destroy is deferred to the end of the frame, so
            // without it GetChild(0) would keep returning the same child and the loop would not
            // end.
            child.SetParent(null);
            GameObject.Destroy(child.gameObject);
        }
    }

    public static void SetLocalPositionX(this Transform trans, float x)
    {
        // localPosition is a copied struct, so the whole vector must be assigned back, and the
        // same holds for colour below.
        Vector3 pos = trans.localPosition;
        trans.localPosition = new Vector3(x, pos.y, pos.z);
    }

    public static void SetLocalPositionY(this Transform trans, float y)
    {
        Vector3 pos = trans.localPosition;
        trans.localPosition = new Vector3(pos.x, y, pos.z);
    }

    public static void SetLocalPositionZ(this Transform trans, float z)
    {
        Vector3 pos = trans.localPosition;
        trans.localPosition = new Vector3(pos.x, pos.y, z);
    }

    public static void SetAlpha(this Graphic graphic, float alpha)
    {
        Color color = graphic.color;
        graphic.color = new Color(color.r, color.g, color.b, alpha);
    }

    public static void SetAlpha(this SpriteRenderer spriteRenderer, float alpha)
    {
        Color color = spriteRenderer.color;
        spriteRenderer.color = new Color(color.r, color.g, color.b, alpha);
    }

    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
        // Runs eagerly when called, unlike LINQ, and a null source throws.
        foreach (var item in source)
            action(item);
    }
}
