/*
 * Hold weakly referenced Text targets with a key and parameters, and write a resolved string and
 * font into any target that still exists.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class NoKeyLoadedLanguage
{
    public WeakReference Target;

    public NoKeyLoadedLanguage(Text text)
    {
        Target = new WeakReference(text);
    }
}

public abstract class BaseLoadedLanguage
{
    public string Key;
    public object[] Params;
    public WeakReference Target;

    public abstract void LoadText(string value, Font font = null);
}

public class TextLoadedLanguage : BaseLoadedLanguage
{
    public override void LoadText(string value, Font font = null)
    {
        // The second check uses Unity's null test, so a destroyed Text is skipped as well. Without
        // a font the label keeps the one it has.
        if (Target.Target != null)
        {
            Text txtTarget = Target.Target as Text;
            if (txtTarget != null)
            {
                txtTarget.text = value;
                if (font != null)
                    txtTarget.font = font;
            }
        }
    }
}
