/*
 * Polls a condition at a fixed interval until it returns true or the summed sleep time reaches the
 * timeout, logging each step through the supplied logger.
 */
using System;
using System.Threading;
using SyviTec.Model.CommonUtilites.Logging;

namespace SyviTec.Model.CommonUtilites
{
    public static class Executor
    {
        private static readonly TimeSpan DefaultPollingInterval = TimeSpan.FromSeconds(0.1); 

        public static bool SpinWait(Func<bool> task, TimeSpan timeout, ILogger logger)
        {
            return SpinWait(task, timeout, DefaultPollingInterval, logger);
        }

        public static bool SpinWait(Func<bool> task, TimeSpan timeout, TimeSpan pollingInterval, ILogger logger)
        {
            logger.WriteDebug("SpinWait timeout = {0} pollingInterval = {1}", timeout, pollingInterval);

            var result = false;

            // The condition is first called after the first sleep, and only sleep time is counted.
            // A 1 s timeout with a 0.1 s interval allows at most 10 calls, and a zero timeout
            // returns false without calling the condition.
            for (double spentTime = 0; !result && spentTime < timeout.TotalMilliseconds; result = task())
            {
                Thread.Sleep(pollingInterval);
                spentTime += pollingInterval.TotalMilliseconds;
                logger.WriteDebug("Elapsed time is {0}", spentTime);
            }

            return result;
        }
    }
}
