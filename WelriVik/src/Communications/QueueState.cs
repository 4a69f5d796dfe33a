/*
 * Lifecycle of the message queue; the queue never leaves Stopped once it gets there.
 */
namespace WelriVik.Communications
{
    public enum QueueState
    {
        Idle,
        Starting,
        Running,
        Stopping,
        Stopped
    }
}
