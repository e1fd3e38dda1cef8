using System;
using System.ComponentModel;

using CybeNix.Common;

namespace CybeNix.Acquisition
{
    /// <summary>
    /// Common surface over acquisition board models. The events report data, buffer pressure, loss,
    /// errors and settings progress.
    /// </summary>
    public interface IAcqBoard
    {
        AcqBoardModel AcqBoardModel { get; }
        int Id { get; }
        string SN { get; }
        int ChSampleLength { get; }
        int DataChunkLength { get; }
        bool IsOpen { get; }
        BcSerialPort BcSerialPort { get; }
        bool IsSerialInitialized { get; }
        bool IsMsgLoggingEnabled { get; set; }

        /// <summary>
        /// Buffer load
        /// [0,1]
        /// </summary>
        double BufferLevel { get; }
        bool IsAvailable(int index);

        void Open();
        bool TryOpen();
        void InitAcq(BcDataProtocol protocol);
        void Start();
        void Stop();
        void Close();

        void SerialInit(BcSerialPort bcSerialPort);
        void SerialWrite(params byte[] data);

        //maxLength is simply a hint!
        //Make no assumptions on the length of (data)! It depends on the bytes that already were in the FIFO,
        //how many arrived during a data collection period, and the underlying driver!
        void SerialRead(out byte[] data, int maxLength);
        void SerialRead(out byte[] data);//returns all avaliable
        void SerialFlush();
        void SerialWaitForMsgReady(int nBytes);

        /// <summary>
        /// TakeLock reports success as a bool; pair each successful take with ReleaseLock.
        /// </summary>
        bool TakeLock();
        void ReleaseLock();

        event EventHandler<DataAcquiredEventArgs> DataAcquired;
        event EventHandler<EventArgs> AcqBufferCritical;
        event EventHandler<EventArgs> DataAcquisitionLoss;
        event EventHandler<EventArgs> DataAcquisitionError;
        event EventHandler<ProgressChangedEventArgs> UpdatingSettings;
    }
}
