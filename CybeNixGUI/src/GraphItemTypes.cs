/*
 * Defines serializable enumerations for the kinds of items drawn on graphs, the kinds of graphs,
 * and the ways graphs can be arranged.
 */
using System;
using CybeNix.Common;

namespace CybeNix.GUI
{
    /// <summary>
    /// Stored as a byte, so this enumeration can hold at most 256 members.
    /// </summary>
    [Serializable]
    public enum GraphItemTypes : byte
    {
        ArtifactEvents,
        SpikeEvents,
        BurstEvents,
        NetBurstEvents,
        RasterChLabel,
        RasterChRowLabel,
        RasterTics,
        Cursors,
        StimulationSignPointer
    }

    [Serializable]
    public enum GraphTypes
    {
        RawData,
        AverageFiringRate,
        RasterPlot,
        /// <summary>
        /// None comes last, so adding a graph type above it changes None's numeric value.
        /// </summary>
        None
    }

    [Serializable]
    public enum GraphsArrangements
    {
        /// <summary>
        /// Info gives the display text; None has no Info entry.
        /// </summary>
        [Info("Vertically")]VerticalAlignment,
        [Info("Maximizing")]MaxGraphSize,
        [Info("Keeping Layout")]DeviceLayout,
        None
    }
}
