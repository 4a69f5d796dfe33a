/*
 * Base of queue replies: each records the request it answers and the UTC time it was created, and
 * Exception is set when the request failed.
 */
using System;

namespace WelriVik.Communications
{
    public abstract class QueueResponse
    {
        public QueueResponse(QueueMessage originalRequest)
        {
            OriginalRequest = originalRequest;
            ResponseTime = DateTime.UtcNow;
        }

        public DateTime ResponseTime { get; }
        public QueueMessage OriginalRequest { get; }

        public Exception Exception { get; internal set; }
    }
}
