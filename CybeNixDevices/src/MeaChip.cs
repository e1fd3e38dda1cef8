using System;
using System.Collections.Generic;
using System.Linq;
using CybeNix.Common;
using static CybeNix.Common.Utilities;

namespace CybeNix.Devices
{
    /// <summary>
    /// Basic device property, like number of channels, gains and sampling rate. It can be used to optimize GUI and
    /// the other software components to display all the MEA channels.
    /// </summary>
    [Serializable]
    public class MeaChip
    {
        /// <summary>
        /// Represents an empty chip.
        /// </summary>
        public static readonly MeaChip Empty = new MeaChip(0, 0);

        /// <summary>The MEA system linked to this chip.</summary>
        protected MeaSystem meaSystem;

        /// <summary>Pseudo-matrix description of the MEA layout of recording channels.</summary>
        protected bool[][] physicalLayout; //TRUE DIMENSION IF THE DRIVE REMOVES ALL THE WASTED DATA

        /// <summary>An array which represent the label to use for each channel of the chip.</summary>
        protected string[][] chLabels; //TRUE DIMENSION IF THE DRIVE REMOVES ALL THE WASTED DATA

        /// <summary>The labeling convention to use for channel naming.</summary>
        protected ChLabelingConventions chLC;

        /// <summary>The MEA layout of stimulable channels (it mantains all the transparency of the virtual chip+useless chs).</summary>
        protected bool[][] stimPhysicalLayout;

        /// <summary>The divisions that couples analog-digital converters with different gains.</summary>
        public Cluster[] clusters;

        /// <summary>The list of String with the current system chs tags to include in the data stream.</summary>
        protected CybeNix.Common.ChCoord[] systemChs = new ChCoord[0];

        /// <summary>
        /// Constructor: create an instance of MeaChip.
        /// </summary>
        /// <param name="physicalLayout">The physical layout of the channels.</param>
        public MeaChip(bool[][] physicalLayout)
        {
            // Row 0 sets the width that every other row must match. An empty outer array throws
            // IndexOutOfRangeException here, before the rectangle check.
            int size = physicalLayout[0].Length;
            for (int i = 0; i < physicalLayout.Length; ++i)
                if (physicalLayout[i].Length != size)
                    throw new ArgumentException("The layout must be defined as a rectangle.");

            this.physicalLayout = physicalLayout;
            // Tags are numbered in row-major order over enabled cells only, so disabling a cell
            // shifts the tags of every later cell.
            chTags = ConstructChTags(physicalLayout);
            meaSystem = MeaSystem.Unknown;
            chLC = ChLabelingConventions.Matrix;
            clusters = new Cluster[0];
            // An empty stimulation layout gives zero rows, zero columns and no stimulable
            // channels.
            stimPhysicalLayout = new bool[0][];
        }

        /// <summary>
        /// Constructor: create an instance of MeaChip.
        /// </summary>
        /// <param name="nRows">The number of rows representing the chip layout.</param>
        /// <param name="nColumns">The number of columns representing the chip layout.</param>
        public MeaChip(int nRows, int nColumns)
        {
            physicalLayout = CreateFullLayout(nRows, nColumns);
            chTags = ConstructChTags(physicalLayout);
            meaSystem = MeaSystem.Unknown;
            chLC = ChLabelingConventions.Matrix;
            clusters = new Cluster[0];
            stimPhysicalLayout = new bool[0][];
        }

        /// <summary>
        /// Constructor: create an instance of MeaChip.
        /// </summary>
        /// <param name="physicalLayout">The physical layout of the channels.</param>
        /// <param name="meaSystem">The MEA system linked to this chip.</param>
        /// <param name="chLC">The labeling convention to use for channel naming.</param>
        /// <param name="clusters">The divisions that couples analog-digital converters with different gains.</param>
        public MeaChip(bool[][] physicalLayout, MeaSystem meaSystem, ChLabelingConventions chLC, Cluster[] clusters) :
            this(physicalLayout)
        {
            this.meaSystem = meaSystem;
            this.chLC = chLC;
            this.clusters = clusters;
        }
        
        /// <summary>
        /// Constructor: create an instance of MeaChip.
        /// </summary>
        /// <param name="nRows">The number of rows representing the chip layout.</param>
        /// <param name="nCols">The number of columns representing the chip layout.</param>
        /// <param name="meaSystem">The MEA system linked to this chip.</param>
        /// <param name="chLC">The labeling convention to use for channel naming.</param>
        /// <param name="clusters">The divisions that couples analog-digital converters with different gains.</param>
        public MeaChip(int nRows, int nCols, MeaSystem meaSystem, ChLabelingConventions chLC, Cluster[] clusters) : 
            this(nRows, nCols)
        {
            this.meaSystem = meaSystem;
            this.chLC = chLC;
            this.clusters = clusters;
        }

        /// <summary>
        /// Get or set the MEA system linked to this chip.
        /// </summary>
        public MeaSystem MeaSystem
        {
            get { return meaSystem; }
            set { meaSystem = value; }
        }

        /// <summary>
        /// The labeling convention to use for channel naming.
        /// </summary>
        public ChLabelingConventions ChLabelingConvention
        {
            get { return chLC; }
        }

        /// <summary>
        /// Get the layout of the chip where are reported the recording channels.
        /// </summary>
        public bool[][] Layout
        {
            get { return physicalLayout; }
        }

        /// <summary>
        /// Get the number of rows of the recording layout.
        /// </summary>
        public int LayoutNRows
        {
            get { return physicalLayout.Length; }
        }

        /// <summary>
        /// Get the number of columns of the recording layout.
        /// </summary>
        public int LayoutNCols
        {
            get
            {
                // This guard lets an Empty chip (0x0) report zero columns without indexing row 0.
                if (physicalLayout.Length == 0) return 0;
                return physicalLayout[0].Length;
            }
        }

        /// <summary>
        /// The number of acquisition channels without taking into account the number of channels in the MEA.<br/>
        /// If you have a 64x64 MEA still exporting all the 4096 channels the value is always 4096;<br/>
        /// with a chip-drive exporting only the connected electrodes it is the 4096-!enabledGroundElectrode channels in the MEA.
        /// </summary>
        public virtual int LayoutNChs
        {
            // Counts the enabled cells. Each call rebuilds the whole array, so avoid calling it in
            // tight loops.
            get { return LayoutChs.Length; }
        }

        /// <summary>
        /// Creates and returns an array of the acquisition coordinates (channels) with MEA layout coordinates.
        /// </summary>
        public ChCoord[] LayoutChs
        {
            get { return CreateChsArray(physicalLayout); }
        }


        /// <summary>
        /// Get the layout of the chip where are reported the stimulable channels.
        /// </summary>
        public bool[][] StimLayout
        {
            get { return stimPhysicalLayout; }
        }

        /// <summary>
        /// Get the number of rows of the stimulable layout.
        /// </summary>
        public int StimLayoutNRows
        {
            get { return stimPhysicalLayout.Length; }
        }

        /// <summary>
        /// Get the number of columns of the stimulable layout.
        /// </summary>
        public int StimLayoutNCols
        {
            get
            {
                // Same guard as LayoutNCols, since the stimulation layout starts out empty.
                if (stimPhysicalLayout.Length == 0) return 0;
                return stimPhysicalLayout[0].Length;
            }
        }

        /// <summary>
        /// The number of stimulable channels.
        /// </summary>
        public virtual int StimLayoutNChs
        {
            get { return StimLayoutChs.Length; }
        }

        /// <summary>
        /// Creates and returns an array of the stimulable coordinates (channels) with MEA layout coordinates.
        /// </summary>
        public ChCoord[] StimLayoutChs
        {
            get { return CreateChsArray(stimPhysicalLayout); }
        }


        /// <summary>
        /// Get or set the System (non-MEA) channls included in the data stream.
        /// </summary>
        public ChCoord[] SystemChs
        {
            get { return systemChs; }
            set { systemChs = value; }
        }

        /// <summary>
        /// Get or set the divisions that couples analog-digital converters with different gains.
        /// </summary>
        public Cluster[] Clusters {
            get { return clusters; }
            set { clusters = value; }
        }

        /// <summary>
        /// Returns the number of clusters.
        /// </summary>
        public int NClusters
        {
            get { return clusters.Length; }
        }

        /// <summary>
        /// Get the label to use for each channel of the chip.
        /// </summary>
        public string[][] LayoutChLabels
        {
            get
            {
                // Labels are built lazily and cached. Resetting chLabels to null is the only way a
                // change to chLC takes effect.
                if (chLabels == null)
                {
                    chLabels = new string[LayoutNRows][];
                    for (int i = 0; i < chLabels.Length; i++)
                    {
                        chLabels[i] = new string[LayoutNCols];
                        for (int j = 0; j < chLabels[i].Length; j++)
                        {
                            // Indices are passed 0-based here, while ChCoord uses 1-based rows and
                            // columns.
                            chLabels[i][j] = ManageChCoords.GetChannelLabel(chLC, i, j);
                        }
                    }
                }

                return chLabels;
            }
            set
            {
                chLabels = value;
                // Setting labels switches the convention to UserDefined; ResetChLabels restores the
                // default.
                chLC = ChLabelingConventions.UserDefined;
            }
        }


        /// <summary>
        /// The default sampling rate of the system in Full Frame Mode in Hz.<br/>
        /// I.e. the recording sampling rate rate per channel.
        /// </summary>
        public virtual int DefaultFullFrameSamplingRate
        {
            // Subclasses must override this property; the base MeaChip, including Empty, always
            // throws.
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// The number of bytes per sample in the digital data streams.
        /// </summary>
        public virtual int NBytesPerSample
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Bit depth resolution.
        /// </summary>
        public virtual int BitDepth
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// The minimum voltage value in the digital data.
        /// </summary>
        public virtual double MinVolt
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// The maximum voltage value in the digital data.
        /// </summary>
        public virtual double MaxVolt
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// The inverted signal.
        /// </summary>
        public virtual double InvertedSignal
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// A bidirectional dictionary that maps chs to tags.
        /// </summary>
        protected BiDictionaryOneToOne<ChCoord, ushort> chTags;

        /// <summary>
        /// Get the MEA channel corresponding to a MEA tag.
        /// </summary>
        /// <param name="ch">The MEA channel type.</param>
        /// <returns>The MEA tag.</returns>
        public ushort ChToTag(ChCoord ch)
        {
            // Coordinates are 1-based; tags are 0-based indices over the enabled cells of the
            // layout.
            return chTags.GetByFirst(ch);
        }

        /// <summary>
        /// Translate MEA Channels to their relative MEA Tag (i.e. the name with the layout is referred to).
        /// </summary>
        /// <param name="chs">An array of channels to be translated.</param>
        /// <returns>The associted tags.</returns>
        public ushort[] ChsToTags(ChCoord[] chs)
        {
            var tags = new ushort[chs.Length];
            for (int i = 0; i < chs.Length; ++i)
                tags[i] = chTags.GetByFirst(chs[i]);
            return tags;
        }

        /// <summary>
        /// Get the MEA tag corresponding to a MEA channel.
        /// </summary>
        /// <param name="tag">The MEA tag.</param>
        /// <returns>The MEA channel.</returns>
        public ChCoord TagToCh(ushort tag)
        {
            return chTags.GetBySecond(tag);
        }

        /// <summary>
        /// Translate MEA Tags to their relative MEA Channel (i.e. the name with the layout is referred to).
        /// </summary>
        /// <param name="tags">An array of channels to be translated.</param>
        /// <returns>The associted tags.</returns>
        public ChCoord[] TagsToChs(ushort[] tags)
        {
            var chs = new ChCoord[tags.Length];
            for (int i = 0; i < tags.Length; ++i)
                chs[i] = chTags.GetBySecond(tags[i]);
            return chs;
        }


        /// <summary>
        /// Creates and returns an array of the acquisition coordinates (channels) with MEA layout coordinates.
        /// </summary>
        /// <returns>The resulting array of channels.</returns>
        public ChCoord[] CreateLayoutChsArray()
        {
            return CreateChsArray(physicalLayout);
        }

        /// <summary>
        /// Create a physical layout (matrix) indicating what channel are connected starting from a list of channels.
        /// </summary>
        /// <param name="chs">The long-form channel array.</param>
        /// <returns>The corresponding long-form channel array.</returns>
        public bool[][] CreateVirtualLayout(ChCoord[] chs)
        {
            var lay = new bool[LayoutNRows][];
            for (int i = 0; i < lay.Length; ++i)
                lay[i] = new bool[LayoutNCols];
            // Expects 1-based coordinates; row 0, column 0, or anything past the layout size
            // throws IndexOutOfRangeException.
            for (int i = 0; i < chs.Length; ++i)
                lay[chs[i].Row - 1][chs[i].Col - 1] = true;
            return lay;
        }

        /// <summary>
        /// Create a physical layout (matrix) indicating what channel are connected starting from a list of tags.
        /// Note that this layout isn't the same we can get using a MeaChip functions if in the MeaChip instance
        /// there are some channels which are disabled or not physically connected (e.g. CRYS interconnection).
        /// </summary>
        /// <param name="chTags">The long-form channel array.</param>
        /// <returns>The corresponding 2D channels array.</returns>
        public bool[][] CreateVirtualLayout(ushort[] chTags)
        { 
            return CreateVirtualLayout(TagsToChs(chTags));
        }

        /// <summary>
        /// Creates an array of the acquisition coordinates (channels) with MEA layout coordinates.
        /// </summary>
        /// <param name="layout">An arbitrary physical layout.</param>
        /// <returns>An array of all the channels in the same order they appear in the layout.</returns>
        public static ChCoord[] CreateChsArray(bool[][] layout)
        {
            var chs = new System.Collections.Generic.List<ChCoord>();
            for (int r = 0; r < layout.Length; ++r)
                for (int c = 0; c < layout[0].Length; ++c)
                {
                    var b = layout[r][c];
                    if (!b) continue;
                    chs.Add(new ChCoord(r + 1, c + 1));
                }
            return chs.ToArray();
        }

        /// <summary>
        /// Creates an array of all the coordinates (channels) with the layout indicated.
        /// </summary>
        /// <param name="nrows">The number of rows to consider.</param>
        /// <param name="ncols">The number of columns to consider.</param>
        /// <returns>An array of all the acquisition channels in the same order they appear in the layout.</returns>
        public static ChCoord[] CreateChsArray(int nrows, int ncols)
        {
            var chs = new System.Collections.Generic.List<ChCoord>();
            for (int r = 0; r < nrows; ++r)
                for (int c = 0; c < ncols; ++c)
                    chs.Add(new ChCoord(r + 1, c + 1));
            return chs.ToArray();
        }

        /// <summary>
        /// Creates and returns an array of all the coordinates (channels) with the layout indicated.
        /// </summary>
        /// <param name="nRows">The number of rows to consider.</param>
        /// <param name="nCols">The number of columns to consider.</param>
        /// <returns>An array of all the acquisition channels in the same order they appear in the layout.</returns>
        public static ChCoord[] CreateFullChsArray(int nRows, int nCols)
        {
            var chs = new List<ChCoord>();
            for (int r = 0; r < nRows; ++r)
                for (int c = 0; c < nCols; ++c)
                    chs.Add(new ChCoord(r + 1, c + 1));
            return chs.ToArray();
        }

        /// <summary>
        /// Creates and returns an array of all the coordinates (channels) with the layout indicated.
        /// </summary>
        /// <param name="startRow">The number of the first row to consider.</param>
        /// <param name="startCol">The number of the first col to consider.</param>
        /// <param name="stopRow">The number of the last row to consider.</param>
        /// <param name="stopCol">The number of the last col to consider.</param>
        /// <returns>An array of all the acquisition channels in the same order they appear in the layout.</returns>
        public static ChCoord[] CreateFullChsArray(int startRow, int startCol, int stopRow, int stopCol)
        {
            var chs = new List<ChCoord>();
            // Bounds are inclusive and 1-based as given. If stop is less than start, the result is
            // empty.
            for (int r = startRow; r <= stopRow; ++r)
                for (int c = startCol; c <= stopCol; ++c)
                    chs.Add(new ChCoord(r, c));
            return chs.ToArray();
        }

        /// <summary>
        /// Creates and returns a layout where all the channels are considered enabled.
        /// </summary>
        /// <param name="nRows">The number of rows of the layout representing in the chip.</param>
        /// <param name="nColumns">The number of columns of the layout representing in the chip.</param>
        /// <returns>The resulting layout.</returns>
        public static bool[][] CreateFullLayout(int nRows, int nColumns)
        {
            var layout = new bool[nRows][];
            for (int r = 0; r < nRows; ++r)
            {
                layout[r] = new bool[nColumns];
                for (int c = 0; c < nColumns; ++c) layout[r][c] = true;
            }
            return layout;
        }

        /// <summary>
        /// Map a rectangle or multiple rectangles to an array of ChCoord which represents the rectangle.
        /// </summary>
        /// <param name="bounds">The rectangle to map.</param>
        /// <returns>The channels inside the rectangle.</returns>
        public static ChCoord[] FromRectangleToChs(MeaRectangle bounds)
        {
            // The size comes from NRows and NCols, which must match the inclusive Top..Bottom and
            // Left..Right span, or pos runs past the array or leaves null entries.
            ChCoord[] shape = new ChCoord[bounds.NRows * bounds.NCols];
            int pos = 0;
            for (int r = bounds.TopRow; r <= bounds.BottomRow; ++r)
                for (int c = bounds.LeftCol; c <= bounds.RightCol; ++c)
                    shape[pos++] = new ChCoord(r, c);
            
            return shape;
        }

        /// <summary>
        /// Map a rectangle or multiple rectangles to an array of ChCoord which represents the rectangle.
        /// </summary>
        /// <param name="bounds">The rectangles to map.</param>
        /// <returns>The channels inside each rectangle.</returns>
        public static ChCoord[][] FromRectanglesToChs(MeaRectangle[] bounds)
        {
            return bounds.Select(FromRectangleToChs).ToArray();
        }

        /// <summary>
        /// Map an array of ChCoord to a rectangle representing the minimal rectangle containing all the ChCoords.
        /// </summary>
        /// <param name="chs">The channels to surround.</param>
        /// <returns>The surrounding rectangle.</returns>
        public static MeaRectangle FromChsToRectangle(ChCoord[] chs)
        {
            return chs.SurroundingRect();
        }

        /// <summary>
        /// Map an array of arrays of ChCoord to an array of rectangles representing the minimal rectangles containing all the original rectangles.
        /// </summary>
        /// <param name="chs">The groups of channels to surround.</param>
        /// <returns>The surrounding rectangles.</returns>
        public static MeaRectangle[] FromChsToRectangles(ChCoord[][] chs)
        {
            return chs.Select(FromChsToRectangle).ToArray();
        }

        /// <summary>
        /// Prepares a BiDictionaryOneToOne to map from MEA coords to MEA tags.
        /// </summary>
        /// <param name="physicalLayout">The layout to apply on electrodes.</param>
        /// <returns>The resulting BiDictionaryOneToOne.</returns>
        protected static BiDictionaryOneToOne<ChCoord, ushort> ConstructChTags(bool[][] physicalLayout)
        {
            var result = new BiDictionaryOneToOne<ChCoord, ushort>();
            // A ushort tag wraps after 65535, so a layout with more than 65536 enabled cells would
            // fail on a duplicate tag; 64x64 uses tags 0 to 4095.
            ushort tag = 0;
            for (int r = 0; r < physicalLayout.Length; ++r)
                for (int c = 0; c < physicalLayout[0].Length; ++c)
                {
                    bool present = physicalLayout[r][c];
                    if (!present) continue;
                    result.Add(new ChCoord(r + 1, c + 1), tag++);
                }
            return result;
        }


        /// <summary>
        /// Set the default channel labeling convension.
        /// </summary>
        public virtual void ResetChLabels()
        {
            chLC = ChLabelingConventions.Matrix;
            chLabels = null;
        }

        /// <summary>
        /// Creates and returns an array of all the coordinates (channels) with a layout which is unified to all MEA570 and MEA 2100 chips.
        /// If you need to reproduce the original layout of a particular chip use the method CreateLayoutChsArray().
        /// </summary>
        /// <returns>The array of all the coordinates (channels).</returns>
        public virtual ChCoord[] CreateFullChsArray()
        {
            // Covers every cell of the layout grid, including disabled ones; CreateLayoutChsArray
            // lists only the enabled cells.
            return CreateFullChsArray(LayoutNRows, LayoutNCols);
        }

        /// <summary>
        /// Translate the channel coordinates array to the format needed in the APS MEA chip drive on the acquisition time.<br/>
        /// The inversion of this method is FromAcqChsToChs.
        /// </summary>
        /// <param name="chs">The channels to re-order according to the temrinal pin in the connector.</param>
        /// <returns>The channels array modified according to the acquisition mode.</returns>
        public virtual ChCoord[][] FromChsToAcqChs(ChCoord[][] chs)
        {
            // Identity by default. The same array instance is returned, not a copy.
            return chs;
        }

        /// <summary>
        /// Translate the channel coordinates rect to the format needed in the APS MEA chip drive.
        /// </summary>
        /// <param name="rect">The acquired channels.</param>
        /// <returns>The channels array modified according to the acquisition mode.</returns>
        public virtual MeaRectangle FromRectangleToAcqRectangle(MeaRectangle rect)
        {
            return rect;
        }
    }
}
