/*
 * Names the analysis pages and ties each page except None and AnyTabPage to an
 * AnalysisTabPageAttribute that sets its channel coordinate type, which axis commands it enables,
 * whether its file path and duration can be edited and which graph item types it allows. Every
 * attributed page allows file path double-clicking. Only RecorderPage and ReplayViewRawTabPage use
 * Raw coordinates; the rest use PeakDetected.
 */
using CybeNix.Common;

namespace CybeNix.GUI
{
    /// <summary>
    /// The sbyte storage limits values to -128..127. The negative values sit outside the 0..5 tab
    /// range.
    /// </summary>
    public enum AnalysisPage : sbyte
    {
        None = -1,
        /// <summary>
        /// RecorderPage is the only page whose file path and duration can be modified.
        /// </summary>
        [AnalysisTabPageAttribute(ChCoordsTypes.Raw, XAxisCommandEnabled = false, YAxisCommandEnabled = true, FilePathModifiable = true, FilePathDoubleClicking = true, DurationModifiable = true, AllowedGraphItemTypes = new GraphItemTypes[] { GraphItemTypes.ArtifactEvents, GraphItemTypes.SpikeEvents, GraphItemTypes.BurstEvents, GraphItemTypes.NetBurstEvents })]
        RecorderPage = -2,
        /// <summary>
        /// The only page with both axis commands enabled. It allows the same four graph item types
        /// as RecorderPage but keeps its file path and duration fixed.
        /// </summary>
        [AnalysisTabPageAttribute(ChCoordsTypes.Raw, XAxisCommandEnabled = true, YAxisCommandEnabled = true, FilePathModifiable = false, FilePathDoubleClicking = true, DurationModifiable = false, AllowedGraphItemTypes = new GraphItemTypes[] { GraphItemTypes.ArtifactEvents, GraphItemTypes.SpikeEvents, GraphItemTypes.BurstEvents, GraphItemTypes.NetBurstEvents })]
        ReplayViewRawTabPage = 0,
        /// <summary>
        /// SpikeStatisticsTabPage and IsiTabPage set no AllowedGraphItemTypes.
        /// </summary>
        [AnalysisTabPageAttribute(ChCoordsTypes.PeakDetected, XAxisCommandEnabled = false, YAxisCommandEnabled = false, FilePathModifiable = false, FilePathDoubleClicking = true, DurationModifiable = false)]
        SpikeStatisticsTabPage = 1,
        /// <summary>
        /// Allows only artifact and network burst events, not spike or burst events, and enables
        /// only the X axis command.
        /// </summary>
        [AnalysisTabPageAttribute(ChCoordsTypes.PeakDetected, XAxisCommandEnabled = true, YAxisCommandEnabled = false, FilePathModifiable = false, FilePathDoubleClicking = true, DurationModifiable = false, AllowedGraphItemTypes = new GraphItemTypes[] { GraphItemTypes.ArtifactEvents , GraphItemTypes.NetBurstEvents })]
        RasterTabPage = 2,
        /// <summary>
        /// Set the same as RasterTabPage.
        /// </summary>
        [AnalysisTabPageAttribute(ChCoordsTypes.PeakDetected, XAxisCommandEnabled = true, YAxisCommandEnabled = false, FilePathModifiable = false, FilePathDoubleClicking = true, DurationModifiable = false, AllowedGraphItemTypes = new GraphItemTypes[] { GraphItemTypes.ArtifactEvents, GraphItemTypes.NetBurstEvents })]
        AfrTabPage = 3,
        /// <summary>
        /// Set the same as SpikeStatisticsTabPage.
        /// </summary>
        [AnalysisTabPageAttribute(ChCoordsTypes.PeakDetected, XAxisCommandEnabled = false, YAxisCommandEnabled = false, FilePathModifiable = false, FilePathDoubleClicking = true, DurationModifiable = false)]
        IsiTabPage = 4,
        /// <summary>
        /// AnyTabPage and None carry no AnalysisTabPageAttribute.
        /// </summary>
        AnyTabPage = 5,
    }
}
