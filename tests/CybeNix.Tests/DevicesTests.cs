using System.Collections.Generic;
using CybeNix.Common;
using CybeNix.Devices;
using Xunit;

namespace CybeNix.Tests
{
    public class DevicesTests
    {
        [Fact]
        public void MeaChip_TagsNumberTheEnabledElectrodesRowByRow()
        {
            // Tags count the enabled electrodes row by row from 0, so (1, 3) is 1 and (2, 1) is 2.
            // The disabled (1, 2) has no tag.
            var chip = new MeaChip(new[]
            {
                new[] { true, false, true },
                new[] { true, true, false },
            });
            ChCoord[] chs = { new ChCoord(1, 1), new ChCoord(1, 3), new ChCoord(2, 1), new ChCoord(2, 2) };
            Assert.Equal(new ushort[] { 0, 1, 2, 3 }, chip.ChsToTags(chs));
            Assert.Equal(chs, chip.TagsToChs(new ushort[] { 0, 1, 2, 3 }));
            Assert.Equal(new ChCoord(2, 2), chip.TagToCh(chip.ChToTag(new ChCoord(2, 2))));
            Assert.Throws<KeyNotFoundException>(() => chip.ChToTag(new ChCoord(1, 2)));
        }
    }
}
