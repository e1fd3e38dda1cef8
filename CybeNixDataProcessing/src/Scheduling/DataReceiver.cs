using System;
using System.Threading;

namespace CybeNix.DataProcessing.Scheduling
{
   /// <summary>
   /// Base class for a consumer that takes data blocks from a DataTransferProtocol on its own
   /// thread.
   /// </summary>
   public abstract class DataReceiver<T>
   {
      private object syncRoot = new object();
      protected DataTransferProtocol<T> dtProtocol;
      protected T[] receivedData;
      private volatile Action function;
      AutoResetEvent autoGoOffWhenReceiverStopped;

      public abstract Action ConsumeCycleTarget();

      public virtual void StartDataReceiving(DataTransferProtocol<T> dtProtocol)
      {
         // If actual receiving activity underway 
         StartReceiving(dtProtocol);

         // Transfer control to the consumer thread.
         Consume();
      }

      //The use of AutoResetEvent is a solution to catch the closing of a loop in a receiver that is closed and reopened immediately afterwards.
      public virtual void StartDataReceiving(AutoResetEvent autoResetEvent, DataTransferProtocol<T> dtProtocol) 
      {
         // If actual receiving activity underway 
         StartReceiving(dtProtocol);
         // Signalled after the previous consumer loop has ended and the new one is prepared, but
         // before Consume starts.
         autoResetEvent.Set();

         // Transfer control to the consumer thread.
         Consume();
      }

      /// <summary>
      /// Serialised by syncRoot so a restart cannot overlap a stop.
      /// </summary>
      private void StartReceiving(DataTransferProtocol<T> dtProtocol)
      {
         bool lockTaken = false;
         try
         {
            Monitor.Enter(syncRoot, ref lockTaken);

            // If actual receiving activity underway 
            if (autoGoOffWhenReceiverStopped == null)
               autoGoOffWhenReceiverStopped = new AutoResetEvent(false);
            else
            {
               // On a restart the previous loop is stopped and awaited before the state is
               // replaced; syncRoot is released during the wait so the old loop can exit.
               StopDataReceiving();
               // Wait for the child task to finish (if one exists and it is still running).
               Monitor.Exit(syncRoot);
               lockTaken = false;
               autoGoOffWhenReceiverStopped.WaitOne();
               Monitor.Enter(syncRoot, ref lockTaken);
               autoGoOffWhenReceiverStopped = new AutoResetEvent(false);

            }
            
            // Remember about data transfer protocol.
            this.dtProtocol = dtProtocol;
            // The consume action is fixed once per start; setting it to null later ends the loop.
            function = ConsumeCycleTarget();
            // Runs the preparation action returned by PreConsumeTarget before any data is
            // consumed.
            PreConsumeTarget()();
         }
         finally
         {
            if (lockTaken) Monitor.Exit(syncRoot); 
         }
      }

      /// <summary>
      /// Clears the consume action and unregisters this receiver; a Consume loop still running
      /// exits on its next pass.
      /// </summary>
      public virtual void StopDataReceiving()
      {
         // Assing null to function, what causes 'Consume' is to stop if has been invokeds.
         // Communicate stopping in the data transfer protocol.
         bool lockTaken = false;
         try
         {
            Monitor.Enter(syncRoot, ref lockTaken);
            function = null;
            // Requires dtProtocol to have been set by a previous start.
            dtProtocol.RemoveTarget(this);
         }
         finally
         {
            if (lockTaken) Monitor.Exit(syncRoot); 
         }
      }

      /// <summary>
      /// The delegate only stores a reference to the sent array; it does not copy it.
      /// </summary>
      public Action<T[]> ReceiverTarget()
      {
         return delegate(T[] sentData)
         {
            receivedData = sentData;
         };
      }

      /// <summary>
      /// Loops until cancellation or a stop, then signals the waiting restart through the event.
      /// </summary>
      void Consume()
      {
         while (true)
         {
            // Confirm the intention to send data, and put the receive into the waiting list for a decision.
            dtProtocol.RequestToReceive(this);

            // Lock current thread to the data transfer protocol. 
            bool lockTaken = false;
            try
            {
               Monitor.Enter(syncRoot, ref lockTaken);

               // Actually consume data if have been effectively sent and the receiving has not been interruped (signalCancel) 
               if (!dtProtocol.Cancel.IsCancellationRequested && function != null)
                  function();
               else // otherwise stop Consume
                  break;
            }
            finally
            {
               if (lockTaken) Monitor.Exit(syncRoot); 
            }
            // Only one child can await for reveiving of data at a time!
            dtProtocol.SignalReceivingCompletion(this);
         }
         // Releases a StartReceiving that is waiting for this loop to finish.
         autoGoOffWhenReceiverStopped.Set();
      }

      /// <summary>
      /// Override to run setup work under the lock before consuming starts; the default does
      /// nothing.
      /// </summary>
      public virtual Action PreConsumeTarget()
      {
         return delegate { };
      }

   }
}
