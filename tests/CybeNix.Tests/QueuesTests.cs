/*
 * Tests the circular buffers of Queues. CBuffer keeps the newest values when overwriting is
 * allowed and rejects overruns otherwise. CBufferSlim and MultiCBufferSlim stream data between
 * producer and consumer tasks while blocking on a full or empty buffer. A demultiplexed block that
 * crosses the end of the ring keeps its order.
 */
using System.Threading;
using System.Threading.Tasks;
using Queues;
using Xunit;

namespace CybeNix.Tests
{
    public class QueuesTests
    {
        [Fact]
        public void CBuffer_WrapsKeepingTheNewestValues_AndRefusesOverrunInBasicMode()
        {
            // The buffer holds 4 values. Six values are enqueued, so the two oldest are
            // overwritten.
            var overwrittable = new CBuffer<int>(4, Mode.BasicOverwrittable);
            overwrittable.EnqueueValues(new[] { 1, 2, 3 });
            overwrittable.EnqueueValues(new[] { 4, 5, 6 });
            Assert.Equal(new[] { 3, 4, 5, 6 }, overwrittable.Values);
            // TotalCount counts every value ever enqueued (6), not only those still held.
            Assert.Equal(6, overwrittable.TotalCount);

            var basic = new CBuffer<int>(4, Mode.Basic);
            basic.EnqueueValues(new[] { 1, 2, 3 });
            // 3 held plus 2 more exceed 4, so the enqueue throws and adds nothing: 1, 2 are still
            // dequeued first.
            Assert.Throws<QueueOverrunException>(() => basic.EnqueueValues(new[] { 4, 5 }));
            bool over;
            Assert.Equal(new[] { 1, 2 }, basic.DequeueFirstValues(2, out over));
            // After 1 and 2 are removed, one value is held and three more fill exactly 4.
            basic.EnqueueValues(new[] { 4, 5, 6 });
            Assert.Equal(new[] { 3, 4, 5, 6 }, basic.Values);
        }

        /// <summary>
        /// A producer and a consumer streaming through a full blocking buffer, as the board data
        /// (CBufferSlim) and the offline detection's raw data (MultiCBufferSlim) do.
        /// </summary>
        [Fact]
        public void BlockingBuffers_ProducerAndConsumerStreamThroughAFullBuffer()
        {
            var consumer = new object();
            var cancel = new CancellationTokenSource();
            // 200 bytes hold 50 frames of 4 bytes. 20000 frames pass through, so the producer must
            // block whenever the buffer is full.
            var bytes = new CBufferSlim<byte>(4 * 50, Mode.BlockingAll, new[] { consumer }, cancel.Token);
            // Both signal sizes are set to one 4-byte frame, the unit each task moves.
            bytes.SetDequeueSignal(consumer, 4);
            bytes.EnqueueSignal = 4;
            // Two rows of 32 samples each. Every enqueue adds 4 samples to each row.
            var samples = new MultiCBufferSlim<short>(32, Mode.BlockingAll, 2, new[] { consumer }, cancel.Token);
            bool over;
            Task[] tasks =
            {
                Task.Run(() => { for (int i = 0; i < 20000; i++) bytes.EnqueueValues(new byte[] { (byte)i, 0, 0, 0 }); }),
                Task.Run(() => { for (int i = 0; i < 20000; i++) Assert.Equal((byte)i, bytes.DequeueFirstValues(consumer, 4, out over)[0]); }),
                Task.Run(() => { for (int i = 0; i < 20000; i++) samples.EnqueueValues(new[] { new short[] { (short)i, 0, 0, 0 }, new short[4] }); }),
                Task.Run(() => { for (int i = 0; i < 20000; i++) Assert.Equal((short)i, samples.DequeueFirstValues(consumer, 4, out over)[0][0]); }),
            };
            // Asserts inside the tasks fault them, and WaitAll rethrows the fault. The 20 s
            // timeout catches a task blocked for good.
            bool finished = Task.WaitAll(tasks, 20000);
            // Cancelling the token given to both buffers releases any task still waiting in them.
            cancel.Cancel();
            Assert.True(finished, "a producer or a consumer waits for ever");
        }

        [Fact]
        public void MultiCBufferSlim_InterleavedBlockWrappingTheRing_KeepsItsOrder()
        {
            var consumer = new object();
            bool over;
            // A 4-slot ring with 2 rows.
            var buffer = new MultiCBufferSlim<short>(4, Mode.Growable, 2, new[] { consumer });
            // The input alternates rows: 1, 2, 3 go to row 0 and 10, 20, 30 to row 1.
            buffer.EnqueueValuesDeMux(new short[] { 1, 10, 2, 20, 3, 30 }, 3);
            buffer.DequeueFirstValues(consumer, 3, out over);
            // Three slots were used and then freed, so these three frames cross the end of the
            // 4-slot ring.
            buffer.EnqueueValuesDeMux(new short[] { 4, 40, 5, 50, 6, 60 }, 3);
            short[][] rows = buffer.DequeueFirstValues(consumer, 3, out over);
            Assert.Equal(new short[] { 4, 5, 6 }, rows[0]);
            Assert.Equal(new short[] { 40, 50, 60 }, rows[1]);
        }
    }
}
