using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace RalveZa.UI.Helpers
{
    /// <summary>
    /// Delays an event handling until the event stops firing.
    /// </summary>
    public static class EventDelayHelper
    {
        /// <summary>
        /// Timers are keyed by delegate equality: the same method on the same target shares one
        /// timer, but delegates built over different closures do not.
        /// </summary>
        private static readonly Dictionary<Action, DispatcherTimer> _Timers = new Dictionary<Action, DispatcherTimer>();

        /// <summary>
        /// Runs the action on the UI thread once no new call for it came within the delay.
        /// </summary>
        /// <param name="action">The action to run.</param>
        /// <param name="delay">The time without a new call after which the action runs.</param>
        public static void DelayEvent(Action action, TimeSpan delay)
        {
            // Each call restarts the wait. With a 300 ms delay, calls at 0, 100 and 200 ms run the
            // action once, at about 500 ms. The timer runs on the calling thread's dispatcher.
            if (!_Timers.TryGetValue(action, out DispatcherTimer timer))
            {
                timer = new DispatcherTimer();
                timer.Tick += (sender, e) =>
                {
                    timer.Stop();
                    // The entry is removed before the action runs, so a call made from inside the
                    // action starts a fresh timer.
                    _Timers.Remove(action);
                    action();
                };
                _Timers[action] = timer;
            }

            timer.Stop();
            timer.Interval = delay;
            timer.Start();
        }
    }
}
