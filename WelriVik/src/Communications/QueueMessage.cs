/*
 * Base type of everything the queue accepts; Enqueue stamps EnqueueTime in UTC.
 */
using System;
using WelriVik.optibus;

namespace WelriVik.Communications
{
    public abstract class QueueMessage
    {
        public DateTime EnqueueTime { get; set; }
    }
}
