/*
 * Adds WaitOne overloads to ManualResetEvent with exitContext fixed to false; true means the event
 * was signalled before the timeout.
 */
using System;
using System.Threading;

namespace UnityThreading
{
    public static class WaitOneExtension
    {
        public static bool InterWaitOne(this ManualResetEvent that, int ms)
        {
            return that.WaitOne(ms, false);
        }

        public static bool InterWaitOne(this ManualResetEvent that, TimeSpan duration)
        {
            return that.WaitOne(duration, false);
        }
    }
}
