/*
 * Counts elapsed seconds on a System.Timers.Timer, passing the running total to a callback each
 * second, and stops itself at 5999 seconds.
 */
using System;
using System.Linq.Expressions;
using System.Timers;

namespace Takuzu.Android
{
    class Timer
    {
        private System.Timers.Timer aTimer;
        private Action<TimeSpan> action;
        public bool isRunning = false;
        /// <summary>
        /// Seconds counted so far; the first tick reports one more than the starting value, e.g.
        /// 120 gives 00:02:01.
        /// </summary>
        public int time = -1;

        public Timer(int currentTime)
        {
            time = currentTime;
            aTimer = new System.Timers.Timer();
        }

        public void startTimer(Action<TimeSpan> action)
        {
            this.action = action;
            aTimer.Elapsed += new ElapsedEventHandler(OnTimeEvent);
            aTimer.Interval = 1000;
            aTimer.Enabled = true;
            isRunning = true;
            aTimer.Start();
        }

        public void pauseTimer()
        {
            aTimer.Stop();
        }

        public void resumeTimer()
        {
            // Resumes only when a start time was set, that is, when time is not -1.
            if (aTimer != null && time != -1)
            {
                aTimer.Start();
            }
        }

        public void stopTimer()
        {
            if (aTimer == null)
            {
                return;
            }
            isRunning = false;
            aTimer.Enabled = false;
            aTimer.Stop();
        }

        private void OnTimeEvent(Object source, ElapsedEventArgs e)
        {
            time++;
            TimeSpan d = TimeSpan.FromSeconds(time);
            // Elapsed fires on a thread-pool thread, so the callback must marshal any UI work
            // itself.
            action(d);
            if (time == 5999) // 99:59 = 5999
            {
                stopTimer();
            }
        }
    }
}
