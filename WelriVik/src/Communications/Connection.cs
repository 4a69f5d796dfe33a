using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using WelriVik.optibus;

namespace WelriVik.Communications
{
    /// <summary>
    /// The active link to a stick or drive (App.CommsConnection), listed as a row while searching.
    /// Subclasses carry one Optibus exchange at a time; the list exchange and the link events are
    /// shared.
    /// </summary>
    public abstract class Connection : Master_ListView_Item
    {
        protected Connection() : base(false)
        {
            HasNavigation = false;
        }

        public event ConnectionLostEvent ConnectionLost;

        public event DriveConnectionLostEvent DriveConnectionLost;

        /// <summary>
        /// Raised after each message of a list exchange with the count done and the total.
        /// </summary>
        public event OptibusMessageProgressEvents OptibusMessageProgress;

        public string Name { get; protected set; } = "";

        public abstract bool IsConnected { get; }

        /// <summary>
        /// Sends one message and returns its reply, an error reply, or null when none came in time.
        /// </summary>
        public abstract Task<OptiBusMessage> SendAndReceiveMessage(OptiBusMessage msg, int timeoutMs = 1000);

        /// <summary>
        /// Sends the messages one by one, each waiting for its reply, so the list order matches the
        /// request order. When stopOnNull is set a null reply (timeout or failed write) ends the list,
        /// and when stopOnErrorMsg is set an error reply does; the reply that ended it is still in the
        /// list, so the caller sees where it stopped. Cancellation is checked only after a message
        /// finishes, so a message already being sent is never cut off; the partial list is returned.
        /// Progress is reported as progressOffset + messages done of progressTotal; -1 for either
        /// means 0 and the list's own count.
        /// </summary>
        public async Task<List<OptiBusMessage>> SendAndReceiveMessageList(List<OptiBusMessage> messageQueue, bool stopOnErrorMsg = true, bool stopOnNull = true,
            CancellationToken ct = default, int progressOffset = -1, int progressTotal = -1)
        {
            var returnList = new List<OptiBusMessage>();
            int offset = progressOffset < 0 ? 0 : progressOffset;
            int total = progressTotal < 0 ? messageQueue.Count : progressTotal;

            foreach (OptiBusMessage optiBusMessage in messageQueue)
            {
                OptiBusMessage receivedMessage = await SendAndReceiveMessage(optiBusMessage);
                returnList.Add(receivedMessage);
                OptibusMessageProgress?.Invoke(offset + returnList.Count, total);

                if (ct.IsCancellationRequested)
                {
                    return returnList;
                }

                if (stopOnNull && (receivedMessage == null)
                    || (stopOnErrorMsg && receivedMessage is OptiBusErrorMessageReply))
                {
                    return returnList;
                }
            }

            return returnList;
        }

        protected void OnConnectionLost()
        {
            ConnectionLost?.Invoke(this, EventArgs.Empty);
        }

        protected void OnDriveConnectionLost(object sender)
        {
            DriveConnectionLost?.Invoke(sender, EventArgs.Empty);
        }
    }
}
