/*
 * Declares both ends of a data exchange keyed by StreamType. Consumers are registered with a
 * producer per stream type, and the producer tells them through IDataConsumer when production
 * starts, stops and when new data is ready. Each notification passes the producer back, so the
 * consumer can call DataRequest on it.
 */
namespace CybeNix.Common
{
    public interface IDataProducer<T>
    {
        //--- general managment ---//
        void InitializeAsProducer();

        //--- consumer registration ---//
        void AddConsumerRequest(IDataConsumer<T> dataConsumer, StreamType streamType);
        void RemoveConsumerRequest(IDataConsumer<T> dataConsumer, StreamType streamType);

        //--- consumer notification ---//
        void DataProductionStarted(StreamType streamType);
        void DataProductionStopped(StreamType streamType);

        //--- data exchange ---//
        void DataRequest(IDataConsumer<T> dataConsumer, StreamType streamType, long nRequestedData);
        void DataRequest(IDataConsumer<T> dataConsumer, StreamType streamType);

        //--- from producer to itself ---//
        void NewDataProduced(StreamType streamType, int nData);

        //--- from interface to producer ---//
        void NewDataReceived(IDataConsumer<T> dataConsumer, StreamType streamType, long nReceivedData);
        /// <summary>
        /// The counting queries are split: the current and available counts take a ConsumerRequest
        /// for a single consumer, while the sent count is kept per stream type only.
        /// </summary>
        long GetCurrentDataNumber(ConsumerRequest<T> consumerRequest);
        long GetNSentData(StreamType streamType);
        long GetNAvailableData(ConsumerRequest<T> consumerRequest);
        T[] GetData();
        /// <summary>
        /// Exposes the data as a raw byte pointer, so both implementers and callers need an unsafe
        /// context.
        /// </summary>
        unsafe byte* GetDataPointer();
        long GetNProducedData();
    }

    public interface IDataConsumer<T>
    {
        //--- notification ---//
        void DataProductionStarted(IDataProducer<T> dataProducer, StreamType dataType);
        void DataProductionStopped(IDataProducer<T> dataProducer, StreamType dataType);

        //--- notification ---//
        void DataReady(IDataProducer<T> dataProducer, StreamType streamType, long numberOfNewFrames);
    }
}
