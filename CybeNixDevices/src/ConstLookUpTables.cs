/*
 * Loads channel lookup tables from an embedded CSV resource into a static field and hands them out
 * per MEA family. LoadLookUpTables parses the resource for each listed family and stores the
 * result. GetLookUpTable only reads that stored table, so it returns null until the matching load
 * has run. Only the Idea family has a table: other families are skipped on load and give null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CybeNix.Common;
using System.Text.RegularExpressions;

namespace CybeNix.Devices
{
    public static class ConstLookUpTables
    {
        /// <summary>
        /// Stays null until LoadLookUpTables is called with Idea in the array.
        /// </summary>
        private static Dictionary<CybeNix.Common.ChCoord, int> ApsLut;

        public static Dictionary<CybeNix.Common.ChCoord, int> GetLookUpTable(CybeNix.Common.MeaFamily meaFamily)
        {
            // Returns null for families without a table, and also for Idea before loading, so
            // callers must check for null.
            switch (meaFamily)
            {
                case CybeNix.Common.MeaFamily.Idea:
                    return ApsLut;
                default:
                    return null;
            }
        }

        public static void LoadLookUpTables(CybeNix.Common.MeaFamily[] meaFamilies)
        {
            // Listing Idea more than once re-reads the resource and replaces the stored table.
            for (int i = 0; i < meaFamilies.Length; i++)
            {
                switch (meaFamilies[i])
                {
                    case CybeNix.Common.MeaFamily.Idea:
                        ApsLut = ReadLUTFromCSVFile(new MemoryStream(CybeNix.Devices.Properties.Resources.idea));
                        break;
                    default:
                        break;
                }
            }
        }


        /// <summary>
        /// Read a LookUpTable from CSV file.
        /// </summary>
        /// <param name="ms">The stream to read.</param>
        /// <returns>The LookUpTable read.</returns>
        private static Dictionary<CybeNix.Common.ChCoord, int> ReadLUTFromCSVFile(MemoryStream ms)
        {
            var values = new Dictionary<CybeNix.Common.ChCoord, int>();

            try
            {
                var r = new StreamReader(ms);

                string line = CodeTextFileUtil.ReadNextLine(r);
                int nElements = Convert.ToInt32(CodeTextFileUtil.GetValue(line));

                // Each line after the count has the form "RRCC - target". For example, "0512 - 37"
                // becomes ChCoord(5, 12) mapped to 37. The source part needs at least four
                // characters, or Substring throws.
                for (int i = 0; i < nElements; i++)
                {
                    line = CodeTextFileUtil.ReadNextLine(r);
                    var sourceValue = line;
                    sourceValue = Regex.Replace(sourceValue, @"^\s*", "");
                    // Removes the first dash, any spaces before it and everything after it,
                    // leaving the row and column digits.
                    sourceValue = Regex.Replace(sourceValue, @"\s*-.*$", "");
                    var source = new ChCoord(Convert.ToInt32(sourceValue.Substring(0, 2)), Convert.ToInt32(sourceValue.Substring(2, 2)));
                    var targetValue = line;
                    // The greedy pattern removes everything up to and including the last dash,
                    // leaving only the target number.
                    targetValue = Regex.Replace(targetValue, @"^.*-\s*", "");
                    targetValue = Regex.Replace(targetValue, @"\s*$", "");
                    var target = Convert.ToInt32(targetValue);
                    // A repeated source coordinate makes Add throw, which aborts the whole load.
                    values.Add(source, target);
                }

                r.Close();
                ms.Close();
            }
            catch (Exception)
            {
                // Rethrows with the original stack trace, so a parse failure reaches the caller of
                // LoadLookUpTables. ApsLut keeps its earlier value.
                throw;
            }

            return values;
        }
    }
}
