/*
 * Contract for a component that sends arrays of T through a DataTransferProtocol under a
 * Scheduler, switched on and off explicitly, with events declared for activation and deactivation.
 */
using System;

namespace CybeNix.DataProcessing.Scheduling
{
    public interface IDataSender<T>
    {
        bool IsDataSendingOn { get; }
        SWorker SWorker { get; }
        void DataSendingOn(DataTransferProtocol<T> dtProtocol, Scheduler scheduler);
        void DataSendingOff();
        void SendData(T[] data);
        void EnableAutoSendingOff(long minDataToSend);
        void DisableAutoSendingOff();
        event EventHandler DataSendingActivated;
        event EventHandler DataSendingDeactivated;
    }
}
