/*
 * Pairs a data consumer with the stream type it asks for, stored together as one value.
 */
namespace CybeNix.Common
{
    public struct ConsumerRequest<T>
    {
        public IDataConsumer<T> dataConsumer;
        public StreamType streamType;
        public ConsumerRequest(IDataConsumer<T> dc, StreamType streamType)
        {
            this.dataConsumer = dc;
            this.streamType = streamType;
        }
    }
}
