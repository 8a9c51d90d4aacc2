/*
 * Converts between a DateTime target and a TimeSpan in both directions.
 */
using System;

namespace ValviVio.Mobile.Services.Services.TimeScheduler
{
    public interface ITimeSchedulerService
    {
        TimeSpan GetTimeScheduler(DateTime targetedTime);

        DateTime GetTargetTime(TimeSpan receivedTimeSpan);
    }
}
