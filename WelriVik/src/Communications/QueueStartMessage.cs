/*
 * Start message and its response type; enqueuing a start moves the queue toward Running.
 */
namespace WelriVik.Communications
{
    public class QueueStartMessage : QueueMessage
    {
      
    }

    public class QueueStartResponse : QueueResponse
    {
        public QueueStartResponse(QueueMessage originalRequest) : base(originalRequest)
        {
        }
    }
}
