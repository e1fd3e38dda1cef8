using System;
using System.Collections.Generic;

namespace Queues
{
    /// <summary>
    /// The exception that is thrown when a Queue method times out on wait.
    /// </summary>
    public class QueueTimeoutException : Exception
    {
        /// <summary>
        /// Each exception type offers a parameterless constructor with a fixed message; the
        /// underrun, overrun and removed-data types also accept a custom message.
        /// </summary>
        public QueueTimeoutException() : base("Queue method timed out on wait.") { }
    }

    /// <summary>
    /// The exception that is thrown when the buffer size limit has been exceeded.
    /// </summary>
    public class QueueSizeLimitException : Exception
    {
        /// <summary>
        /// Raised only when growing would exceed a SizeLimit other than -1.
        /// </summary>
        public QueueSizeLimitException() : base("The buffer size limit has been exceeded.") { }
    }

    /// <summary>
    /// The exception that is thrown when a queue method tries to read more data that currently available in the buffer.
    /// </summary>
    public class QueueUnderrunException : Exception
    {
        public QueueUnderrunException() : base("The buffer is underrun.") { }
        public QueueUnderrunException(string message) : base(message) { }
    }

    /// <summary>
    /// The exception that is thrown when a queue method is trying to enqueue more data inside the buffer than the present size.
    /// </summary>
    public class QueueOverrunException : Exception
    {
        public QueueOverrunException() : base("The buffer is overrun.") { }
        public QueueOverrunException(string message) : base(message) { }
    }

    /// <summary>
    /// The exception that is thrown when a queue method tries to request for data that have been already dequeued and can not be rider anymore.
    /// </summary>
    public class QueueRemovedDataRequestException : Exception
    {
        /// <summary>
        /// Raised when a requested data number is older than the oldest value still held for any
        /// consumer.
        /// </summary>
        public QueueRemovedDataRequestException() : base("The requested data have been already dequeued and can not be accessed anymore.") { }
        public QueueRemovedDataRequestException(string message) : base(message) { }
    }
}
