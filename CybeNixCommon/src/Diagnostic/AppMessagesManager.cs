/*
 * Provides one process-wide collector of application messages. AddException and AddEvent both wrap
 * their input in an AppMessage and pass it to AddMessage. AddMessage stores it in the bounded
 * queue under a lock and then raises MessageGenerated. Messages returns the array built under the
 * same lock, so a reader never sees the queue halfway through a change.
 */
using System;
using System.Collections.Generic;

using CybeNix.Common;

namespace CybeNix.Diagnostic
{
    /// <summary>
    /// Collects the events and exceptions of the whole application, keeps the latest of them and
    /// hands each one to the MessageGenerated subscribers.
    /// </summary>
    public class AppMessagesManager
    {
        #region Nested types

        public class MessageGeneratedEventArgs : EventArgs
        {
            public AppMessage AppMessage { get; private set; }

            public MessageGeneratedEventArgs(AppMessage appMessage)
            {
                AppMessage = appMessage;
            }
        }

        #endregion

        #region Singleton object

        /// <summary>
        /// Created once by the static initializer; the private constructor keeps other code from
        /// making a second manager.
        /// </summary>
        private static readonly AppMessagesManager instance = new AppMessagesManager();
        public static AppMessagesManager Instance
        {
            get { return instance; }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Number of messages kept; older ones are dropped first.
        /// </summary>
        private const int MAX_KEPT_MESSAGES = 1000;

        private readonly LimitedQueue<AppMessage> messages = new LimitedQueue<AppMessage>(MAX_KEPT_MESSAGES);

        #endregion

        private AppMessagesManager() { }

        public event EventHandler<MessageGeneratedEventArgs> MessageGenerated;

        /// <summary>
        /// The kept messages, oldest first.
        /// </summary>
        public AppMessage[] Messages
        {
            get
            {
                lock (messages)
                {
                    return messages.ToArray();
                }
            }
        }

        public void AddException(Exception ex)
        {
            // The exception's message becomes the description, and its full ToString text, stack
            // trace included, becomes the only detail line; ex must not be null.
            AddMessage(new AppMessage(LoggingEventType.Error, ex.Message, new string[] { ex.ToString() }));
        }

        public void AddEvent(LoggingEventType loggingEventType, string description, string[] details = null)
        {
            AddMessage(new AppMessage(loggingEventType, description, details));
        }

        private void AddMessage(AppMessage appMessage)
        {
            lock (messages)
            {
                messages.Enqueue(appMessage);
            }
            // The handler is read into a local before the null check, so a subscriber removed
            // between the check and the call cannot lead to a call on null. It runs outside the
            // lock and on the caller's thread, so a slow subscriber does not hold up other
            // writers.
            EventHandler<MessageGeneratedEventArgs> handler = MessageGenerated;
            if (handler != null)
                handler(this, new MessageGeneratedEventArgs(appMessage));
        }
    }
}
