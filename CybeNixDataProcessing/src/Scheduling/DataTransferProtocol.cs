using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace CybeNix.DataProcessing.Scheduling
{
    /// <summary>
    /// Hands data from one sender to several receivers. With internal sync on, each receiver has a
    /// send event that starts set and a receive event that starts unset, so the sender may write
    /// once before any receiver has to read.
    /// </summary>
    public class DataTransferProtocol<T>
    {
        // Cancellation token for notify about cancelling or stopping
        CancellationToken cancel;

        // Length of data to transfer
        int dataLength = -1;

        // Targets to be notified like data receivers
        Dictionary<DataReceiver<T>, Action<T[]>> actions = new Dictionary<DataReceiver<T>, Action<T[]>>();

        // Dictionaries to store boolean signals
        Dictionary<DataReceiver<T>, AutoResetEvent> sendSignals, receiveSignals;

        // To lock resurce security
        object resourceLock = new object();

        /// <summary>
        /// Only the first extra argument is kept as the data length; with none given it stays -1.
        /// </summary>
        public DataTransferProtocol(CancellationToken cancel, bool useInternalSync, params int[] dataLength)
        {
            this.cancel = cancel;
            if (useInternalSync)
            {
                sendSignals = new Dictionary<DataReceiver<T>, AutoResetEvent>();
                receiveSignals = new Dictionary<DataReceiver<T>, AutoResetEvent>();
            }
            if (dataLength.Length > 0)
                this.dataLength = dataLength[0];
        }

        public bool UseInternalSync
        {
            // Both dictionaries are created together in the constructor, so this is true only when
            // internal sync was asked for.
            get { return sendSignals != null && receiveSignals != null; }
        }

        public int DataLength
        {
            get { return dataLength; }
        }

        public CancellationToken Cancel
        {
            get { return cancel; }
        }

        public Action<T[]>[] Targets
        {
            get
            {
                // Returns a copy taken under the lock, so callers can iterate while targets are
                // added or removed.
                lock (resourceLock)
                    return actions.Values.ToArray();
            }
        }

        public void AddTarget(DataReceiver<T> dataReceiver)
        {
            lock (resourceLock)
            {
                actions[dataReceiver] = dataReceiver.ReceiverTarget();
                if (UseInternalSync)
                {
                    // Starts set so a new receiver does not block the sender's next RequestToSend.
                    sendSignals[dataReceiver] = new AutoResetEvent(true);
                    receiveSignals[dataReceiver] = new AutoResetEvent(false);
                }
            }
        }

        public bool RemoveTarget(DataReceiver<T> dataReceiver)
        {
            lock (resourceLock)
            {
                if (UseInternalSync && receiveSignals.ContainsKey(dataReceiver))
                {
                    // Sets both events before dropping them, so neither a receiver blocked in
                    // RequestToReceive nor a sender waiting for this receiver stays blocked.
                    sendSignals[dataReceiver].Set();
                    receiveSignals[dataReceiver].Set();
                    sendSignals.Remove(dataReceiver);
                    receiveSignals.Remove(dataReceiver);
                }
                return actions.Remove(dataReceiver);
            }

        }

        public void ClearTargets()
        {
            lock (resourceLock)
            {
                if (UseInternalSync)
                {
                    var targets = sendSignals.Keys.ToArray();
                    for (int i = 0; i < targets.Length; i++)
                    {
                        // Sets both events of every receiver before clearing, so neither a waiting
                        // sender nor a waiting receiver stays blocked.
                        sendSignals[targets[i]].Set();
                        receiveSignals[targets[i]].Set();
                    }
                    sendSignals.Clear();
                    receiveSignals.Clear();
                }
                actions.Clear();
            }
        }

        /// <summary>
        /// Blocks until every receiver has signalled completion of its last read. The events are
        /// auto-reset, so each wait consumes that receiver's signal. With no receiver it returns
        /// at once.
        /// </summary>
        public void RequestToSend()
        {
            if (!cancel.IsCancellationRequested && UseInternalSync)
            {
                // The events are taken under the lock, and waited for outside it.
                AutoResetEvent[] signals;
                lock (resourceLock)
                    signals = sendSignals.Values.ToArray();
                if (signals.Length > 0)
                    WaitHandle.WaitAll(signals);
            }
        }

        public void SignalSendingCompletion()
        {
            if (!cancel.IsCancellationRequested && UseInternalSync)
            {
                AutoResetEvent[] signals;
                lock (resourceLock)
                    signals = receiveSignals.Values.ToArray();
                for (int i = 0; i < signals.Length; i++)
                    signals[i].Set();
            }
        }

        public void RequestToReceive(DataReceiver<T> dataReceiver)
        {
            // Throws KeyNotFoundException if the receiver was never added or has already been
            // removed.
            if (!cancel.IsCancellationRequested && UseInternalSync)
            {
                AutoResetEvent signal;
                lock (resourceLock)
                    signal = receiveSignals[dataReceiver];
                signal.WaitOne();
            }
        }

        public void SignalReceivingCompletion(DataReceiver<T> dataReceiver)
        {
            if (!cancel.IsCancellationRequested && UseInternalSync)
                lock (resourceLock)
                    sendSignals[dataReceiver].Set();
        }

    }
}
