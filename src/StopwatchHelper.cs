/*
 * Times named blocks of code. A static dictionary holds one running Stopwatch per name: it is
 * started by name, then stopped by the same name, which logs the elapsed milliseconds and removes
 * the entry.
 */
using System.Collections.Generic;
using System.Diagnostics;


    public static class StopwatchHelper
    {
        static Dictionary<string, Stopwatch> _stopwatchDic = new Dictionary<string, Stopwatch>();

        public static void StartStopwatch(string stopwatchName)
        {
            // If a stopwatch with this name is already running, the call does nothing and the
            // earlier start time is kept.
            if(!_stopwatchDic.TryGetValue(stopwatchName,out var stopwatch))
            {
                stopwatch = Stopwatch.StartNew();
                _stopwatchDic[stopwatchName] = stopwatch;
            }
        }

        public static double StopStopwatch(string stopwatchName)
        {
            if(_stopwatchDic.TryGetValue(stopwatchName,out var stopwatch))
            {
                stopwatch.Stop();
                double milliSecondes = stopwatch.Elapsed.TotalMilliseconds;
                LogUtil.LogWarning($"{stopwatchName}耗费时长:{milliSecondes}毫秒");
                _stopwatchDic.Remove(stopwatchName);
                return milliSecondes;
            }
            else
            {
                // An unknown name, or one that was already stopped, returns 0 and logs nothing.
                return 0;
            }
        }

    }
