/*
 * Keeps the latest correlation id read from a CP message and treats it as stale 1200 ms after it
 * was read.
 */
using System;
using ValviVio.Mobile.Services.Models.Frames;

namespace ValviVio.Mobile.Services.Services.Ble
{
    internal class CpCorrelation
    {
        public byte? CorrelationId { get; private set; }

        private readonly TimeSpan _outOfDateDelay = new TimeSpan(0, 0, 0, 0, 1200);

        /// <summary>
        /// Starts at DateTime.MinValue, so NeedRefresh returns true until a message carrying an id
        /// is read. A null id leaves both the id and the timer unchanged.
        /// </summary>
        private DateTime _nextRefresh;


        public bool NeedRefresh()
        {
            return DateTime.Now > _nextRefresh;
        }
        public void ReadCorrelation(CPMessage message)
        {
            var payload = (CPPayload)message.Payload;
            if (payload.CorrelationId != null)
            {
                CorrelationId = payload.CorrelationId;
                _nextRefresh = DateTime.Now.Add(_outOfDateDelay);
            }
        }

    }
}
