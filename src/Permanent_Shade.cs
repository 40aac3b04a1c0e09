/*
 * Fades a full-screen shade in or out over 0.3 seconds, opening or closing the singleton window
 * around the fade and then calling an optional callback. Show opens the window before fading,
 * while Close closes it only once the fade-out ends.
 */
using System;
using DG.Tweening;
using UnityEngine.UI;

public class Permanent_Shade : SingletonWindow<Permanent_Shade>, ISingletonWindow
{
    public Image Img_Shade;

    private void OnLoadedUIObj()
    {
    }

    public void SetShadeImageAlpha(float alpha)
    {
        // Takes alpha on a 0 to 255 scale, so 128 sets about 0.5, whereas Show and Close take 0 to
        // 1.
        Img_Shade.SetAlpha(alpha / 255f);
    }

    public void Show(bool playAnim, float alpha, Action onComplete)
    {
        Show();
        if (!playAnim)
        {
            Img_Shade.DOKill();
            Img_Shade.SetAlpha(alpha);
            onComplete?.Invoke();
        }
        else
        {
            // Kills any running fade, as the branch above does, so that a pending Close tween
            // cannot close the window during this Show.
            Img_Shade.DOKill();
            Img_Shade.SetAlpha(0f);
            Img_Shade.DOFade(alpha, 0.3f).onComplete = () => { onComplete?.Invoke(); };
        }
    }

    public void Close(bool playAnim, float alpha, Action onComplete)
    {
        if (!playAnim)
        {
            Close();
            onComplete?.Invoke();
        }
        else
        {
            Img_Shade.DOKill();
            Img_Shade.SetAlpha(alpha);
            Img_Shade.DOFade(0, 0.3f).onComplete = () =>
            {
                Close();
                onComplete?.Invoke();
            };
        }
    }

    private void OnRelease()
    {
    }


    protected override void Awake()
    {
        base.Awake();
        Img_Shade = transform.Find("Img_Shade").GetComponent<Image>();

        OnLoadedUIObj();
    }

    private void OnDestroy()
    {
        OnRelease();
        Img_Shade = null;
    }
}
