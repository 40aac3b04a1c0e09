/*
 * Waits one second after InitData and then calls the completion action that the caller passed in.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Page_splash : UIBase
{
    private Action _handleSplashComplete;

    protected override void OnLoadedUIObj()
    {
    }

    public override void InitData(params object[] args)
    {
        // args[0] must be an Action or null; an empty array or any other type throws here.
        _handleSplashComplete = (Action)args[0];
        Invoke(nameof(OnSplashComplete),1);
    }
    
    private void OnSplashComplete()
    {
        _handleSplashComplete?.Invoke();
    }

    protected override void OnRelease()
    {
    }

    protected override void OnAutoLoadedUIObj()
    {
        OnLoadedUIObj();
    }

    protected override void OnAutoRelease()
    {
        OnRelease();
    }
}
