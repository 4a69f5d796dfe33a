/*
 * Message that shuts the queue down, plus its response type; after one is enqueued the queue
 * refuses further messages.
 */
namespace WelriVik.Communications
{
    public class QueueStopMessage : QueueMessage
    {

    }
    public class QueueStopResponse :QueueResponse
    {
        public QueueStopResponse(QueueMessage originalRequest) : base(originalRequest)
        {
        }
    }
}
