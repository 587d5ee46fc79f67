/*
 * Wraps System.Threading.Timer so that a periodic tick raises EvtHandler, once as a shared static
 * form (AutoTimer) and once as a per-instance form (AutoTimerExt). Init must be called first,
 * because it creates stateTimer, which ReStart, Stop and Change later reconfigure; calling those
 * before Init hits a null timer. Each tick goes through timerCall, which uses the inExecute flag
 * to drop a tick while the previous handler run is still going. OnDownHandler then raises the
 * event with a null sender and an empty TimerEventArgs. Periods are given in minutes and turned
 * into milliseconds, and -1 means Timeout.Infinite, which disables firing.
 */
using System;
using System.Threading;

namespace D9.Common
{
    /// <summary>
    /// 定时器
    /// </summary>
    public static class AutoTimer
    {
        public static Timer stateTimer;
        public static event EventHandler<TimerEventArgs> EvtHandler;

        /// <summary>
        /// With enabled false both values stay -1, so the timer exists but never fires until
        /// ReStart or Change is called. With enabled true and minute 5, it fires at once and then
        /// every 300000 ms.
        /// </summary>
        public static void Init(bool enabled, long minute)
        {
            AutoResetEvent autoResetEvent = new AutoResetEvent(false);
            TimerCallback timerDelegate = new TimerCallback(timerCall);
            long dueTime = -1;
            long period = -1;
            if (enabled)
            {
                dueTime = 0;
                period = minute * 60 * 1000;
            }
            stateTimer = new Timer(timerDelegate, autoResetEvent, dueTime, period);
        }
        private static void timerCall(object arts)
        {
            // Exchange sets the flag to 1 and returns the old value. A non-zero old value means
            // another thread-pool thread is still inside the handler, so this tick is skipped
            // rather than run in parallel.
            if (Interlocked.Exchange(ref inExecute, 1) != 0)
                return;
            OnDownHandler();
            Interlocked.Exchange(ref inExecute, 0);
        }
        private static void OnDownHandler()
        {
            
            if (EvtHandler != null)
            {
                TimerEventArgs e = new TimerEventArgs();
                EvtHandler(null, e);
            }
        }

        /// <summary>
        /// dueTime is passed through as milliseconds, while period is in minutes. A period of 0 or
        /// less becomes -1, so the timer fires once after dueTime and then stops.
        /// </summary>
        public static void ReStart(long dueTime, long period)
        {
            long p = -1;
            if (period > 0)
            {
                p = period * 60 * 1000;
            }
            stateTimer.Change(dueTime, p);
        }

        public static void Stop()
        {
            stateTimer.Change(-1, -1);
        }
        private static int inExecute = 0;

    }

    /// <summary>
    /// Carries no data; handlers learn only that a tick happened.
    /// </summary>
    public sealed class TimerEventArgs : EventArgs
    {
    }

    /// <summary>
    /// 定时器
    /// </summary>
    public class AutoTimerExt
    {
        public Timer stateTimer;
        public event EventHandler<TimerEventArgs> EvtHandler;

        public void Init(bool enabled, long minute)
        {
            AutoResetEvent autoResetEvent = new AutoResetEvent(false);
            TimerCallback timerDelegate = new TimerCallback(timerCall);
            long dueTime = -1;
            long period = -1;
            if (enabled)
            {
                dueTime = 0;
                period = minute * 60 * 1000;
            }
            stateTimer = new Timer(timerDelegate, autoResetEvent, dueTime, period);
        }
        private void timerCall(object arts)
        {
            if (Interlocked.Exchange(ref inExecute, 1) != 0)
                return;
            OnDownHandler();
            Interlocked.Exchange(ref inExecute, 0);
        }
        private void OnDownHandler()
        {

            if (EvtHandler != null)
            {
                TimerEventArgs e = new TimerEventArgs();
                EvtHandler(null, e);
            }
        }

        public void ReStart(long dueTime, long period)
        {
            long p = -1;
            if (period > 0)
            {
                p = period * 60 * 1000;
            }
            stateTimer.Change(dueTime, p);
        }

        public void Stop()
        {
            stateTimer.Change(-1, -1);
        }

        /// <summary>
        /// Unlike ReStart, both arguments are minutes: Change(2, 10) waits 120000 ms and then
        /// repeats every 600000 ms. A negative dueTime disables the timer, and a period of 0 or
        /// less makes it fire only once.
        /// </summary>
        public void Change(long dueTime, long period)
        {
            long p = -1;
            long d = -1;
            if (dueTime >= 0)
            {
                d = dueTime* 60 * 1000;
            }
            if (period > 0)
            {
                p = period * 60 * 1000;
            }
            stateTimer.Change(d, p);
        }

        private int inExecute = 0;
    }

    public delegate void TimerEventHander(object sender, EventArgs e);

}
