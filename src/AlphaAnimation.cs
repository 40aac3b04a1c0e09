/*
 * Pulses the alpha of a Graphic or a SpriteRenderer on the same object from 1 to 0 and back,
 * endlessly, whenever the component is enabled. The chosen type decides which component is
 * tweened. Changing it through SetAlphaComponentType stops the pulse on the old target and
 * starts it on the new one, and disabling kills the tween on the current one.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AlphaAnimation : MonoBehaviour
{
    /// <summary>
    /// Seconds per half cycle: with 1, a fade out takes 1 second and the full out-and-back takes 2.
    /// </summary>
    public float Time = 1;
    public EAlphaComponentType AlphaComponentType = EAlphaComponentType.Graphic;

    private Graphic _imageSource;
    private SpriteRenderer _spriteRendererSource;

    /// <summary>
    /// Looks the component up once and caches it; Unity's null check makes it look again if the
    /// component was missing or has been destroyed.
    /// </summary>
    private Graphic ImageSource
    {
        get
        {
            if (_imageSource == null)
            {
                _imageSource = GetComponent<Graphic>();
            }

            return _imageSource;
        }
    }

    private SpriteRenderer SpriteRendererSource
    {
        get
        {
            if (_spriteRendererSource == null)
            {
                _spriteRendererSource = GetComponent<SpriteRenderer>();
            }

            return _spriteRendererSource;
        }
    }

    public void SetAlphaComponentType(EAlphaComponentType alphaComponentType)
    {
        OnDisable(); // stops the pulse on the old target
        AlphaComponentType = alphaComponentType;
        DoAnimation();
    }

    void OnEnable()
    {
        DoAnimation();
    }

    private void DoAnimation()
    {
        switch (AlphaComponentType)
        {
            case EAlphaComponentType.Graphic:
                if (ImageSource)
                {
                    // Killing first stops a second tween from stacking on the same alpha when the
                    // object is re-enabled or the type is changed.
                    ImageSource.DOKill();
                    ImageSource.SetAlpha(1f);
                    ImageSource.DOFade(0f, Time).SetLoops(-1, LoopType.Yoyo);
                }

                break;
            case EAlphaComponentType.SpriteRenderer:
                if (SpriteRendererSource)
                {
                    SpriteRendererSource.DOKill();
                    SpriteRendererSource.SetAlpha(1f);
                    SpriteRendererSource.DOFade(0f, Time).SetLoops(-1, LoopType.Yoyo);
                }

                break;
        }
    }

    void OnDisable()
    {
        switch (AlphaComponentType)
        {
            case EAlphaComponentType.Graphic:
                if (ImageSource)
                {
                    ImageSource.DOKill();
                }

                break;
            case EAlphaComponentType.SpriteRenderer:
                if (SpriteRendererSource)
                {
                    SpriteRendererSource.DOKill();
                }

                break;
        }
    }
}
