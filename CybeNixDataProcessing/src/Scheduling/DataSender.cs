using System;
using System.Linq;
using System.Threading;

namespace CybeNix.DataProcessing.Scheduling
{
   /// <summary>
   /// Pushes data blocks to every receiver registered on the current protocol; all state changes go
   /// through syncRoot.
   /// </summary>
   public class DataSender<T> : IDataSender<T>
   {
      public bool IsDataSendingOn
      {
         get
         {
            bool isDataSendingOn;
            bool lockTaken = false;
            try
            {
               Monitor.Enter(syncRoot, ref lockTaken);
               // Sending is on only while a protocol is attached and not cancelled.
               isDataSendingOn = dtProtocol!=null && !dtProtocol.Cancel.IsCancellationRequested;
            }
            finally
            {
               if (lockTaken) Monitor.Exit(syncRoot);
            }
            return isDataSendingOn;
         }
      }

      protected SWorker sWorker = new SWorker("DataSender");

      protected DataTransferProtocol<T> dtProtocol;

      protected long remDataToSend;

      /// <summary>
      /// -1 means automatic switch-off is disabled.
      /// </summary>
      protected long minDataToSend = -1;

      protected object syncRoot = new object();

      public SWorker SWorker
      {
         get { return sWorker; }
      }

      /// <summary>
      /// The scheduler parameter is not used by this method.
      /// </summary>
      public void DataSendingOn(
         DataTransferProtocol<T> dtProtocol,
         Scheduler scheduler = null
         )
      {
         bool lockTaken = false;
         try
         {
            Monitor.Enter(syncRoot, ref lockTaken);
            this.dtProtocol = dtProtocol;
            // The event is raised while syncRoot is held, so handlers run inside the lock.
            if (DataSendingActivated != null)
               DataSendingActivated(this, EventArgs.Empty);
         }
         finally
         {
            if (lockTaken) Monitor.Exit(syncRoot);
         }
      }

      public void DataSendingOff()
      {
         bool lockTaken = false;
         try
         {
            Monitor.Enter(syncRoot, ref lockTaken);
            if (dtProtocol != null)
            {
               // 1) Discard pending children, so that their 'await' won't ever execute.
               dtProtocol.ClearTargets();
               // 2) Reset dataflow state to inactive
               dtProtocol = null;
               if (DataSendingDeactivated != null)
                  DataSendingDeactivated(this, EventArgs.Empty);
            }
         }
         finally
         {
            if (lockTaken) Monitor.Exit(syncRoot);
         }
      }

      // Issues 'await continuations', i.e. requests to transfer data along with sending the data.
      public void SendData(T[] data)
      {
         //lock used to avoid dataflow changes on the side of receiver while sending. Typically here the data ar being copied to the 
         //receiver variable.
         bool lockTaken = false;
         try
         {
            Monitor.Enter(syncRoot, ref lockTaken);
            // Transfer data only when the transfer process is on since it may take a while to complete it in the meantime the state of 
            // the dataflow may have changed to inactive
            if (IsDataSendingOn)
            {
               // Alias the children to reduce pressure on the underlined protocol locks.
               //The receiver waits untill the first lambda = sender.Send(data) in the 
               //collections belonging to the protocol is recorded before allocating a thread
               //to run the lambda here.
               DataTransferProtocol<T> currentProtocol = dtProtocol;
               // The target list is read before RequestToSend, so receivers added later miss this
               // block.
               Action<T[]>[] children = dtProtocol.Targets;
               dtProtocol.RequestToSend();
               foreach (var child in children)
                  child(data);
               
               if (minDataToSend != -1)
               {
                  // Counts elements sent; once the total reaches minDataToSend, sending turns off
                  // and the counter resets. With 1000 and blocks of 300, the fourth block turns it
                  // off.
                  remDataToSend -= data.Length;
                  if (remDataToSend <= 0)
                  {
                     remDataToSend = minDataToSend;
                     // Sets dtProtocol to null, which is why the completion signal below uses the
                     // local copy.
                     DataSendingOff();
                  }
               }

               // Child threads are detached from the parent by protocol.
               // That is, the parent will not wait till the data is form the shared buffer to become free.
               currentProtocol.SignalSendingCompletion();
            }

         }
         finally
         {
            if (lockTaken) Monitor.Exit(syncRoot);
         }
      }

      /// <summary>
      /// Turns sending off after minDataToSend elements have been sent.
      /// </summary>
      public void EnableAutoSendingOff(long minDataToSend)
      {
         bool lockTaken = false;
         try
         {
            Monitor.Enter(syncRoot, ref lockTaken);
            this.minDataToSend = minDataToSend;
            remDataToSend = minDataToSend;
         }
         finally
         {
            if (lockTaken) Monitor.Exit(syncRoot);
         }
      }

      public void DisableAutoSendingOff()
      {
         bool lockTaken = false;
         try
         {
            Monitor.Enter(syncRoot, ref lockTaken);
            minDataToSend = -1;
         }
         finally
         {
            if (lockTaken) Monitor.Exit(syncRoot);
         }

      }

      public event EventHandler DataSendingActivated;

      public event EventHandler DataSendingDeactivated;
   }
}
