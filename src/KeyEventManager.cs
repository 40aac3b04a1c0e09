/*
 * Detects quick runs of repeated taps: touch input on Android and iOS, the left mouse button
 * elsewhere. It raises HandleOnDoubleClick on the second release in a run and HandleOnQuadraClick
 * on the fourth. Each release in a run must come within 0.2 seconds of the one before.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[AutoCreateOnGameStart]
public class KeyEventManager : SingletonBehaviour<KeyEventManager>
{

    public event Action HandleOnDoubleClick;
    public event Action HandleOnQuadraClick;
    
    /// <summary>
    /// Both input paths share these values. A gap longer than 0.2 seconds restarts the run at a
    /// count of 1.
    /// </summary>
    float _lastClickTime = 0;
    int _continuousClickCount = 0;
    void Update()
    {
    if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
    {
        GetTouchEvent();
    }
    else
     {
        GetMouseEvent();
    }
    }

    void GetTouchEvent()
    {
        if (Input.touchCount > 0)
        {
            // Only the first touch is checked, and a release counts when that touch ends.
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                float tempLastTime = _lastClickTime;
                _lastClickTime = Time.realtimeSinceStartup;
                ++_continuousClickCount;
                // For example, releases at 1.00, 1.15, 1.30 and 1.45 give counts 1, 2 (double), 3
                // and 4 (quadra); a fifth release at 1.60 gives 5, which raises nothing.
                if (_lastClickTime - tempLastTime <= 0.2f)
                {
                    OnClick(_continuousClickCount);
                }
                else
                {
                    _continuousClickCount = 1;
                }
            }
        }
    }

    void GetMouseEvent()
    {
        if (Input.GetMouseButtonUp(0))
        {
            float tempLastTime = _lastClickTime;
            _lastClickTime = Time.realtimeSinceStartup;
            ++_continuousClickCount;
            if (_lastClickTime - tempLastTime <= 0.2f)
            {
                OnClick(_continuousClickCount);
            }
            else
            {
                _continuousClickCount = 1;
            }
        }

    }

    void OnClick(int times)
    {
        if (times == 2)
        {
            LogUtil.Log("OnDoubleClick!!!");
            HandleOnDoubleClick?.Invoke();
        } 
        else if (times == 4)
        {
            LogUtil.Log("OnQuadraClick!!!");
            HandleOnQuadraClick?.Invoke();
        }
    } 
}
