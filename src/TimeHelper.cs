/*
 * Local-time helpers built on second-based Unix-style timestamps: seconds become ticks at
 * 10,000,000 per second and are measured from the Unix epoch converted to local time, so
 * conversions in both directions use the same origin. Same-day checks and the seconds left until
 * midnight use the local calendar.
 */
using System;

public static class TimeHelper
{
    public static DateTime Now
    {
        get { return DateTime.Now; }
    }

    public static long NowTimestamp
    {
        get
        {
            return ConvertDateTimeToTimestamp(Now);
        }
    }

    /// <summary>
    /// 时间转timeStamp
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public static long ConvertDateTimeToTimestamp(DateTime time)
    {
        DateTime Origintime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0, 0));
        // Dividing ticks by 10,000,000 gives whole seconds and drops any fraction; a time 1.9
        // seconds after the origin gives 1.
        return (time.Ticks - Origintime.Ticks) / 10000000;
    }

    /// <summary>
    /// timestamp转时间
    /// </summary>
    /// <param name="timeStamp"></param>
    /// <returns></returns>
    public static DateTime ConvertStringToDateTime(string timeStamp)
    {
        DateTime Origintime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        // Appending seven zeros multiplies the seconds by 10,000,000 as text, giving ticks: "5"
        // becomes 50000000, five seconds. A non-numeric string makes long.Parse throw.
        long lTime = long.Parse(timeStamp + "0000000");
        TimeSpan toNow = new TimeSpan(lTime);
        return Origintime.Add(toNow);
    }

    /// <summary>
    /// timestamp转时间
    /// </summary>
    /// <param name="timeStamp"></param>
    /// <returns></returns>
    public static DateTime ConvertTimestampToDateTime(long timeStamp)
    {
        DateTime Origintime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        timeStamp *= 10000000;
        TimeSpan toNow = new TimeSpan(timeStamp);
        return Origintime.Add(toNow);
    }

    /// <summary>
    /// 获取增加timestamp时间后的时间
    /// </summary>
    /// <param name="timeStamp"></param>
    /// <returns></returns>
    public static DateTime GetIncreaseDateTime(long timeStamp)
    {
        var curTime = Now;
        timeStamp *= 10000000;
        TimeSpan toNow = new TimeSpan(timeStamp);
        return curTime.Add(toNow);
    }

    /// <summary>
    /// 获取减少timestamp时间后的时间
    /// </summary>
    /// <param name="timeStamp"></param>
    /// <returns></returns>
    public static DateTime GetDecreaseDateTime(long timeStamp)
    {
        var curTime = Now;
        timeStamp *= 10000000;
        TimeSpan timeSpan = new TimeSpan(timeStamp);
        return curTime - timeSpan;
    }

    /// <summary>
    /// 是否属于同一天的时间
    /// </summary>
    /// <param name="timestamp1"></param>
    /// <param name="timestamp2"></param>
    /// <returns></returns>
    public static bool CheckIsTheSameDay(long timestamp1, long timestamp2)
    {
        DateTime dateTime1 = ConvertTimestampToDateTime(timestamp1);
        DateTime dateTime2 = ConvertTimestampToDateTime(timestamp2);
        return CheckIsTheSameDay(dateTime1, dateTime2);
    }

    public static bool CheckIsTheSameDay(DateTime dateTime1, DateTime dateTime2)
    {
        return dateTime1.Date == dateTime2.Date;
    }

    /// <summary>
    /// 当天剩余秒数（零点)
    /// </summary>
    /// <returns></returns>
    public static long GetTodayTimeRemaining()
    {
        // The cast truncates: 29.6 seconds before midnight returns 29.
        return (long)(DateTime.Today.AddDays(1) - Now).TotalSeconds;
    }
}
