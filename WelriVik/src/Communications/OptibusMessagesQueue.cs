/*
 * Carries one request through the queue, together with the TaskCompletionSource its caller awaits
 * and the timeout handed to the connection's Request call. The matching response holds the reply
 * message, which is null when the request failed or was cleared before it was sent.
 */
using WelriVik.optibus;
using System.Threading.Tasks;

namespace WelriVik.Communications
{
    public class OptibusQueueMessage : QueueMessage
    {
        public OptibusQueueMessage(TaskCompletionSource<OptibusQueueResponse> completionSource, OptiBusMessage msg, int timeOut)
        {
            CompletionSource = completionSource;
            Msg = msg;
            TimeOut = timeOut;
        }
        public TaskCompletionSource<OptibusQueueResponse> CompletionSource { get; }

        public OptiBusMessage Msg { get; }
        public int TimeOut { get;  }
    }

    public class OptibusQueueResponse : QueueResponse
    {
        public OptiBusMessage Msg { get;}
        public long Latency { get; }
 
        public OptibusQueueResponse(QueueMessage originalRequest, OptiBusMessage msg) : base(originalRequest)
        {
            Msg = msg;
            Latency = 0;
        }
    }
}
