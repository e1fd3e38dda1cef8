/*
 * Checks how MeaChip maps electrode coordinates to numeric tags and back, and that a chip keeps
 * the channel labeling convention it is built with.
 */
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
            // Enabled electrodes are (1,1), (1,3), (2,1) and (2,2), read row by row, so they take
            // tags 0 to 3 in that order; (1,2) is disabled and gets no tag.
            var chip = new MeaChip(new[]
            {
                new[] { true, false, true },
                new[] { true, true, false },
            });
            ChCoord[] chs = { new ChCoord(1, 1), new ChCoord(1, 3), new ChCoord(2, 1), new ChCoord(2, 2) };
            Assert.Equal(new ushort[] { 0, 1, 2, 3 }, chip.ChsToTags(chs));
            Assert.Equal(chs, chip.TagsToChs(new ushort[] { 0, 1, 2, 3 }));
            Assert.Equal(new ChCoord(2, 2), chip.TagToCh(chip.ChToTag(new ChCoord(2, 2))));
            // A disabled electrode has no entry, so its lookup throws instead of giving a default
            // tag.
            Assert.Throws<KeyNotFoundException>(() => chip.ChToTag(new ChCoord(1, 2)));
        }

        [Fact]
        public void MeaChip_KeepsTheLabelingConventionItIsMadeWith()
        {
            // As a chip of another provider is read from a file.
            var read = new MeaChip(new[] { new[] { true, true } }, MeaSystem.Unknown, ChLabelingConventions.MultiChannelSystems, new Cluster[0]);
            Assert.Equal(ChLabelingConventions.MultiChannelSystems, read.ChLabelingConvention);
            // The label at layout row 0, column 1 must equal the one the helper computes for
            // indexes 0 and 1 under the same convention.
            Assert.Equal(Common.Utilities.ManageChCoords.GetChannelLabel(ChLabelingConventions.MultiChannelSystems, 0, 1), read.LayoutChLabels[0][1]);
            var grid = new MeaChip(2, 2, MeaSystem.Unknown, ChLabelingConventions.None, new Cluster[0]);
            Assert.Equal(ChLabelingConventions.None, grid.ChLabelingConvention);
        }
    }
}
