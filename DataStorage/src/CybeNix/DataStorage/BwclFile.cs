/*
 * Saves an array of clusters as a line-oriented text file and loads it back, accepting files from
 * version 100 up to the current version. WriteData writes a header, the device grid size, the list
 * count, one shared list type and then each cluster through writeCluster. ReadData reads the
 * values back in the same order: checkheader first sets the static version field, which decides
 * whether a List Type line is expected, and readCluster then rebuilds each cluster. All clusters
 * in one file share one ClusterType, which sets both the extra per-cluster line and the element
 * type of the returned array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Globalization;
using CybeNix.Common;

namespace CybeNix.DataStorage
{
    /// <summary>
    /// Methods to save and load SourceCluster*.
    ///
    /// BWCL is the format of the Cluster List in read only mode.
    /// </summary>
    // version: 102 added List Type
    // version: 100 first version
    public static class BwclFile
    {
        /// <summary>
        /// BWCL files will start with this text. This is used to check if file is BWCL.
        /// </summary>
        public const string HEADER_BEGINNING_TEXT = "CYBENIX channels lists file BWCL-file";
        /// <summary>Current version of the BWCL files.</summary>
        public const short ACTUAL_VERSION = 102;

        /// <summary>Common extension for BWCL files.</summary>
        /// <remarks>Can be used with <c>OpenDialog</c> or <c>SaveFileDialog</c>.</remarks>
        public const string EXTENSION = ".bwcl";
        /// <summary>Common Filter parameter for BWCL files.</summary>
        /// <remarks>Can be used with <c>OpenDialog</c> or <c>SaveFileDialog</c>.</remarks>
        public const string FILTER_STRING = "BWCL files (*.bwcl)|*.bwcl";

        /// <summary>
        /// Set by checkheader and then read by ReadData, so it only holds a meaningful value after
        /// checkheader has run for the current file.
        /// </summary>
        private static short version;

        /// <summary>Pass writing to a stream</summary>
        /// <param name="filePath">destination text file name</param>
        public static void WriteData(string filePath, int deviceNoOfRows, int deviceNoOfColumns, ICluster[] clusters)
        {
            // The file stores a single List Type for all lists, so mixed types are rejected before
            // the file is created; an empty array skips the check.
            if (clusters.Length > 0)
            {
                ClusterType ct = clusters[0].ClusterType;
                if (!clusters.All(x => x.ClusterType == ct))
                    throw new ArgumentException("Clusters are not all of the same type");
            }
            // FileMode.Create truncates an existing file, so any earlier content at filePath is
            // replaced.
            FileStream fileStream = new FileStream(filePath, FileMode.Create);
            StreamWriter sw = new StreamWriter(fileStream);
            writeHeader(sw);

            sw.WriteLine();
            sw.WriteLine();
            sw.WriteLine("## Comments are preceded by ##");
            sw.WriteLine("## Channels in the form [row,col]");
            sw.WriteLine();

            sw.WriteLine("## -----------------------------------------------------------");
            sw.WriteLine("Number of rows = " + deviceNoOfRows);
            sw.WriteLine("Number of columns = " + deviceNoOfColumns);
            sw.WriteLine("## -----------------------------------------------------------");
            sw.WriteLine();
            // ReadData reads this count as an Int16 and reads the List Type line only when the
            // count is non-zero, which matches writing that line only inside the following block.
            sw.WriteLine("Number of list = " + clusters.Length);
            sw.WriteLine();

            if (clusters.Length > 0)
            {
                // Written by enum name, for example "Roi"; ReadData parses it back
                // case-insensitively.
                sw.WriteLine("List Type = " + Enum.GetName(typeof(ClusterType), clusters[0].ClusterType));
                sw.WriteLine();
                for (int i = 0; i < clusters.Length; i++)
                {
                    sw.WriteLine();

                    sw.WriteLine("## ------------------------------------------------------------");
                    // The index is zero-padded to three digits, so list 7 becomes "List n. 007".
                    sw.WriteLine("## List n. " + i.ToString("000") + " ------------------------------------------------");
                    sw.WriteLine("## ------------------------------------------------------------");
                    sw.WriteLine();

                    writeCluster(sw, clusters[i], clusters[i].ClusterType);
                }
                sw.WriteLine();
            }
            // Closing the writer flushes its buffered text to the file before the stream is
            // closed.
            sw.Close();
            fileStream.Close();
        }

        private static void writeHeader(StreamWriter s)
        {
            s.WriteLine(BwclFile.HEADER_BEGINNING_TEXT);
            s.WriteLine();
            s.WriteLine("version = " + ACTUAL_VERSION.ToString());
            s.WriteLine();
            // The "R" format gives the RFC1123 pattern, for example "Mon, 03 Jun 2024 10:15:00
            // GMT".
            s.WriteLine("Created by " + BWApp.ProductNameAndVersionFull + " on " + DateTime.Now.ToString("R"));
            s.Flush();
        }

        /// <summary>
        /// The per-type line written in the switch is read back by readCluster at the same
        /// position, between the colour and the channel count.
        /// </summary>
        private static void writeCluster(TextWriter writer, ICluster cluster, ClusterType clusterType)
        {
            writer.WriteLine("Channel list Name = " + cluster.Name);
            writer.WriteLine("## Associated Color:");
            // For a colour built from ARGB values, Color.Name is the hex ARGB string, which
            // readCluster turns back into a colour.
            writer.WriteLine("Name = " + cluster.Color.Name);
            writer.WriteLine();
            switch (clusterType)
            {
                case ClusterType.UserCluster:
                    writer.WriteLine("## Either true or false:");
                    // bool.ToString writes "True" or "False", which bool.Parse accepts on reading.
                    writer.WriteLine("Visible = " + ((UserCluster)cluster).Visible.ToString());
                    break;
                case ClusterType.Roi:
                    writer.WriteLine("## One of these possible types:" + Enum.GetNames(typeof(RecMode)).Aggregate((a, b) => (a + ", " + b)));
                    writer.WriteLine("RecType = " + ((Roi)cluster).UserRecType);
                    break;
            }
            writer.WriteLine();
            writer.WriteLine("Number of channels = " + cluster.Chs.Length);
            writer.WriteLine("## Channels list:");
            {
                for (int j = 0; j < cluster.Chs.Length; j++)
                {
                    // Each index is right-aligned in three characters, so row 5, column 12 is
                    // written as "[  5, 12]".
                    writer.WriteLine("[{0,3},{1,3}]", cluster.Chs[j].Row, cluster.Chs[j].Col);
                }
            }
        }

        public static void ReadData(string fileName, int deviceNoOfRows, int deviceNoOfColumns, ref ICluster[] clusterList)
        {
            // The caller's array is set to an empty array first, so if reading fails before any
            // list is allocated, clusterList is left empty.
            ICluster[] defaultClusters = new Cluster[0];
            clusterList = defaultClusters;
            FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(fileStream);
            try
            {
                {

                    string line;
                    string value;

                    // Must run before the version checks below, because it sets the static version
                    // field they read.
                    checkheader(sr); //errore se file non è di tipo BWCL
                    if (version < 100)
                        throw new FormatException("BWCL file v." + version + " not supported");
                    
                    line = CodeTextFileUtil.ReadNextLine(sr);
                    value = CodeTextFileUtil.GetValue(line);
                    // Rows are parsed as a Byte, so a row count above 255 throws an
                    // OverflowException instead of reaching the device comparison.
                    Byte deviceRows = Convert.ToByte(value);

                    line = CodeTextFileUtil.ReadNextLine(sr);
                    value = CodeTextFileUtil.GetValue(line);
                    Int16 deviceCols = Convert.ToInt16(value);

                    // Both dimensions must equal the current device's exactly, because stored
                    // channel coordinates only make sense on the same grid.
                    if (deviceRows != deviceNoOfRows || deviceCols != deviceNoOfColumns)
                        throw new InvalidDataException("Impossible to import selected channels lists. It is inconsistent with current device design.");

                    line = CodeTextFileUtil.ReadNextLine(sr);
                    value = CodeTextFileUtil.GetValue(line);
                    Int16 noOfLists = Convert.ToInt16(value);

                    if (noOfLists != 0)
                    {
                        ClusterType currentClusterType = ClusterType.Cluster;
                        // Files before version 102 have no List Type line, so every list in them
                        // is read as a plain Cluster.
                        if (version < 102)
                        {
                            clusterList = new Cluster[noOfLists];
                            currentClusterType = ClusterType.Cluster;
                        }
                        else
                        {
                            line = CodeTextFileUtil.ReadNextLine(sr);
                            value = CodeTextFileUtil.GetValue(line);
                            // An unknown type name makes Enum.Parse throw an ArgumentException,
                            // which passes through the finally block below.
                            currentClusterType = (ClusterType)Enum.Parse(typeof(ClusterType), value, true);        // BWCL Cluster Type
                            
                            switch (currentClusterType)
                            {
                                case ClusterType.Cluster:
                                    // The array's element type follows the parsed type, so callers
                                    // receive a Cluster[], UserCluster[] or Roi[] through the
                                    // ICluster[] reference.
                                    clusterList = new Cluster[noOfLists];
                                    break;
                                case ClusterType.UserCluster:
                                    clusterList = new UserCluster[noOfLists];
                                    break;
                                case ClusterType.Roi:
                                    clusterList = new Roi[noOfLists];
                                    break;
                            }
                        }

                        for (int i = 0; i < noOfLists; i++)
                        {
                            // A failure partway leaves clusterList partly filled.
                            clusterList[i] = readCluster(sr, currentClusterType);
                        }
                    }
                    else
                    {
                        clusterList = defaultClusters;
                    }
                }

                return;
            }
            finally
            {
                // Runs on success and on every exception above, so the file handle is released
                // either way.
                sr.Close();
                fileStream.Close();
            }
        }

        private static void checkheader(StreamReader sr)
        {
            string line = CodeTextFileUtil.ReadNextLine(sr);
            // A first line that already contains "Created by CybeNix" is treated as version 100,
            // which has no separate version line.
            if (line.StartsWith(BwclFile.HEADER_BEGINNING_TEXT) && line.Contains("Created by CybeNix"))
            {
                version = 100;

                return;
            }

            // In the newer layout the second value line holds the version number; it is read
            // before the header text is validated.
            version = Convert.ToInt16(CodeTextFileUtil.GetValue(CodeTextFileUtil.ReadNextLine(sr)));

            if (!line.StartsWith(BwclFile.HEADER_BEGINNING_TEXT))
                throw new FormatException("The file is not a correct BWCL-file");

            if (version < 100)
                throw new FormatException("The file is not a correct BWCL-file");

            // Skips the "Created by" line written after the version.
            CodeTextFileUtil.ReadNextLine(sr);//salto una riga
        }

        // metodo di supporto
        private static ICluster readCluster(StreamReader sr, ClusterType clusterType)
        {
            ICluster cluster = null;

            string name;
            name = CodeTextFileUtil.GetValue(CodeTextFileUtil.ReadNextLine(sr));

            Color clusterColour;
            string colourName = CodeTextFileUtil.GetValue(CodeTextFileUtil.ReadNextLine(sr));
            // A known colour name such as "Red" resolves here directly.
            clusterColour = Color.FromName(colourName);
            int argb;
            // When the name is not a known colour, it is tried as hex ARGB: "ff0080c0" parses to
            // 0xFF0080C0, giving alpha 255, red 0, green 128, blue 192, because HexNumber parsing
            // maps the top bit into the sign of the int.
            if (!clusterColour.IsKnownColor && int.TryParse(colourName, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out argb))
                clusterColour = Color.FromArgb(argb);

            // The extra line read here must match the one writeCluster wrote for the same type:
            // Visible for UserCluster, RecType for Roi, none for Cluster.
            switch (clusterType)
            {
                case ClusterType.Cluster:
                    cluster = new Cluster();
                    break;
                case ClusterType.UserCluster:
                    cluster = new UserCluster();
                    ((UserCluster)cluster).Visible = bool.Parse(CodeTextFileUtil.GetValue(CodeTextFileUtil.ReadNextLine(sr)));
                    break;
                case ClusterType.Roi:
                    cluster = new Roi();
                    string recTypeString = CodeTextFileUtil.GetValue(CodeTextFileUtil.ReadNextLine(sr));
                    ((Roi)cluster).UserRecType = (RecMode)Enum.Parse(typeof(RecMode), recTypeString, true);
                    break;
            }

            int chsNumber;
            chsNumber = Convert.ToInt32(CodeTextFileUtil.GetValue(CodeTextFileUtil.ReadNextLine(sr)));
            ChCoord[] chsList = new ChCoord[chsNumber];
            string[] xy = new string[2];

            for (int i = 0; i < chsNumber; i++)
            {
                string line;
                int row;
                int col;
                line = CodeTextFileUtil.ReadNextLine(sr);
                // "[  5, 12]" splits into "[  5" and " 12]"; after the brackets are removed,
                // Convert.ToInt32 accepts the surrounding spaces and yields 5 and 12.
                xy = line.Split(',');
                row = Convert.ToInt32(xy[0].Replace("[", ""));
                col = Convert.ToInt32(xy[1].Replace("]", ""));
                chsList[i] = new ChCoord(row, col);
            }

            // Name, colour and channels are assigned only after every line of this list has been
            // read, so a parse failure returns no partly built cluster.
            cluster.Name = name;
            cluster.Color = clusterColour;
            cluster.Chs = chsList;

            return cluster;
        }
    }
}
