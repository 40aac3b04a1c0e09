/*
 * Base for timer labels on a Text. StartTiming sets the target time through SetTargetDateTime and
 * shows the time at once; from then on, while CanTiming allows, every frame re-reads the time from
 * GetTime and shows it in TimeFormat. The first time CheckIsComplete holds, the timer stops and
 * calls its completion once, unless CheckIsOverStep says the target is already long past (for
 * example after the app was paused): then it stops without calling it. Subclasses decide the
 * direction and the meaning of the number (CountdownTimerComponent counts seconds down).
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 计时器组件基类
/// </summary>
public abstract class TimerComponent : MonoBehaviour
{
    /// <summary>
    /// 显示格式
    /// </summary>
    public TimeFormat TimeFormat = TimeFormat.SS;

    /// <summary>
    /// 当前显示的时间（秒）
    /// </summary>
    protected long _displayTime;

    /// <summary>
    /// 目标时间
    /// </summary>
    protected DateTime _targetDateTime;

    private Text _text;
    private bool _isTiming;
    private bool _isComplete;
    private Action _onComplete;

    #region 计时

    /// <summary>
    /// 开始计时，time的含义由子类决定（倒计时为剩余秒数）
    /// </summary>
    public void StartTiming(long time, Action onComplete = null)
    {
        _onComplete = onComplete;
        _isTiming = true;
        _isComplete = false;
        _targetDateTime = SetTargetDateTime(time);

        RefreshTime();
    }

    /// <summary>
    /// 是否继续计时：已开始且未完成
    /// </summary>
    protected virtual bool CanTiming()
    {
        return _isTiming && !_isComplete;
    }

    protected abstract long GetTime();

    protected abstract bool CheckIsComplete();

    /// <summary>
    /// 是否已经超时很久（此时完成不回调）
    /// </summary>
    protected abstract bool CheckIsOverStep();

    protected abstract DateTime SetTargetDateTime(long time);

    private void Update()
    {
        if (!CanTiming())
        {
            return;
        }

        RefreshTime();
    }

    private void RefreshTime()
    {
        _displayTime = GetTime();
        ShowTime();
        DoCompleteCheck();
    }

    private void DoCompleteCheck()
    {
        if (_isComplete || !CheckIsComplete())
        {
            return;
        }

        _isComplete = true;
        _isTiming = false;

        var onComplete = _onComplete;
        _onComplete = null;

        if (CheckIsOverStep())
        {
            return;
        }

        onComplete?.Invoke();
    }

    #endregion

    #region 显示

    private void ShowTime()
    {
        if (_text == null)
        {
            _text = GetComponent<Text>();
            if (_text == null)
            {
                return;
            }
        }

        _text.text = FormatTime(_displayTime, TimeFormat);
    }

    /// <summary>
    /// 格式化秒数，负数按0显示。The leading unit holds the whole remainder and every unit after it
    /// has two digits: 309 s is "309" in SS, "05:09" in MM_SS and "00:05:09" in HH_MM_SS; SS and DD
    /// show the plain number.
    /// </summary>
    private static string FormatTime(long seconds, TimeFormat format)
    {
        if (seconds < 0)
        {
            seconds = 0;
        }

        long days = seconds / 86400;
        long hours = seconds / 3600;
        long minutes = seconds / 60;

        switch (format)
        {
            case TimeFormat.MM_SS:
                return string.Format("{0:D2}:{1:D2}", minutes, seconds % 60);
            case TimeFormat.HH_MM_SS:
                return string.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes % 60, seconds % 60);
            case TimeFormat.DD_HH_MM_SS:
                return string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}", days, hours % 24, minutes % 60, seconds % 60);
            case TimeFormat.DD_HH_MM:
                return string.Format("{0:D2}:{1:D2}:{2:D2}", days, hours % 24, minutes % 60);
            case TimeFormat.DD_HH:
                return string.Format("{0:D2}:{1:D2}", days, hours % 24);
            case TimeFormat.DD:
                return days.ToString();
            default:
                return seconds.ToString();
        }
    }

    #endregion
}
