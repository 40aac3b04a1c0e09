/*
 * Base for UI pages. Subclasses opt into a shared enter/exit Animator clip and a background shade
 * by overriding the virtual properties. DoAllAnimation starts the enabled parts together and
 * blocks screen input through UIController while any of them animates. CompleteWindowAnimator
 * calls the completion only once every enabled part has reported done. Entry plays on
 * DoAutoLoadUIObj and ReshowAndRefocus, and ReturnBack plays the exit variant before asking
 * UIController to go back. The other public lifecycle methods forward to protected virtual hooks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 界面基类
/// </summary>
public abstract class UIBase : MonoBehaviour
{
    /// <summary>
    /// The shade is placed 25 below this value so it renders behind the page; for example, 100 puts
    /// the shade at 75.
    /// </summary>
    public int SortingOrder = 0;

    protected abstract void OnLoadedUIObj();
    public abstract void InitData(params object[] args);
    protected abstract void OnRelease();

    //-------------------------------------------

    public virtual EWindowType WindowType => EWindowType.Normal;

    /// <summary>
    /// 打开新界面时是否隐藏最上一个界面
    /// </summary>
    public virtual bool IsHideLastOneFormerWindow => false;

    /// <summary>
    /// 打开新界面时是否销毁之前的所有界面
    /// </summary>
    public virtual bool IsDestroyFormerWindow => false;

    /// <summary>
    /// 打开新界面时是否隐藏前面所有的界面
    /// </summary>
    public virtual bool IsHideAllFormerWindow => false;

    /// <summary>
    /// 在页面打开之前，先缓存这些图集
    /// </summary>
    public virtual List<string> CacheAssets => null;

    //-------------------------------------------

    #region 黄金数量动画

    /// <summary>
    /// 是否进入动画显示黄金数量
    /// </summary>
    protected virtual bool IsShowGold => false;

    /// <summary>
    /// 是否播放黄金数量进入动画
    /// </summary>
    protected virtual bool IsPlayGoldAnimation => true;
    #endregion

    //-------------------------------------------

    #region 除了黄金之外的进入动作，为不同公共动画共用的进入动画

    /// <summary>
    /// 是否播放公共进入动画
    /// </summary>
    protected virtual bool IsPlayCommonInAnimation => false;

    /// <summary>
    /// 播放公共动画的节点
    /// </summary>
    protected virtual GameObject PlayCommonInAnimatorObj => null;

    #endregion

    //-------------------------------------------

    #region 背景遮黑动画

    /// <summary>
    /// 是否显示背景遮黑，剧情里不遮黑显示RPG地图，战斗特写
    /// </summary>
    protected virtual bool IsShowShade => false;

    /// <summary>
    /// 是否显示背景遮黑变化动画
    /// </summary>
    protected virtual bool IsPlayShadeAnimation => false;

    /// <summary>
    /// 遮黑透明度
    /// </summary>
    protected virtual float ShadeAlpha => 0.85f;

    #endregion

    //-------------------------------------------

    private const int SORTING_ORDER_INTERVAL = 50;

    public void DoAutoLoadUIObj()
    {
        this.OnAutoLoadedUIObj();

        // OnAllComeInAnimationComplete runs after the enabled enter animations finish, or at once
        // when none are enabled.
        this.DoAllAnimation(true, OnAllComeInAnimationComplete);
    }

    private Animator _commonInAnim;
    /// <summary>
    /// Per-part done flags, reset at the start of each DoAllAnimation and checked by
    /// CompleteWindowAnimator.
    /// </summary>
    private bool _isGoldAniComplete;
    private bool _isCommonAniComplete;
    private bool _isShadeAniComplete;

    /// <summary>
    /// 进行所有动画播放，进入动画或出去动画
    /// </summary>
    /// <param name="isIn"></param>
    /// <param name="isForceNoAnim"></param>
    /// <param name="onComplete"></param>
    private void DoAllAnimation(bool isIn, Action onComplete, bool isForceNoAnim = false)
    {
        // With neither the common animation nor the shade enabled, the completion runs at once and
        // input is never blocked.
        if (!IsPlayCommonInAnimation && !IsShowShade)
        {
            onComplete?.Invoke();
            return;
        }

        _isGoldAniComplete = false;
        _isCommonAniComplete = false;
        _isShadeAniComplete = false;

        var isNeedCheckBlockInteract = false;
        // A compound |= still evaluates its right side, so both checks always run; the result is
        // true if either actually started an animation.
        isNeedCheckBlockInteract |= this.DoCommonAnimationPlayCheck(isIn, () =>
        {
            //动画处理完成即，关闭界面交互
            CompleteWindowAnimator("common", onComplete);
        }, isForceNoAnim);
        isNeedCheckBlockInteract |= this.DoShadeShowCheck(isIn, () =>
        {
            //动画处理完成即，关闭界面交互
            CompleteWindowAnimator("shade", onComplete);
        }, isForceNoAnim);

        //开启屏幕阻止交互
        if (isNeedCheckBlockInteract)
        {
            // Input is blocked only when something animates; CompleteWindowAnimator unblocks it in
            // every case.
            if (UIController.instance)
            {
                UIController.instance.BlockInteract(true);
            }
        }
    }

    /// <summary>
    /// Returns true only when the clip is really started. With isForceNoAnim the part is marked
    /// done and its callback runs synchronously.
    /// </summary>
    private bool DoCommonAnimationPlayCheck(bool isIn, Action onComplete, bool isForceNoAnim = false)
    {
        //是否使用通用动画
        if (!IsPlayCommonInAnimation)
        {
            return false;
        }

        if (isForceNoAnim)
        {
            _isCommonAniComplete = true;
            onComplete?.Invoke();
            return false;
        }

        if (_commonInAnim == null)
        {
            // Built once and cached in _commonInAnim: the controller asset is copied and attached
            // through a new Animator on PlayCommonInAnimatorObj, or on this object when that is
            // null.
            var controllerAsset = ResourceManager.instance.LoadAsset<RuntimeAnimatorController>("Commonpanel_Controller");
            var controllerCopy = Instantiate(controllerAsset);
            _commonInAnim = (PlayCommonInAnimatorObj != null ? PlayCommonInAnimatorObj : gameObject)
                .AddComponent<Animator>();
            _commonInAnim.runtimeAnimatorController = controllerCopy;
        }

        // The Animator is enabled only while a clip plays and is disabled again when it ends.
        _commonInAnim.enabled = true;
        var animationName = isIn ? "Commonpanel_in_Anim" : "Commonpanel_out_Anim";
        _commonInAnim.Play(animationName);
        Util.HandleOnAnimatorComplete(_commonInAnim, animationName, () =>
        {
            _isCommonAniComplete = true;
            _commonInAnim.enabled = false;
            onComplete?.Invoke();
        });

        return true;
    }

    private bool DoShadeShowCheck(bool isIn, Action onComplete, bool isForceNoAnim = false)
    {
        //是否显示遮黑
        if (!IsShowShade)
        {
            return false;
        }

        // The shade always shows or hides, but animates only when not forced off and
        // IsPlayShadeAnimation is true.
        var isShowAnimation = !isForceNoAnim && IsPlayShadeAnimation;

        //由黑变透明
        if (isIn)
        {
            Permanent_Shade.instance.Show(isShowAnimation, ShadeAlpha, () =>
            {
                _isShadeAniComplete = true;
                onComplete?.Invoke();
            });

            Permanent_Shade.instance.SetSortingOrder(SortingOrder - 25);
        }
        //由透明变黑
        else
        {
            Permanent_Shade.instance.Close(isShowAnimation, ShadeAlpha, () =>
            {
                _isShadeAniComplete = true;
                onComplete?.Invoke();
            });
        }

        // A shade change without animation does not count toward blocking input, though its
        // callback still marks the part done.
        return isShowAnimation;
    }

    private void CompleteWindowAnimator(string aniName, Action onComplete)
    {
        // Called by each finishing part; it returns until every enabled part's flag is set. With
        // both common and shade enabled, the earlier finisher returns and the later one completes.
        if (IsShowGold && !_isGoldAniComplete)
        {
            return;
        }

        if (IsShowShade && !_isShadeAniComplete)
        {
            return;
        }
        
        if (IsPlayCommonInAnimation && !_isCommonAniComplete)
        {
            return;
        }
        
        //关闭屏幕阻止交互
        if (UIController.instance)
        {
            UIController.instance.BlockInteract(false);
        }
        
        onComplete?.Invoke();
    }

    /// <summary>
    /// 全部入场动画播放完才调用这个方法
    /// </summary>
    protected virtual void OnAllComeInAnimationComplete()
    {
    }

    protected virtual void OnAutoLoadedUIObj()
    {
    }


    /// <summary>
    /// UI管理组件提供的接口 界面唤醒
    /// </summary>
    public void Reshow()
    {
        this.OnReshow();
    }

    protected virtual void OnReshow()
    {
    }


    /// <summary>
    /// 界面唤醒并重新获取焦点
    /// </summary>
    public void ReshowAndRefocus()
    {
        // The enter animation is started and OnReshowAndRefocus runs immediately after, without
        // waiting for it to finish.
        DoAllAnimation(true, OnAllComeInAnimationComplete);
        this.OnReshowAndRefocus();
    }

    protected virtual void OnReshowAndRefocus()
    {
        
    }


    /// <summary>
    /// 界面获取焦点
    /// </summary>
    public void Refocus()
    {
        this.OnRefocus();
    }

    protected virtual void OnRefocus()
    {
        
    }

    /// <summary>
    /// 界面隐藏并遗失焦点
    /// </summary>
    public void HideAndLoseFocus()
    {
        this.OnHideAndLoseFocus();
    }
    
    protected virtual void OnHideAndLoseFocus()
    {
        
    }

    /// <summary>
    /// 界面遗失焦点
    /// </summary>
    public void LoseFocus()
    {
        
    }

    protected virtual void OnLoseFocus()
    {
    }

    /// <summary>
    /// 界面隐藏
    /// </summary>
    public void Hide()
    {
        OnHide();
    }

    protected virtual void OnHide()
    {
    }

    /// <summary>
    /// 界面自动释放窗口
    /// </summary>
    public void AutoRelease()
    {
        this.OnAutoRelease();
    }

    protected virtual void OnAutoRelease()
    {
    }

    /// <summary>
    /// 界面回退上一层界面或指定名称界面
    /// </summary>
    /// <param name="depth"></param>
    public void ReturnBack(int depth = ECacheViewLevel.Level_1, Action onComplete = null, bool callLifeTimeMethod = true)
    {
        // The exit animations finish before UIController changes windows, so the page stays
        // visible while they play.
        DoAllGetOutAnim(() =>
        {
            UIController.instance.ReturnBack(depth, onComplete,callLifeTimeMethod);
        });
    }

    public void ReturnBack(string windowName, Action onComplete = null, bool callLifeTimeMethod = true)
    {
        DoAllGetOutAnim(() =>
        {
            UIController.instance.ReturnBack(windowName, onComplete,callLifeTimeMethod);
        });
    }

    private void DoAllGetOutAnim(Action onComplete)
    {
        // The exit variant: the common clip plays its out animation and the shade is closed
        // instead of shown.
        DoAllAnimation(false, onComplete);
    }
}
