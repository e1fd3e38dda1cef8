/*
 * Writes recording-related values to a BinaryWriter and reads them back from a BinaryReader, with
 * each writer paired to a reader that must take fields in exactly the same order. Variable-length
 * data is stored as an Int32 count followed by the items, except cluster lists, which use an Int16
 * count. Strings are stored as an Int32 character count followed by the characters in the writer's
 * encoding. The MEA chip and spike-detection readers take a section or tag version from the
 * enclosing file and map it to an internal version of 100 or 101, which decides whether
 * later-added fields are present. Counts read from the stream are not checked before arrays are
 * allocated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using CybeNix.Common;
using CybeNix.DataProcessing;
using CybeNix.Devices;

namespace CybeNix.DataStorage
{
    public class DataStorageSupport
    {
        #region Writers

        /// <summary>
        /// Writes a character count, then the characters. A null string is stored as an empty one,
        /// so null is read back as "".
        /// </summary>
        public static void WriteText(string text, BinaryWriter bw)
        {
            if (text == null) text = "";
            bw.Write(text.Length);
            bw.Write(text.ToCharArray());
        }


        /// <summary>
        /// Copies the text into the buffer from index 0 and leaves later slots untouched.
        /// ReadText(char[]) finds the end at the first '\0', so it depends on those slots already
        /// being zero. For example, "abc" into a char[8] fills indices 0 to 2. A text exactly as
        /// long as the buffer has no terminator and is read back whole.
        /// </summary>
        public static void WriteText(string text, char[] dest)
        {
            if (text == null) text = "";
            if (text.Length > dest.Length)
                throw new ArgumentException("The specified text is too large to be contained in the destination array");
            StringBuilder sb = new StringBuilder();
            sb.Append(text);
            sb.CopyTo(0, dest, 0, sb.Length);
        }

        public static void WriteArray(Int32[] data, BinaryWriter bw)
        {
            bw.Write(data.Length);
            for (int i = 0; i < data.Length; i++) bw.Write(data[i]);
        }

        public static void WriteArray(Int64[] data, BinaryWriter bw)
        {
            bw.Write(data.Length);
            for (int i = 0; i < data.Length; i++) bw.Write(data[i]);
        }

        /// <summary>
        /// Uses the same layout as the Int64[] overload, so either ReadInt64Array or ReadInt64List
        /// can read the data.
        /// </summary>
        public static void WriteArray(List<Int64> data, BinaryWriter bw)
        {
            bw.Write(data.Count);
            for (int i = 0; i < data.Count; i++) bw.Write(data[i]);
        }

        /// <summary>
        /// Both dimensions are written first, then the values with the first index in the outer
        /// loop. A 2x3 array writes 2, 3, then six booleans, which is the order Read2DimBoolArray
        /// expects.
        /// </summary>
        public static void WriteArray(bool[,] data, BinaryWriter bw)
        {
            bw.Write(data.GetLength(0));
            bw.Write(data.GetLength(1));
            for (int emitterCh = 0; emitterCh < data.GetLength(0); emitterCh++)
            {
                for (int recCh = 0; recCh < data.GetLength(1); recCh++)
                {
                    bw.Write(data[emitterCh, recCh]);
                }
            }
        }

        /// <summary>
        /// This is a jagged layout: the outer count, then each row's own length and values, so rows
        /// may differ in length. It is read back by Read2LevelsBoolArray.
        /// </summary>
        public static void WriteArray(bool[][] data, BinaryWriter bw)
        {
            bw.Write(data.Length);
            for (int emitterCh = 0; emitterCh < data.GetLength(0); emitterCh++)
            {
                bw.Write(data[emitterCh].Length);
                for (int recCh = 0; recCh < data[emitterCh].Length; recCh++)
                {
                    bw.Write(data[emitterCh][recCh]);
                }
            }
        }

        /// <summary>
        /// Each element uses the WriteText layout, so null entries come back as empty strings.
        /// </summary>
        public static void WriteArray(string[] data, BinaryWriter bw)
        {
            bw.Write(data.Length);
            for (int i = 0; i < data.Length; i++) DataStorageSupport.WriteText(data[i], bw);
        }

        public static void WriteArray(string[][] data, BinaryWriter bw)
        {
            bw.Write(data.Length);
            for (int emitterCh = 0; emitterCh < data.GetLength(0); emitterCh++)
            {
                bw.Write(data[emitterCh].Length);
                for (int recCh = 0; recCh < data[emitterCh].Length; recCh++)
                {
                    string item = data[emitterCh][recCh];
                    DataStorageSupport.WriteText(item, bw);
                }
            }
        }

        /// <summary>
        /// Row and column are cast to short, which keeps only their low 16 bits. The count stays an
        /// Int32, matching ReadChCoords.
        /// </summary>
        public static void WriteChCoords(ChCoord[] chCoords, BinaryWriter bw)
        {
            bw.Write(chCoords.Length);
            for (int i = 0; i < chCoords.Length; i++)
            {
                bw.Write((short)chCoords[i].Row); bw.Write((short)chCoords[i].Col);
            }
        }

        /// <summary>
        /// The order is the system code, the layout (only for Independent topography; Grid writes
        /// nothing), the labeling convention byte, the user labels (only when UserDefined), the
        /// clusters and the system channels. This matches _ReadMeaChip at internal version 101.
        /// </summary>
        public static void WriteMeaChip(MeaChip meaChip, BinaryWriter bw)
        {
            bw.Write(meaChip.MeaSystem.ToBinary());
            switch (meaChip.MeaSystem.Topography)
            {
                case MeaTopography.Grid: break;
                case MeaTopography.Independent: WriteArray(meaChip.Layout, bw); break;
            }
            bw.Write((byte)meaChip.ChLabelingConvention);
            if (meaChip.ChLabelingConvention == ChLabelingConventions.UserDefined) WriteArray(meaChip.LayoutChLabels, bw);

            WriteClusters(meaChip.Clusters, bw);

            WriteChCoords(meaChip.SystemChs, bw);
        }

        /// <summary>
        /// For each cluster this writes the name, a known-color flag, then either the color name or
        /// the A, R, G and B bytes. After that come the Int32 channel count, Int16 row/col pairs,
        /// and a trailing Visible flag for UserCluster items only. Because ReadClusters reads no
        /// flag and ReadUserClusters always reads one, an array must be read back with the reader
        /// that matches its element types, or later fields shift.
        /// </summary>
        public static void WriteClusters(Cluster[] clusters, BinaryWriter bw)
        {
            bw.Write((short)clusters.Length);
            for (int cl = 0; cl < clusters.Length; cl++)
            {
                WriteText(clusters[cl].Name, bw);
                bw.Write(clusters[cl].Color.IsKnownColor);
                if (clusters[cl].Color.IsKnownColor)
                    WriteText(clusters[cl].Color.Name, bw);
                else
                {
                    bw.Write(clusters[cl].Color.A);
                    bw.Write(clusters[cl].Color.R);
                    bw.Write(clusters[cl].Color.G);
                    bw.Write(clusters[cl].Color.B);
                }
                bw.Write(clusters[cl].Chs.Length);
                for (int i = 0; i < clusters[cl].Chs.Length; i++)
                {
                    bw.Write((short)clusters[cl].Chs[i].Row);
                    bw.Write((short)clusters[cl].Chs[i].Col);
                }
                if (clusters[cl] is UserCluster) bw.Write(((UserCluster)clusters[cl]).Visible);
            }
        }

        /// <summary>
        /// Fields follow the order of _ReadSpikeDetParams. The five Qbd values are always written,
        /// so the output has the version 101 layout.
        /// </summary>
        public static void WriteSpikeDetParams(SpikeDetSettings.Parameters spikeDetParams, BinaryWriter bw)
        {
            bw.Write((byte)spikeDetParams.Algorithm);
            bw.Write((byte)spikeDetParams.AssignmentRule);
            bw.Write(spikeDetParams.StdDevFactor);
            bw.Write(spikeDetParams.SwdtSlidingWindowLength);
            bw.Write(spikeDetParams.PtsdPeakLifetimePeriod);
            bw.Write(spikeDetParams.RefractoryPeriod);
            bw.Write(spikeDetParams.IsNoiseUpdated);
            bw.Write(spikeDetParams.PtsdOvershoot);
            bw.Write(spikeDetParams.QbdThreshold);
            bw.Write(spikeDetParams.QbdMinAvgAmp);
            bw.Write(spikeDetParams.QbdMinLenght);
            bw.Write(spikeDetParams.QbdMaxLenght);
            bw.Write(spikeDetParams.QbdRepolarizationThreshold);
        }

        /// <summary>
        /// Writes the pre period, then the post period, in the order ReadRawRangeParams reads them.
        /// </summary>
        public static void WriteRawRangeParams(RawRangesOnSpikeSettings.Parameters rawRangeParams, BinaryWriter bw)
        {
            bw.Write(rawRangeParams.PrePeriodMs);
            bw.Write(rawRangeParams.PostPeriodMs);
        }
        #endregion

        #region Readers

        /// <summary>
        /// Reads the Int32 length, then that many characters. At the end of the stream ReadChars
        /// can return fewer characters, which gives a shorter string.
        /// </summary>
        public static string ReadText(BinaryReader br)
        {
            int txtLen = br.ReadInt32();
            char[] chars = br.ReadChars(txtLen);
            return new string(chars);
        }

        /// <summary>
        /// Collects characters up to the first '\0' or the end of the array. For example,
        /// {'a','b','\0','x'} gives "ab".
        /// </summary>
        public static string ReadText(char[] chars)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < chars.Length; i++)
            {
                char c = chars[i];
                if (c == '\0') break;
                sb.Append(chars[i]);
            }
            return sb.ToString();
        }
        public static Int32[] ReadInt32Array(BinaryReader br)
        {
            int len = br.ReadInt32();
            Int32[] ret = new Int32[len];
            for (int i = 0; i < ret.Length; i++) ret[i] = br.ReadInt32();
            return ret;
        }

        public static Int64[] ReadInt64Array(BinaryReader br)
        {
            int len = br.ReadInt32();
            Int64[] ret = new Int64[len];
            for (int i = 0; i < ret.Length; i++) ret[i] = br.ReadInt64();
            return ret;
        }

        public static List<Int64> ReadInt64List(BinaryReader br)
        {
            var len = br.ReadInt32();
            // The list's capacity is set to the stored count, so it needs no regrowth while
            // filling.
            var ret = new List<Int64>(len);
            for (int i = 0; i < len; i++) ret.Add(br.ReadInt64());
            return ret;
        }

        public static bool[,] Read2DimBoolArray(BinaryReader br)
        {
            // The two ReadInt32 calls run left to right, so the row count comes before the column
            // count, as WriteArray(bool[,]) writes them.
            bool[,] ret = new bool[br.ReadInt32(), br.ReadInt32()];

            for (int i = 0; i < ret.GetLength(0); i++)
                for (int j = 0; j < ret.GetLength(1); j++)
                    ret[i, j] = br.ReadBoolean();

            return ret;
        }

        public static bool[][] Read2LevelsBoolArray(BinaryReader br)
        {
            bool[][] ret = new bool[br.ReadInt32()][];

            for (int i = 0; i < ret.Length; i++)
            {
                // Each row is sized from its own length prefix, so rows keep the lengths they were
                // written with.
                ret[i] = new bool[br.ReadInt32()];
                for (int j = 0; j < ret[i].Length; j++)
                    ret[i][j] = br.ReadBoolean();
            }


            return ret;
        }

        public static string[] ReadStringArray(BinaryReader br)
        {
            string[] ret = new string[br.ReadInt32()];
            for (int j = 0; j < ret.Length; j++)
                ret[j] = ReadText(br);


            return ret;
        }

        public static string[][] Read2LevelsStringArray(BinaryReader br)
        {
            string[][] ret = new string[br.ReadInt32()][];

            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new string[br.ReadInt32()];
                for (int j = 0; j < ret[i].Length; j++)
                    ret[i][j] = ReadText(br);
            }


            return ret;
        }

        public static ChCoord[] ReadChCoords(BinaryReader br)
        {
            ChCoord[] ret = new ChCoord[br.ReadInt32()];
            for (int i = 0; i < ret.Length; i++)
            {
                // The arguments run left to right, so the row is read before the column, matching
                // WriteChCoords.
                ret[i] = new ChCoord(br.ReadInt16(), br.ReadInt16());
            }

            return ret;
        }

        public static MeaChip ReadMeaChipFromBrw(short sectionVersion, BinaryReader br)
        {
            // BRW section versions of 101 or more use internal version 101, which has system
            // channels; lower versions use 100. For example, 100 maps to 100 and 105 maps to 101.
            return _ReadMeaChip((sectionVersion >= 101) ? (short)101 : (short)100, br);
        }

        public static MeaChip ReadMeaChipFromBxr(short tagVersion, BinaryReader br)
        {
            // BXR tag versions use a different cut-off: 107 or more maps to 101, and anything
            // lower maps to 100. For example, 106 gives 100.
            return _ReadMeaChip((tagVersion >= 107) ? (short)101 : (short)100, br);
        }

        /// <summary>
        /// Reads the fields in the order WriteMeaChip writes them. The version only controls
        /// whether the system-channel list is present.
        /// </summary>
        private static MeaChip _ReadMeaChip(short meaChipAndSubsectionsVersion, BinaryReader br)
        {
            MeaSystem meaSystem = MeaSystem.FromBinary(br.ReadInt32());
            bool[][] layout = null;
            switch (meaSystem.Topography)
            {
                case MeaTopography.Grid: break;
                case MeaTopography.Independent: layout = Read2LevelsBoolArray(br); break;
            }
            ChLabelingConventions chLabelConvention = (ChLabelingConventions)br.ReadByte();
            string[][] chLabels = (chLabelConvention == ChLabelingConventions.UserDefined) ? Read2LevelsStringArray(br) : null;
            Cluster[] clusters = ReadClusters(br);
            ChCoord[] sysChs;
            // Version 100 data has no system-channel list, so a single channel at (1,1) is used.
            if (meaChipAndSubsectionsVersion >= 101)
                sysChs = ReadChCoords(br);
            else
                sysChs = new ChCoord[] { new ChCoord(1, 1) };

            MeaChip ret = null;
            // For this provider value an ApsMeaChip is built from the clusters alone, so the
            // layout, system and convention read above are not passed in. User labels and system
            // channels are still assigned afterwards.
            if (meaSystem.Provider == MeaProvider._melreVan)
                ret = new ApsMeaChip(clusters);
            else
                ret = new MeaChip(layout, meaSystem, chLabelConvention, clusters);
            if (chLabels != null) ret.LayoutChLabels = chLabels;
            ret.SystemChs = sysChs;
            return ret;
        }

        public static Cluster[] ReadClusters(BinaryReader br)
        {
            // The count is an Int16, matching the short cast in WriteClusters. No Visible flag is
            // read for each cluster.
            Cluster[] ret = new Cluster[(int)br.ReadInt16()];
            for (int cl = 0; cl < ret.Length; cl++)
            {
                ret[cl] = new Cluster();
                ret[cl].Name = ReadText(br);
                if (br.ReadBoolean())
                    ret[cl].Color = System.Drawing.Color.FromName(ReadText(br));
                else
                    ret[cl].Color = System.Drawing.Color.FromArgb((int)br.ReadByte(), (int)br.ReadByte(), (int)br.ReadByte(), (int)br.ReadByte());
                ret[cl].Chs = ReadChCoords(br);
            }
            return ret;
        }

        /// <summary>
        /// Same layout as ReadClusters plus a trailing Visible flag for each cluster, as
        /// WriteClusters writes it for UserCluster items.
        /// </summary>
        public static UserCluster[] ReadUserClusters(BinaryReader br)
        {
            UserCluster[] ret = new UserCluster[(int)br.ReadInt16()];
            for (int cl = 0; cl < ret.Length; cl++)
            {
                ret[cl] = new UserCluster();
                ret[cl].Name = ReadText(br);
                if (br.ReadBoolean())
                    ret[cl].Color = System.Drawing.Color.FromName(ReadText(br));
                else
                    ret[cl].Color = System.Drawing.Color.FromArgb((int)br.ReadByte(), (int)br.ReadByte(), (int)br.ReadByte(), (int)br.ReadByte());
                ret[cl].Chs = ReadChCoords(br);
                ret[cl].Visible = br.ReadBoolean();
            }
            return ret;
        }

        public static SpikeDetSettings.Parameters ReadSpikeDetParamspFromBrw(short sectionVersion, BinaryReader br)
        {
            // BRW section versions of 101 or more include the five Qbd fields.
            return _ReadSpikeDetParams((sectionVersion >= 101) ? (short)101 : (short)100, br);
        }

        public static SpikeDetSettings.Parameters ReadSpikeDetParamsFromBxr(short tagVersion, BinaryReader br)
        {
            // BXR tag versions of 109 or more include the five Qbd fields.
            return _ReadSpikeDetParams((tagVersion >= 109) ? (short)101 : (short)100, br);
        }

        private static SpikeDetSettings.Parameters _ReadSpikeDetParams(short version, BinaryReader br)
        {
            var ret = new SpikeDetSettings.Parameters();
            ret.Algorithm = (SpikeDetectionAlgorithm)br.ReadByte();
            ret.AssignmentRule = (SpikeAssignmentRule)br.ReadByte();
            ret.StdDevFactor = br.ReadSingle();
            ret.SwdtSlidingWindowLength = br.ReadSingle();
            ret.PtsdPeakLifetimePeriod = br.ReadSingle();
            ret.RefractoryPeriod = br.ReadSingle();
            ret.IsNoiseUpdated = br.ReadBoolean();
            ret.PtsdOvershoot = br.ReadSingle();
            // For version 100 the Qbd fields are not read and keep whatever values a new
            // Parameters gives them.
            if (version >= 101)
            {
                ret.QbdThreshold = br.ReadSingle();
                ret.QbdMinAvgAmp = br.ReadSingle();
                ret.QbdMinLenght = br.ReadSingle();
                ret.QbdMaxLenght = br.ReadSingle();
                ret.QbdRepolarizationThreshold = br.ReadSingle();
            }
            return ret;
        }

        public static RawRangesOnSpikeSettings.Parameters ReadRawRangeParams(BinaryReader br)
        {
            var ret = new RawRangesOnSpikeSettings.Parameters();
            ret.PrePeriodMs = br.ReadSingle();
            ret.PostPeriodMs = br.ReadSingle();
            return ret;
        }

        /// <summary>
        /// Moves past a string written by WriteText without decoding it, seeking by the stored
        /// character count. This equals the byte length only when every character took one byte in
        /// the writer's encoding, and the base stream must support seeking.
        /// </summary>
        public static void SkipText(BinaryReader br)
        {
            int txtLen = br.ReadInt32();
            br.BaseStream.Seek(txtLen, SeekOrigin.Current);
        }


        #endregion
    }



}
