/*
 * Checks clusters of channel coordinates for shared channels and for a filled rectangular shape.
 * Every method maps channels onto a local grid by subtracting the TopRow and LeftCol of a
 * surrounding rectangle, so index [0][0] is that rectangle's top-left cell, and then marks or
 * scans the cells. OverlapWith delegates to OverlapWithAny, and AreAllSolidRect calls IsSolidRect
 * once per cluster. Each call builds its own grid, and no state is kept between calls.
 */
using System;
using System.Linq;

using CybeNix.Common;

namespace CybeNix.DataProcessing
{
    /// <summary>
    /// Provides method for <see cref="ICluster"/>
    /// </summary>
    public static class ClusterExtensions
    {
        /// <summary>
        /// Determine whether cluster overlap with any other cluster
        /// </summary>
        /// <param name="cluster"></param>
        /// <param name="clusters"></param>
        /// <returns></returns>
        public static bool OverlapWithAny(this ICluster cluster, ICluster[] clusters)
        {
            // An empty cluster shares no channel, so this returns before SurroundingRect is asked
            // for the bounds of no channels.
            if (cluster.Chs.Length == 0) { return false; }

            MeaRectangle rect = cluster.Chs.SurroundingRect();
            int startCol = rect.LeftCol;
            int startRow = rect.TopRow;
            int nRow = rect.NRows;
            int nCol = rect.NCols;

            // The grid covers only this cluster's bounds, indexed as [row - TopRow][col -
            // LeftCol].
            bool[][] chHasSpike = new bool[nRow][];
            for (int i = 0; i < chHasSpike.Length; i++)
            {
                chHasSpike[i] = new bool[nCol];
            }

            for (int i = 0; i < cluster.Chs.Length; i++)
            {
                chHasSpike[cluster.Chs[i].Row - startRow][cluster.Chs[i].Col - startCol] = true;
            }

            int trow, tcol;
            for (int i = 0; i < clusters.Length; i++)
            {
                for (int j = 0; j < clusters[i].Chs.Length; j++)
                {
                    // Channels of the other clusters can lie outside this cluster's bounds, so
                    // these offsets can be negative or too large, and the range check below skips
                    // such channels before indexing.
                    trow = clusters[i].Chs[j].Row - startRow;
                    tcol = clusters[i].Chs[j].Col - startCol;

                    // Overlap means a shared channel position, not overlapping bounding
                    // rectangles. For example, if this cluster holds (2,3) and (2,4) and its
                    // rectangle starts at row 2, column 3, another cluster's (2,4) maps to [0][1],
                    // which is marked, so the result is true.
                    if (trow >= 0 && trow < nRow &&
                        tcol >= 0 && tcol < nCol &&
                        chHasSpike[trow][tcol])
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Determine whether the cluster overlaps with this cluster
        /// </summary>
        /// <param name="_cluster"></param>
        /// <param name="cluster"></param>
        /// <returns></returns>
        public static bool OverlapWith(this ICluster _cluster, ICluster cluster)
        {
            // The single cluster is wrapped in a one-element array so the general check does the
            // work.
            return _cluster.OverlapWithAny(new ICluster[] { cluster });
        }

        /// <summary>
        /// Determine whether any given cluster overlaps with other clusters
        /// </summary>
        /// <param name="clusters"></param>
        /// <returns></returns>
        public static bool IsAnyOverlapping(this ICluster[] clusters)
        {
            if (clusters == null)
                throw new ArgumentNullException();

            // With zero or one cluster nothing can overlap, so false is returned without building
            // a grid.
            if (clusters.Length > 1)
            {
                // find the total extent of the clusters
                MeaRectangle[] rects = new MeaRectangle[clusters.Length];
                for (int i = 0; i < clusters.Length; i++)
                {
                    rects[i] = clusters[i].Chs.SurroundingRect();
                }
                // One grid spans the union of all cluster bounds, so every channel fits in it
                // without a range check.
                MeaRectangle rect = rects.SurroundingRect();

                // determine any overlap
                bool[][] chHasSpike = new bool[rect.NRows][];
                for (int i = 0; i < chHasSpike.Length; i++)
                {
                    chHasSpike[i] = new bool[rect.NCols];
                }

                ChCoord coord;
                for (int i = 0; i < clusters.Length; i++)
                {
                    for (int j = 0; j < clusters[i].Chs.Length; j++)
                    {
                        coord = new ChCoord(clusters[i].Chs[j].Row - rect.TopRow,
                            clusters[i].Chs[j].Col - rect.LeftCol);

                        // The first channel to reach a cell marks it, and any later hit on a
                        // marked cell means two channels share a position. This also returns true
                        // if a channel appears twice within the same cluster.
                        if (chHasSpike[coord.Row][coord.Col])
                        {
                            return true;
                        }
                        else { chHasSpike[coord.Row][coord.Col] = true; }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Determine whether each cluster is a soild reactangle or not
        /// </summary>
        /// <param name="clusters"></param>
        /// <returns></returns>
        public static bool AreAllSolidRect(this ICluster[] clusters)
        {
            // An empty array gives true, and the loop stops at the first cluster that is not
            // solid.
            for (int i = 0; i < clusters.Length; i++)
            {
                if (!IsSolidRect(clusters[i])) { return false; }
            }

            return true;
        }

        /// <summary>
        /// Determine whether the cluster is a solid rectangle
        /// </summary>
        /// <param name="cluster"></param>
        /// <returns></returns>
        public static bool IsSolidRect(this ICluster cluster)
        {
            // Two passes are made over the cluster's cells, first row by row and then column by
            // column, and either pass can reject the shape.
            MeaRectangle rect = cluster.Chs.SurroundingRect();
            int startCol = rect.LeftCol;
            int startRow = rect.TopRow;
            int nRow = rect.NRows;
            int nCol = rect.NCols;

            // first scan through rows
            int[][] chHasSpike = new int[nRow][];
            for (int i = 0; i < chHasSpike.Length; i++)
            {
                chHasSpike[i] = new int[nCol];
            }

            for (int i = 0; i < cluster.Chs.Length; i++)
            {
                chHasSpike[cluster.Chs[i].Row - startRow][cluster.Chs[i].Col - startCol] = 1;
            }

            // A value of -1 means no occupied row has been seen yet. The first occupied row's
            // FindExtrema result becomes the reference, and every later occupied row must give the
            // same values, so all occupied rows cover the same span.
            int startX = -1, count = -1;
            for (int i = 0; i < chHasSpike.Length; i++)
            {
                int[] x = Functions.FindOverThreshold(chHasSpike[i], 0, true);
                if (x.Length > 0)
                {
                    if (startX == -1)
                    {
                        Functions.FindExtrema(x, out startX, out count);
                    }
                    else
                    {
                        int tstartX, tcount;
                        Functions.FindExtrema(x, out tstartX, out tcount);
                        if (tstartX != startX || tcount != count)
                        {
                            return false;
                        }
                    }
                }

                // Differences between adjacent occupied indices reveal holes. For occupied columns
                // 0, 1 and 3 the differences are 1 and 2, and the 2 exceeds the threshold of 1, so
                // the shape is rejected.
                int[] y = Functions.DiffBetweenAdjacentElements(x.ToArray<int>());
                int[] z = Functions.FindOverThreshold(y, 1, true);
                if (z.Length > 0) { return false; }
            }

            // for columns
            chHasSpike = new int[nCol][];
            for (int i = 0; i < chHasSpike.Length; i++)
            {
                chHasSpike[i] = new int[nRow];
            }

            for (int i = 0; i < cluster.Chs.Length; i++)
            {
                chHasSpike[cluster.Chs[i].Col - startCol][cluster.Chs[i].Row - startRow] = 1;
            }

            startX = -1; count = -1;
            for (int i = 0; i < chHasSpike.Length; i++)
            {
                int[] x = Functions.FindOverThreshold(chHasSpike[i], 0, true);
                if (x.Length > 0)
                {
                    if (startX == -1)
                    {
                        Functions.FindExtrema(x, out startX, out count);
                    }
                    else
                    {
                        int tstartX, tcount;
                        Functions.FindExtrema(x, out tstartX, out tcount);
                        if (tstartX != startX || tcount != count)
                        {
                            return false;
                        }
                    }
                }

                int[] y = Functions.DiffBetweenAdjacentElements(x.ToArray<int>());
                int[] z = Functions.FindOverThreshold(y, 1, true);
                if (z.Length > 0) { return false; }
            }

            // Both passes found no mismatched span and no gap.
            return true;
        }
    }
}
