/*
 * Runs work against the device in Connection one message at a time. Callers add messages with
 * Enqueue, which starts the background worker on first use and releases the semaphore once per
 * message. The worker wakes on the semaphore and drains the concurrent queue in order. Each
 * request goes through Connection, and its TaskCompletionSource is completed with the reply or the
 * caught exception. A start message moves State from Idle through Starting to Running, and a stop
 * message moves it to Stopping and then Stopped, after which Enqueue refuses everything.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WelriVik.optibus;

namespace WelriVik.Communications
{
    class MessageQueue
    {
        /// <summary>
        /// Gets one release per accepted message; the worker waits on it before draining the queue.
        /// </summary>
        readonly SemaphoreSlim _queueEvent = new SemaphoreSlim(0);
        readonly ConcurrentQueue<QueueMessage> _queueMessages = new ConcurrentQueue<QueueMessage>();

        Task WorkerTask { get; set; }
        public int QueueLength => _queueMessages.Count;

        bool _queueThreadActive = false;

        public MessageQueue()
        {
        }

        public void StartWorker()
        {
            WorkerTask = Task.Run(() =>
            {
                Worker();
            });      
        }

        public QueueState State { get; private set; } = QueueState.Idle;

        public BLEDevice Connection { get; internal set; }

        public bool Enqueue(QueueMessage message)
        {
            // Once a stop message is accepted, State never leaves Stopping or Stopped, so every
            // later call returns false.
            if (State == QueueState.Stopping || State == QueueState.Stopped)
            {
                //Cannot enqueue while stopping and stopped
                return false;
            }

            // The flag is set before the worker starts, so two quick Enqueue calls cannot both
            // start one; two workers would run two exchanges on the link at once.
            if (!_queueThreadActive)
            {
                _queueThreadActive = true;
                StartWorker();
            }

            // A second start is refused while one is pending or done. From Idle it moves to
            // Starting, and the worker later moves it to Running.
            if (message is QueueStartMessage)
            {
                if ((State == QueueState.Starting) || (State == QueueState.Running))
                {
                    return false;
                }
                State = QueueState.Starting;
            }

            if (message is QueueStopMessage)
            {
                State = QueueState.Stopping;
            }

            message.EnqueueTime = DateTime.UtcNow;
            _queueMessages.Enqueue(message);

            _queueEvent.Release(1);
            return true;
        }

        public bool Enqueue(QueueMessage[] messages)
        {
            // Select is lazy and All stops at the first false, so if the second of three messages
            // is refused, the third is never attempted and the call returns false.
            return messages.Select(Enqueue).All(isQueued => isQueued);
        }

        public QueueMessage Dequeue()
        {
            if (!_queueMessages.TryDequeue(out var message))
                return null;

            return message;
        }

        private async void Worker()
        {
            _queueThreadActive = true;

            bool run = true;
            while (run)
            {
                // Each wake handles every message pending at that moment, so a count left over
                // from earlier releases only leads to an empty pass.
                await _queueEvent.WaitAsync();
                var message = Dequeue();
                while (message != null)
                {

                    switch (message)
                    {
                        case QueueStartMessage startMessage:
                            HandleStartMessage(startMessage);
                            break;
                        case QueueStopMessage stopMessage:
                            HandleStopMessage();
                            // Stopping ends both loops; HandleStopMessage has already emptied the
                            // queue and given any pending requests a null reply.
                            run = false;
                            break;
                        case OptibusQueueMessage optibusMessage:
                            // Awaited, so requests reach the connection one at a time in queue
                            // order.
                            await HandleOptibusMessage(optibusMessage);
                            break;
                        default:
                            throw new Exception("Unknown message type");
                    }

                    // Stop and exit thread if queue hs been closed, and we have no more messages to execute
                    if (!run)
                        break;

                    message = Dequeue();
                }
            }

            _queueThreadActive = false;
            State = QueueState.Stopped;
        }

        async Task HandleOptibusMessage(OptibusQueueMessage msg)
        {
            try
            {
                // A failure is returned inside the response rather than thrown, so the worker
                // keeps running and the caller's awaited task completes either way.
                var result = await Connection.Request(msg.Msg, msg.TimeOut);
                msg.CompletionSource.SetResult(new OptibusQueueResponse(msg, result));
            }
            catch (Exception ex)
            {
                msg.CompletionSource.SetResult(new OptibusQueueResponse(msg, null) { Exception = ex });
            }
        }

        void HandleStartMessage(QueueMessage msg)
        {
            // Only a pending start changes state; a start handled after a stop was enqueued leaves
            // Stopping as it is.
            if (State == QueueState.Starting)
            {
                State = QueueState.Running;
            }
        }

        void HandleStopMessage()
        {
            State = QueueState.Stopping;

            Clear();
        }

        /// <summary>
        /// Removes pending messages; each request's caller gets an empty reply instead of waiting.
        /// </summary>
        public void Clear()
        {
            while (_queueMessages.TryDequeue(out var message))
                (message as OptibusQueueMessage)?.CompletionSource.SetResult(new OptibusQueueResponse(message, null));
        }
    }
}
