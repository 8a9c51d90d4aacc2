/*
 * Converts between an absolute local time and the time span remaining until it, both measured
 * against DateTime.Now.
 */
using System;

namespace ValviVio.Mobile.Services.Services.TimeScheduler
{
    public class TimeSchedulerService : ITimeSchedulerService
    {
        /// <summary>
        /// A target already in the past yields a negative span.
        /// </summary>
        public TimeSpan GetTimeScheduler(DateTime targetedTime)
        {
            return targetedTime.Subtract(DateTime.Now);
        }

        public DateTime GetTargetTime(TimeSpan receivedTimeSpan)
        {
            return DateTime.Now.Add(receivedTimeSpan);
        }
    }
}
