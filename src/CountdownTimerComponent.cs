/*
 * Counts down whole seconds to a target time, finishing at zero and treating five or more seconds
 * past it as overstepped.
 */
using System;
using UnityEngine;

public class CountdownTimerComponent : TimerComponent
{
    protected override bool CanTiming()
    {
        return _displayTime > 0 && base.CanTiming();
    }

    protected override long GetTime()
    {
        // Rounds up, so 2.3 s left shows 3 and 0.4 s shows 1.
        return (long)Mathf.Ceil((float)(_targetDateTime - TimeHelper.Now).TotalSeconds);
    }

    protected override bool CheckIsComplete()
    {
        return _displayTime <= 0;
    }

    protected override bool CheckIsOverStep()
    {
        return _displayTime <= -5;
    }

    protected override DateTime SetTargetDateTime(long time)
    {
        return TimeHelper.GetIncreaseDateTime(time);
    }
}
