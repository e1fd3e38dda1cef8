using Queues;
using Xunit;

namespace CybeNix.Tests
{
    public class QueuesTests
    {
        [Fact]
        public void CBuffer_WrapsKeepingTheNewestValues_AndRefusesOverrunInBasicMode()
        {
            var overwrittable = new CBuffer<int>(4, Mode.BasicOverwrittable);
            overwrittable.EnqueueValues(new[] { 1, 2, 3 });
            overwrittable.EnqueueValues(new[] { 4, 5, 6 });
            // With capacity 4, six values leave only the newest four, and TotalCount still counts
            // all six.
            Assert.Equal(new[] { 3, 4, 5, 6 }, overwrittable.Values);
            Assert.Equal(6, overwrittable.TotalCount);

            var basic = new CBuffer<int>(4, Mode.Basic);
            basic.EnqueueValues(new[] { 1, 2, 3 });
            // Three values held plus two more would exceed 4, so Basic mode throws rather than
            // overwrite.
            Assert.Throws<QueueOverrunException>(() => basic.EnqueueValues(new[] { 4, 5 }));
            bool over;
            Assert.Equal(new[] { 1, 2 }, basic.DequeueFirstValues(2, out over));
            // After two dequeues only 3 remains, so three more values fill the buffer exactly.
            basic.EnqueueValues(new[] { 4, 5, 6 });
            Assert.Equal(new[] { 3, 4, 5, 6 }, basic.Values);
        }
    }
}
