/*
 * Predicates sort ZedGraph objects by the GraphItemTypes value stored in their Tag, or for curves
 * by the curve's own kind, and two helpers switch an object's IsVisible flag. Each check takes one
 * item and returns a bool, and each helper takes one item and returns nothing.
 */
using ZedGraph;

#pragma warning disable 1591

namespace CybeNix.GUI
{
    /// <summary>
    /// Each check matches exactly one GraphItemTypes value, so an item tagged with any other value
    /// fails all seven.
    /// </summary>
    static class GraphItemChecks
    {
        public static bool IsSpikeEvents(GraphObj item)
        {
            // The `is` test runs before the cast, so a null Tag or a Tag of another type returns
            // false instead of throwing.
            if (item.Tag is GraphItemTypes && (GraphItemTypes)item.Tag == GraphItemTypes.SpikeEvents)
                return true;
            return false;
        }

        public static bool IsBurstEvents(GraphObj item)
        {
            if (item.Tag is GraphItemTypes && (GraphItemTypes)item.Tag == GraphItemTypes.BurstEvents)
                return true;
            return false;
        }

        public static bool IsNetBurstEvents(GraphObj item)
        {
            if (item.Tag is GraphItemTypes && (GraphItemTypes)item.Tag == GraphItemTypes.NetBurstEvents)
                return true;
            return false;
        }

        public static bool IsArtifactEvents(GraphObj item)
        {
            if (item.Tag is GraphItemTypes && (GraphItemTypes)item.Tag == GraphItemTypes.ArtifactEvents)
                return true;
            return false;
        }

        public static bool IsRasterChLabel(GraphObj item)
        {
            if (item.Tag is GraphItemTypes && (GraphItemTypes)item.Tag == GraphItemTypes.RasterChLabel)
                return true;
            return false;
        }

        public static bool IsRasterChRowLabel(GraphObj item)
        {
            // Row and column titles carry an object[] whose first element is their type.
            if (item.Tag is object[] && ((object[])item.Tag)[0] is GraphItemTypes && (GraphItemTypes)((object[])item.Tag)[0] == GraphItemTypes.RasterChRowLabel)
                return true;
            return false;
        }

        public static bool IsRasterTics(GraphObj item)
        {
            if (item.Tag is GraphItemTypes && (GraphItemTypes)item.Tag == GraphItemTypes.RasterTics)
                return true;
            return false;
        }

        /// <summary>
        /// Bar and line checks read flags on the CurveItem itself, not its Tag.
        /// </summary>
        public static bool IsBarItem(CurveItem item)
        {
            if (item.IsBar)
                return true;
            return false;
        }

        public static bool IsLineItem(CurveItem item)
        {
            if (item.IsLine)
                return true;
            return false;
        }
    }

    /// <summary>
    /// Each helper sets one fixed IsVisible value, so calling either one twice has the same effect
    /// as calling it once.
    /// </summary>
    static class GraphItemVisibility
    {
        public static void ShowItem(GraphObj item)
        {
            item.IsVisible = true;
        }

        public static void HideItem(GraphObj item)
        {
            item.IsVisible = false;
        }
    }
}
