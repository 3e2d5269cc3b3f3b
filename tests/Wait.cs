using System;
using System.Diagnostics;
using System.Threading;

namespace MacDrive.Tests
{
    static class Wait
    {
        /// <summary>
        /// Waits up to ten seconds for what a timer, a watcher or a background thread brings about.
        /// </summary>
        public static bool Until(Func<bool> condition)
        {
            var stopwatch = Stopwatch.StartNew();
            while ( !condition() ) {
                if ( stopwatch.Elapsed > TimeSpan.FromSeconds(10) ) {
                    return false;
                }
                Thread.Sleep(50);
            }
            return true;
        }
    }
}
