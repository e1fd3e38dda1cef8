/*
 * Holds two collections that share an int linker: file paths recorded as existing, and invalid
 * time intervals grouped under reason strings. RemoveExistingFilesLinkedToIntervals uses the
 * linker to drop, for each interval filed under one reason, a path entry carrying the same linker,
 * while the intervals themselves stay. Cancel is a plain flag stored alongside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CybeNix.Common;

namespace CybeNix.DataStorage
{
    public class TestExportParams
    {
        /// <summary>
        /// Kept in insertion order; duplicate paths and repeated linkers are accepted.
        /// </summary>
        List<Tuple<string, int>> existingPathsWithLinker = new List<Tuple<string, int>>();
        /// <summary>
        /// A reason key is created only together with its first interval and nothing removes
        /// intervals, so every key maps to a non-empty list.
        /// </summary>
        Dictionary<string, List<Tuple<TimeInterval, int>>> invalidIntervalsWithReasonsAndLinker = new Dictionary<string, List<Tuple<TimeInterval,int>>>();
        bool cancel;

        public bool Cancel { get { return cancel; } set { cancel = value; } }

        public string[] ExistingFiles
        {
            get 
            {
                // A new array is built on each call, so changing it leaves the stored list
                // untouched.
                string[] res = new string[existingPathsWithLinker.Count];
                for(int i = 0; i < existingPathsWithLinker.Count; i++)
                {
                    res[i] = existingPathsWithLinker[i].Item1;
                }
                return res;
            }
        }

        public TimeInterval[] InvalidIntervals
        {
            get 
            {
                // Intervals from all reasons are flattened; across reasons the order follows
                // dictionary enumeration, not the order of addition.
                List<TimeInterval> res = new List<TimeInterval>();
                foreach(string reason in invalidIntervalsWithReasonsAndLinker.Keys)
                {
                    for (int i = 0; i < invalidIntervalsWithReasonsAndLinker[reason].Count; i++)
                        res.Add(invalidIntervalsWithReasonsAndLinker[reason][i].Item1);
                }
                return res.ToArray(); 
            }
        }

        public Dictionary<string, List<TimeInterval>> InvalidIntervalsByReason
        {
            get 
            {
                // New dictionary and lists are built on each call, and the linkers are left out.
                Dictionary<string, List<TimeInterval>> res = new Dictionary<string, List<TimeInterval>>();
                foreach (string reason in invalidIntervalsWithReasonsAndLinker.Keys)
                {
                    res[reason] = new List<TimeInterval>();
                    for (int i = 0; i < invalidIntervalsWithReasonsAndLinker[reason].Count; i++)
                        res[reason].Add(invalidIntervalsWithReasonsAndLinker[reason][i].Item1);
                }
                return res;
            }
        }

        public bool ContainsExistingPaths() 
        {
            return existingPathsWithLinker.Count != 0;
        }

        public bool ContainsInvalidIntervals()
        {
            // Because every key has at least one interval, a non-zero key count is enough.
            return invalidIntervalsWithReasonsAndLinker.Count != 0;
        }

        public void AddExistingFile(string filePath, int linker)
        {
            existingPathsWithLinker.Add(new Tuple<string,int>(filePath, linker));
        }

        public void AddInvalidInterval(string reason, TimeInterval timeInterval, int linker)
        {
            if (!invalidIntervalsWithReasonsAndLinker.ContainsKey(reason))
                invalidIntervalsWithReasonsAndLinker[reason] = new List<Tuple<TimeInterval, int>>();
            invalidIntervalsWithReasonsAndLinker[reason].Add(new Tuple<TimeInterval, int>(timeInterval, linker));
        }

        public void RemoveExistingFilesLinkedToIntervals(string reason)
        {
            // An unknown reason does nothing. Example: paths ("a",1), ("b",2) and reason "gap"
            // holding linkers 2 and 2: the first pass removes ("b",2), the second finds no match.
            if (invalidIntervalsWithReasonsAndLinker.ContainsKey(reason))
            {
                List<Tuple<TimeInterval, int>> list = invalidIntervalsWithReasonsAndLinker[reason];
                for (int i = 0; i < list.Count; i++)
                {
                    // A linker without a matching path is ignored.
                    RemoveExistingFilewithLink(list[i].Item2);
                }
            }
        }

        private bool RemoveExistingFilewithLink(int linker)
        {
            // The scan runs from the front and stops at the first match, so one call removes one
            // entry even when several share the linker.
            for (int i = 0; i < existingPathsWithLinker.Count; i++)
            {
                if (existingPathsWithLinker[i].Item2 == linker)
                {
                    existingPathsWithLinker.RemoveAt(i);
                    return true;
                }
            }

            return false;
        }
    }
}
