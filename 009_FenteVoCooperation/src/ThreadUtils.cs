using System;
using System.Threading;

namespace FenteVo.Cooperation
{
    /// <summary>
    /// Helpers for threads.
    /// </summary>
    public static class ThreadUtils
    {
        /// <summary>
        /// Names the current thread, for logs and debuggers; a thread keeps the first name it got.
        /// </summary>
        public static void SetCurrentThreadName(string name)
        {
            Thread thread = Thread.CurrentThread;
            if (thread.Name == null)
                thread.Name = name;
        }
    }

    /// <summary>
    /// Helpers for <see cref="Timer"/>.
    /// </summary>
    public static class ThreadingTimerUtils
    {
        /// <summary>
        /// A timer whose callback takes no state; -1 (Timeout.Infinite) disables the start or the repeat.
        /// </summary>
        public static Timer CreateStatelessTimer(Action callback, long dueTime, long period)
        {
            return new Timer(state => callback(), null, dueTime, period);
        }

        public static Timer CreateStatelessTimer(Action callback, TimeSpan dueTime, TimeSpan period)
        {
            return new Timer(state => callback(), null, dueTime, period);
        }
    }
}
