using System.Collections.Generic;
using D9.Common;

namespace D9.BLL.OSMgt
{
    /// <summary>
    /// 定时器登记: the running order-sync timers by type and name (e.g. the account database).
    /// </summary>
    public static class TimerRecord
    {
        private static readonly Dictionary<string, AutoTimerExt> timers = new Dictionary<string, AutoTimerExt>();

        private static string Key(TimerType timerType, string timerName)
        {
            return (int)timerType + "|" + timerName;
        }

        /// <summary>
        /// 登记定时器 under its type and name, replacing an earlier one.
        /// </summary>
        public static void Record(TimerType timerType, string timerName, AutoTimerExt timer)
        {
            lock (timers)
            {
                timers[Key(timerType, timerName)] = timer;
            }
        }

        /// <summary>
        /// 获取定时器; null when none is registered under this type and name.
        /// </summary>
        public static AutoTimerExt GetSSTimer(TimerType timerType, string timerName)
        {
            lock (timers)
            {
                AutoTimerExt timer;
                return timers.TryGetValue(Key(timerType, timerName), out timer) ? timer : null;
            }
        }
    }
}
