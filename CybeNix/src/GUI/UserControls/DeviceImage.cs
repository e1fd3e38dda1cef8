/*
 * Implements a Windows Forms control, declared as a partial class, that models a device as a grid
 * of channels with per-channel state arrays and a list of named clusters. The row and column
 * counts size the grids and divide the control's pixel size into whole-pixel channel cells, from
 * which RealWidth and RealHeight follow. Public cluster methods check names, overlap rules and
 * indexes, change the list, call the map and color helpers, request a repaint and raise the
 * clusters-changed handler with a fresh array copy. Coordinates passed as ChCoord are 1-based,
 * while the internal arrays are indexed 0-based as [row][col], so each crossing between them adds
 * or subtracts one. The constructor must run InitializeComponent before anything touches the
 * context menus or the save-size combo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using CybeNix.Common;
using CybeNix.DataProcessing;

namespace CybeNix.GUI.UserControls
{
    /// <summary>
    /// Draws the image of a device by drawing approximately circles for channels. This control can be interactive in device editing
    /// or channel selection applications.
    /// The x-axis goes from left to right, y-axis goes from bottom to top.
    /// </summary>
    public partial class DeviceImage : UserControl
    {
        /// <summary>
        /// Defines what labeling convention is used for labeling the channels
        /// </summary>
        [
            Browsable(true),
            Category("Appearance"),
            DefaultValue(default(ChLabelingConventions)),
            Description("Indicates that the channels are labeled according to the MultiChannelSystem convention")
        ]
        public ChLabelingConventions ChannelLabelingConvention
        {
            // Reads return the stored field, but writes go through SetLabelingConvention rather
            // than assigning the field directly.
            get { return labelingConventions; }
            set { SetLabelingConvention(value); }
        }

        private const double defaultDisplaySize = 500d;

        /// <summary>
        /// Both counts start at 64, so ChannelWidth and ChannelHeight have a nonzero divisor before
        /// the constructor calls ChangeLayoutDimensions.
        /// </summary>
        private int rowCount = 64, columnCount = 64;
        private UserModes userMode;
        private ChannelSelectionMode channelSelectionMode;
        private int customRank = 2;
        private ClusterDefinitionModes clusterDefinitionMode;
        private Color defaultColor = Color.Blue;

        /// <summary>
        /// Indicates whether the status of the channels can be modified or not.
        /// </summary>
        [
            Browsable(true),
            Category("Behavior"),
            DefaultValue(true),
            Description("Indicates if the status of the channels can be modified or not")
        ]
        public bool Modifiable
        {
            get
            {
                return isModifiable;
            }
            set
            {
                // Only stored; no repaint or state update is requested when the flag changes.
                isModifiable = value;
            }
        }
        private bool isModifiable = true;


        /// <summary>
        /// true for having highlighted channels above selected channels; false otherwise.
        /// </summary>
        [
            Browsable(true),
            Category("Behavior"),
            Description("True for having highlighted channels above selected channels; false otherwise")
        ]
        public bool HighlightZOrderAboveSelection
        {
            get
            {
                return zOrderAboveSelection;
            }
            set
            {
                // Stored without requesting a repaint.
                zOrderAboveSelection = value;
            }
        }

        private Boolean zOrderAboveSelection = true;

        /// <summary>
        /// Specifies the maximum size of the control.
        /// </summary>
        [
            Browsable(true),
            Category("Layout"),
            Description("Specifies the maximum size of the control")
        ]
        public override Size MaximumSize
        {
            get
            {
                return maxSize;
            }
            set
            {
                // The limit is kept in the maxSize field instead of the base property. ResizeToFit
                // then runs before InvalidateImage, so the invalidation comes after any size
                // change it makes.
                maxSize = value;
                ResizeToFit();
                InvalidateImage();
            }
        }

        /// <summary>
        /// Defines the UserMode of the Device Image which can be: 
        /// Normal, ReadOnly, Selection, Administration and ClusterCreation.
        /// </summary>
        [
            Browsable(true),
            Category("Behavior"),
            Description("Indicates the purpose for which the control is used")
        ]
        public UserModes UserMode
        {
            get
            {
                return userMode;
            }
            set
            {
                // The mode is stored first so UpdateStatusColor works from the new mode; the image
                // is invalidated afterwards.
                userMode = value;
                UpdateStatusColor();
                InvalidateImage();
            }
        }
        /// <summary>
        /// Gets and sets the number of rows in the MEA device layout image that this
        /// control should draw.
        /// </summary>
        [
            Browsable(true),
            Category("Appearance"),
            Description("Indicates the number of rows in the MEA device layout image")
        ]
        public int NumberOfRows
        {
            get
            {
                return rowCount;
            }
            set
            {
                // Stores the row count and hands both counts to ChangeLayoutDimensions, so
                // changing rows keeps the current column count.
                rowCount = value;
                ChangeLayoutDimensions(rowCount, columnCount);
            }
        }

        /// <summary>
        /// Gets and sets the number of columns in the MEA device layout image that this control should draw.
        /// </summary>
        [
            Browsable(true),
            Category("Appearance"),
            Description("Indicates the number of columns in the MEA device layout image")
        ]
        public int NumberOfColumns
        {
            get
            {
                return columnCount;
            }
            set
            {
                // Same as NumberOfRows: the current row count is passed along unchanged.
                columnCount = value;
                ChangeLayoutDimensions(rowCount, columnCount);
            }
        }

        /// <summary>
        /// Indicates the way by which channel selection is performed.
        /// </summary>
        [
            Browsable(true),
            Category("Behavior"),
            DefaultValue(true),
            Description("Indicates the way by which channel selection is performed.")
        ]
        public ChannelSelectionMode ChSelectionMode
        {
            get
            {
                return channelSelectionMode;
            }
            set
            {
                // Changing this does not re-check ClusterDefinitionMode, so an AvoidOverlapping
                // mode set earlier stays in place even if the selection mode moves away from
                // SingleSquaredArea.
                channelSelectionMode = value;
            }
        }

        /// <summary>
        /// only available if either the ChSelectionMode set to SingleRow/ColumsChannelChunk or the ChSelectionMode set to custom and the device image is in read only mode  
        /// </summary>
        public int ChsSelectionCustomRank
        {
            get
            {
                return customRank;
            }
            set
            {
                // Stored without validation; zero or negative ranks are accepted here.
                customRank = value;
            }
        }

        /// <summary>
        /// Indicates the modes in which clusters can be defined.
        /// </summary>
        [
            Browsable(true),
            Category("Behavior"),
            DefaultValue(true),
            Description("Indicates the modes in which clusters can be defined.")
        ]
        public ClusterDefinitionModes ClusterDefinitionMode
        {
            get
            {
                return clusterDefinitionMode;
            }
            set
            {
                // AvoidOverlapping is accepted only while ChSelectionMode is SingleSquaredArea, so
                // that selection mode must be set first. Every other cluster mode, including
                // AvoidOverlappingAndUnsquaredArea, is stored without this check. Existing
                // clusters are not re-validated against the new mode.
                if (value == ClusterDefinitionModes.AvoidOverlapping &&
                    channelSelectionMode != ChannelSelectionMode.SingleSquaredArea)
                    throw new ArgumentException("Cluster definition mode with avoid overlapping and unsquared area " +
                        "can be defined only for singel squared area channel selection mode.");
                clusterDefinitionMode = value;
            }
        }

        /// <summary>
        /// Indicates the appearance of the control.
        /// </summary>
        [
            Browsable(true),
            Category("Appearance"),
            DefaultValue(FlatStyles.Standard),
            Description("Specifies the appearance of this control")
        ]
        public FlatStyles FlatStyle
        {
            get { return flatStyle; }
            // Stored without requesting a repaint.
            set { flatStyle = value; }
        }
        private FlatStyles flatStyle = FlatStyles.Standard;

        /// <summary>
        /// Indicates whether the edges of each channel are drawn.
        /// </summary>
        [
            Browsable(true),
            Category("Appearance"),
            DefaultValue(true),
            Description("Indicates whether the edges of each channel are drawn")
        ]
        public bool EdgesDrawn
        {
            get { return edgesDrawn; }
            // Stored without requesting a repaint.
            set { edgesDrawn = value; }
        }
        private bool edgesDrawn = true;
        
        private ChLabelingConventions labelingConventions;

        /// <summary>
        /// Indicates the maximum number of channels that can be selected (-1 if there is no limit).
        /// </summary>
        [
            Browsable(true),
            Category("Behavior"),
            DefaultValue(-1),
            Description("Indicates how many channels can be selected at the most. -1 means there is no limit.")
        ]
        public int MaximumNumberOfSelectableChannels
        {
            get { return maxSelectableChannels; }
            // -1 stands for no limit; other values are stored without a range check.
            set { maxSelectableChannels = value; }
        }
        private int maxSelectableChannels = -1;


        public ColorScaleImage.ColorDef ColorDef
        {
            get { return colorDefinition; }
            set
            {
                // Invalidate followed by Update forces an immediate synchronous repaint with the
                // new color definition.
                colorDefinition = value;
                Invalidate();
                Update();
            }
        }

        [
           Browsable(false),
           DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public ColorGradient ColorGradient
        {
            // Reads and writes go through the current colorDefinition object, so replacing
            // ColorDef also changes which gradient this property sees. The property is hidden from
            // the property grid and not serialized by the designer.
            get { return colorDefinition.ColorGradient; }
            set
            {
                colorDefinition.ColorGradient = value;
                Invalidate();
                Update();
            }
        }

        /// <summary>
        /// Indicates whether at least one channel is selected.
        /// </summary>
        public bool IsAnyChannelsSelected
        {
            // Builds the full array of selected coordinates on every read just to test its length,
            // so each read costs a complete GetSelectedChannelCoords call.
            get { return GetSelectedChannelCoords().Length != 0; }
        }

        public double MinimumDisplayedValue
        {
            // Stored without comparing it with MaximumDisplayedValue; a minimum above the maximum
            // is not rejected here.
            get { return minDisplayValue; }
            set { minDisplayValue = value; }
        }

        public double MaximumDisplayedValue
        {
            get { return maxDisplayValue; }
            set { maxDisplayValue = value; }
        }

        public ChannelsNumbersMappings ChannelsNumbersMapping
        {
            get { return numberingScheme; }
            set { numberingScheme = value; }
        }

        /// <summary>
        /// Gets the width actually covered by the channels.
        /// </summary>
        public int RealWidth
        {
            get
            {
                // One extra pixel is added when HasNarrowChannels is true. Example: Width 500 and
                // 64 columns give a ChannelWidth of 7, so RealWidth is 448, or 449 with narrow
                // channels.
                if (HasNarrowChannels())
                    return ChannelWidth * columnCount + 1;
                return ChannelWidth * columnCount;
            }
        }

        /// <summary>
        /// Gets the height actually covered by the channels.
        /// </summary>
        public int RealHeight
        {
            get
            {
                // The same rule as RealWidth, applied to ChannelHeight and the row count.
                if (HasNarrowChannels())
                    return ChannelHeight * rowCount + 1;
                return ChannelHeight * rowCount;
            }
        }

        /// <summary>
        /// Gets the width of a single channel, at least 1 pixel.
        /// </summary>
        public int ChannelWidth
        {
            get
            {
                // Integer division truncates, so leftover pixels stay unused. When the control is
                // narrower than the column count, e.g. Width 40 with 64 columns, 40 / 64 is 0 and
                // the width is clamped to 1, which makes RealWidth 64, wider than the control.
                int width = Width / columnCount;
                if (width < 1)
                    width = 1;
                return width;
            }
        }

        /// <summary>
        /// Gets the height of a single channel, at least 1 pixel.
        /// </summary>
        public int ChannelHeight
        {
            get
            {
                // Mirrors ChannelWidth for rows: Height 300 with 64 rows gives 4 pixels per
                // channel and a RealHeight of 256.
                int height = Height / rowCount;
                if (height < 1)
                    height = 1;
                return height;
            }
        }

        /// <summary>
        /// Created up front so ColorGradient can read and write through it before any ColorDef is
        /// assigned.
        /// </summary>
        private ColorScaleImage.ColorDef colorDefinition = new ColorScaleImage.ColorDef();
        private Point lastMouseLocation = new Point(0, 0);

        private DateTime spikeEdgesTime = DateTime.Now;
        private Color highlightColor = Color.Yellow;
        private Color highlight2Color = Color.Cyan;

        /// <summary>
        /// Per-channel state grids indexed [row][col] from 0, while ChCoord values are 1-based;
        /// IsHighlighted and IsHighlighted2 read the highlight grids with that offset.
        /// </summary>
        private bool[][] channelExists;
        private bool[][] channelRecorded;
        private bool[][] channelStimulated;
        private bool[][] channelSelected;
        private bool[][] channelSelectable;
        private bool[][] channelHighlighted;
        private bool[][] channelHighlighted2;
        private ChCoord[] lastSelectedCoords;
        private bool selectionChanged;
        private ChCoord[] highlightedCoords;
        private ChCoord[] highlightedCoords2;
        private short[][] gridValues;
        private double[][] displayedValues;
        private double minDisplayValue;
        private double maxDisplayValue;
        private bool altPressed;
        private ToolTip toolTip;
        private Point selectionStart;
        private Point selectionEnd;
        private bool drawOverlay;
        private bool isOverlappingCluster;
        private ChannelsNumbersMappings numberingScheme;
        private Color[][] channelColors;
        private Size lastSize;
        private Size maxSize;
        private Matrix viewTransform;
        private List<ICluster> clusters;
        /// <summary>
        /// Per-cell ids read by GetChannelsExcludingIds, where -1 means the cell has no channel.
        /// </summary>
        private sbyte[][] channelIds;
        private Area[] areas;
        private bool[][] activeChannelMask;

        /// <summary>
        /// Designer-created components; InitializeComponent must run before any of these menus or
        /// the combo are used.
        /// </summary>
        private IContainer components;
        private ContextMenuStrip deviceLayoutMenu;
        private ToolStripMenuItem createAllChannelsItem;
        private ToolStripMenuItem destroyAllChannelsItem;
        private ToolStripMenuItem loadLayoutItem;
        private ToolStripMenuItem saveLayoutItem;
        private ContextMenuStrip activeChannelMenu;
        private ToolStripMenuItem recordAllChannelsItem;
        private ToolStripMenuItem unrecordAllChannelsItem;
        private ToolStripMenuItem loadRecordedChannelsItem;
        private ToolStripMenuItem saveRecordedChannelsItem;
        private ToolStripSeparator layoutSeparator;
        private ContextMenuStrip channelLabelingMenu;
        private ToolStripMenuItem changeChannelLabelingItem;
        private ToolStripMenuItem matrixCoordinatesItem;
        private ToolStripMenuItem multiChannelSystemsItem;
        private ToolStripMenuItem noneLabelingItem;
        private ContextMenuStrip clustersMenu;
        private ToolStripMenuItem loadClustersItem;
        private ToolStripMenuItem saveClustersItem;
        private ToolStripSeparator clustersSeparator;
        private ToolStripMenuItem recordClusterItem;
        private ToolStripMenuItem unrecordClusterItem;
        private ToolStripSeparator recordSeparator;
        private ToolStripMenuItem selectAllChannelsItem;
        private ToolStripMenuItem deselectAllChannelsItem;
        private ToolStripMenuItem selectClusterItem;
        private ToolStripMenuItem deselectClusterItem;
        private ToolStripSeparator selectionSeparator1;
        private ToolStripMenuItem selectionLoadLayoutItem;
        private ToolStripSeparator selectionSeparator2;
        private ContextMenuStrip selectionMenu;
        private ToolStripMenuItem imageItem;
        private ToolStripMenuItem restoreItem;
        private ToolStripMenuItem rotateItem;
        private ToolStripMenuItem rotate90ClockwiseItem;
        private ToolStripMenuItem rotate90CounterClockwiseItem;
        private ToolStripMenuItem rotate180Item;
        private ToolStripMenuItem flipItem;
        private ToolStripMenuItem flipHorizontalItem;
        private ToolStripMenuItem flipVerticalItem;
        private ContextMenuStrip stimulationMenu;
        private ToolStripMenuItem stimulateAllChannelsItem;
        private ToolStripMenuItem unstimulateAllChannelsItem;
        private ToolStripMenuItem stimulateClusterItem;
        private ToolStripMenuItem unstimulateClusterItem;
        private ToolStripSeparator stimulationSeparator;
        private ToolStripMenuItem loadStimulationItem;
        private ToolStripMenuItem saveStimulationItem;
        private ToolStripMenuItem selectionInverseItem;
        private ToolStripMenuItem saveMenuItem;
        private ToolStripComboBox imageSaveSizeCombo;
        private ToolStripMenuItem imageSaveItem;
        private ToolStripSeparator imageSeparator;

        #region Ctor

        public DeviceImage(short numberOfRows, short numberOfColumns)
        {
            // Must come first: the menus and imageSaveSizeCombo used further down are otherwise
            // still null.
            InitializeComponent();

            lastSize = this.Size;
            numberingScheme = ChannelsNumbersMappings.UserDefined;
            
            // ResizeRedraw repaints the whole control on every resize, and DoubleBuffered draws
            // off-screen so those repaints don't flicker.
            this.ResizeRedraw = true;
            this.DoubleBuffered = true;

            // Sets the grid to the constructor's dimensions before the size-dependent steps below.
            ChangeLayoutDimensions(numberOfRows, numberOfColumns);

            toolTip = new ToolTip();
            // The tooltip appears at once, with no initial or reshow delay, and stays up to 10
            // seconds.
            toolTip.AutoPopDelay = 10000;
            toolTip.InitialDelay = 0;
            toolTip.ReshowDelay = 0;

            clusters = new List<ICluster>();
            viewTransform = new Matrix();

            UpdateStatusColor();

            // Derives Height from the current Width. The per-column width is cast to int before
            // multiplying, e.g. Width 150 with 64 columns gives 2.34, cast to 2, so Height becomes
            // 128 for 64 rows.
            float aspr = (float)Width / (float)columnCount;
            Height = (int)aspr * rowCount;
            drawOverlay = false;
            // (-1, -1) lies outside every channel cell and is the starting value for both ends of
            // the selection rectangle.
            selectionStart = new Point(-1, -1);
            selectionEnd = selectionStart;

            // Each context menu gets a separator appended after its designer-defined items.
            selectionMenu.Items.Add(new ToolStripSeparator());
            deviceLayoutMenu.Items.Add(new ToolStripSeparator());
            activeChannelMenu.Items.Add(new ToolStripSeparator());
            stimulationMenu.Items.Add(new ToolStripSeparator());
            clustersMenu.Items.Add(new ToolStripSeparator());

            // Enum.GetValues returns the values in ascending order, so the combo entries go from
            // the smallest to the largest scale factor. Each factor multiplies the column and row
            // counts, e.g. a factor of 2 on a 64 x 64 grid gives the entry 128x128.
            var sizes = Enum.GetValues(typeof(ExportCamShotSize));

            foreach (var value in sizes)
            {
                var columns = (int)(ExportCamShotSize)value * numberOfColumns;
                var rows = (int)(ExportCamShotSize)value * numberOfRows;

                imageSaveSizeCombo.Items.Add(columns + "x" + rows);
            }

            // Preselects the third entry, which requires ExportCamShotSize to define at least
            // three values; otherwise this assignment throws.
            imageSaveSizeCombo.SelectedIndex = 2;
        }

        /// <summary>
        /// Default constructor used by the designer, with a 64 x 64 grid.
        /// </summary>
        public DeviceImage()
            : this(64, 64)
        {
        }
        #endregion

        #region Events occuring by the user

        /// <summary>
        /// Backing delegates for the control's events; each is checked for null before it is
        /// invoked, as in the cluster methods below.
        /// </summary>
        private ShowingToolTipEventHandler showingToolTipHandler;
        private ChannelsStatusChangedEventHandler channelsStatusChangedHandler;
        private SelectedChannelsChangedEventHandler selectedChannelsChangedHandler;
        private EventHandler<ClustersChangedEventArgs> clustersChangedHandler;

        private EventHandler<LoadingNewClustersEventArgs> loadingNewClustersHandler;
        #endregion

        #region Functionality

        #region Public Methods

        /// <summary>
        /// Checks whether a given channel is highlighted.
        /// </summary>
        /// <param name="chCoords">The coordinates of the channel.</param>
        /// <returns>True, if the channel was highlighted; false otherwise.</returns>
        public bool IsHighlighted(ChCoord chCoords)
        {
            // ChCoord is 1-based, so Row 1, Col 1 reads cell [0][0]; a row or column of 0, or one
            // beyond the grid, throws IndexOutOfRangeException.
            return channelHighlighted[chCoords.Row - 1][chCoords.Col - 1];
        }

        public bool IsHighlighted2(ChCoord chCoords)
        {
            // The same 1-based lookup as IsHighlighted, on the second highlight grid.
            return channelHighlighted2[chCoords.Row - 1][chCoords.Col - 1];
        }

        #endregion

        /// <summary>
        /// Gets or sets all the clusters that have been added to the panel.
        /// </summary>
        public ICluster[] Clusters
        {
            get
            {
                // Returns a copy of the list, so callers can't add or remove clusters through the
                // array, though the ICluster objects themselves are shared.
                return clusters.ToArray();
            }
            set
            {
                // Null clears the clusters and redraws. Otherwise every element is checked for
                // null before anything changes, the old clusters are dropped without a redraw, and
                // AddClusters redraws once. If a new cluster fails validation, the ones added
                // before it stay and the old set is already gone.
                if (value != null)
                {
                    if (value.IsAnyNull())
                        throw new ArgumentNullException();
                    ResetClusters(false);
                    AddClusters(value);
                }
                else
                    ResetClusters(true);
            }
        }

        /// <summary>
        /// Gets an array of clusters that contain non-zero number of channels assigned to them.
        /// </summary>
        public ICluster[] NotEmptyClusters
        {
            get
            {
                // The local list shadows the field, so the loop reads the field through
                // this.clusters.
                List<ICluster> clusters = new List<ICluster>();
                for (int i = 0; i < this.clusters.Count; i++)
                {
                    if(this.clusters[i].Chs.Length != 0)
                        clusters.Add(this.clusters[i]);
                }
                return clusters.ToArray();
            }
        }

        /// <summary>
        /// Collects 1-based coordinates of every cell whose id is neither -1 nor one of ids; with
        /// no ids given, it returns each cell that has a channel.
        /// </summary>
        private List<ChCoord> GetChannelsExcludingIds(params int[] ids)
        {
            List<ChCoord> coords = new List<ChCoord>();
            for (int row = 0; row < rowCount; row++)
                for (int col = 0; col < columnCount; col++)
                {
                    sbyte id = channelIds[row][col];
                    int noChannel = -1; 
                    if (id == noChannel || ids.Contains(channelIds[row][col]))
                        continue;
                    coords.Add(new ChCoord(row + 1, col + 1));
                }
            return coords;
        }
        /// <summary>
        /// Gets the index of a cluster given its name.
        /// </summary>
        /// <param name="clusterName">The name of the cluster</param>
        /// <returns>The index of the cluster if found; -1 otherwise.</returns>
        public int GetClusterIndex(string clusterName)
        {
            // Compares lower-cased names, so "Cluster1" and "cluster1" match. The first match
            // wins, and -1 means no match.
            int i = -1;
            for (int k = 0; k < clusters.Count; k++)
                if (clusters[k].Name.ToLower() == clusterName.ToLower())
                {
                    i = k;
                    break;
                }
            return i;
        }
        /// <summary>
        /// Gets the names of all the defined clusters.
        /// </summary>
        /// <returns>Array of all the names of the defined clusters.</returns>
        private string[] GetClusterNames()
        {
            string[] names = new string[clusters.Count];
            for (int i = 0; i < clusters.Count; i++)
                names[i] = clusters[i].Name;
            return names;
        }

        /// <summary>
        /// Changes the Z-order of a cluster, i.e. its index.
        /// </summary>
        /// <param name="index">The current index of the cluster.</param>
        /// <param name="newIndex">The new index of the cluster.</param>
        public void ChangeClusterZOrder(int index, int newIndex)
        {
            // newIndex is checked against the count before removal, so moving a cluster to the
            // last position works. Example: [A, B, C] with index 0 and newIndex 2 removes A to
            // give [B, C], then inserts at 2 to give [B, C, A].
            if (index < 0 || index >= clusters.Count || newIndex >= clusters.Count || newIndex < 0)
                throw new IndexOutOfRangeException();
            var c = clusters[index];
            clusters.RemoveAt(index);
            clusters.Insert(newIndex, c);
            // Both helpers run only after the list has its final order.
            RebuildClusterMap();
            UpdateStatusColor();
        }

        public void ChangeClusterRangeZOrder(int index, int count, int newIndex)
        {
            if (index < 0 || index + count >= clusters.Count || newIndex < 0 || newIndex + count >= clusters.Count)
                throw new IndexOutOfRangeException();
            // Copies the block out, removes it, then inserts it at newIndex in the shortened list.
            // Example: [A, B, C, D, E] with index 1, count 2 and newIndex 2 gives [A, D, E] and
            // then [A, D, B, C, E].
            ICluster[] sel = new ICluster[count];
            for (int i = 0; i < count; i++)
                sel[i] = clusters[index + i];
            clusters.RemoveRange(index, count);
            clusters.InsertRange(newIndex, sel);
            RebuildClusterMap();
            UpdateStatusColor();
        }

        public void ModifyCluster(int index, string newName)
        {
            if (index < 0 || index >= clusters.Count)
                throw new IndexOutOfRangeException();
            // A name equal to this cluster's own name returns without change, and a name used by
            // another cluster throws. The comparison is exact, unlike the case-insensitive
            // GetClusterIndex, so a name differing only in case passes here.
            var names = GetClusterNames();
            if(names.Contains(newName))
            {
                if (names[index] == newName)
                    return;
                throw new ArgumentException("The specified name already exist amon the cluster collection");
            }
            clusters[index].Name = newName;
        }

        public void ModifyCluster(int index, ChCoord[] newChs)
        {
            if (index < 0 || index >= clusters.Count)
                throw new IndexOutOfRangeException();
            // Replaces the channel set by first removing every channel and then adding newChs, so
            // channels missing from newChs leave the cluster.
            RemoveAllChannelsFromCluster(index);
            AddChannelsToCluster(index, newChs);
        }

        public void ModifyCluster(int index, Color newColor)
        {
            if (index < 0 || index >= clusters.Count)
                throw new IndexOutOfRangeException();
            clusters[index].Color = newColor;
            UpdateStatusColor();
            InvalidateImage();
        }

        public void ModifyCluster(int index, string newName, Color newColor, ChCoord[] newChs)
        {
            // Applies the name, then the color, then the channels. A name conflict throws before
            // the color or channels change, but a later failure leaves the earlier changes
            // applied.
            ModifyCluster(index, newName);
            ModifyCluster(index, newColor);
            ModifyCluster(index, newChs);
        }

        private void ResetClusters(bool redraw)
        {
            // Replaces the list with a new one; the handler fires with an empty array whether or
            // not a redraw is requested.
            clusters = new List<ICluster>();
            ResetClusterMap();
            if (redraw)
            {
                UpdateStatusColor();
                InvalidateImage();
            }
            if (clustersChangedHandler != null)
                clustersChangedHandler(this, new ClustersChangedEventArgs(clusters.ToArray()));
        }

        public void ClearClusters()
        {
            ResetClusters(true);
        }

        private void AddClusterInternal(ICluster cluster, bool redraw)
        {
            // Names must be non-empty and must be unique, ignoring case.
            if (string.IsNullOrEmpty(cluster.Name))
                throw new ArgumentException("Invalid cluster name");
            int i = GetClusterIndex(cluster.Name);
            if (i != -1)
                throw new ArgumentException("Invalid cluster name");

            // In any mode other than Free, overlap with an existing cluster is rejected, and
            // AvoidOverlappingAndUnsquaredArea also requires a rectangle without holes. Nothing is
            // added when a check throws.
            if (clusterDefinitionMode != ClusterDefinitionModes.Free)
            {
                if (cluster.OverlapWithAny(clusters.ToArray()))
                    throw new ArgumentException("The cluster being added overlaps with one or " +
                        "more of the predefined clusters and the cluster definition mode does not allow overlapping.");
                if (clusterDefinitionMode == ClusterDefinitionModes.AvoidOverlappingAndUnsquaredArea && !cluster.IsSolidRect())
                    throw new ArgumentException("The cluster being added is not a solid rectangle (rectangle with no holes) and the cluster definition mode does not allow it.");
            }
            // The new cluster goes to the end of the list, and its channels are mapped as the last
            // cluster right after.
            clusters.Add(cluster);
            MapChannelsToLastCluster(cluster.Chs);

            // With redraw off, colors and image are left to the caller, as AddClusters does after
            // its loop. An empty cluster updates colors but skips the invalidation.
            if (redraw)
            {
                UpdateStatusColor();
                if(cluster.Chs.Length > 0)
                    InvalidateImage();
            }
            // Fires after each single addition, so AddClusters raises the handler once per cluster
            // plus once at its end.
            if (clustersChangedHandler != null)
                clustersChangedHandler(this, new ClustersChangedEventArgs(clusters.ToArray()));
        }
        /// <summary>
        /// Add one cluster to the existed clusters.
        /// </summary>
        /// <param name="cluster">The new cluster to be added.</param>
        public void AddCluster(ICluster cluster)
        {
            AddClusterInternal(cluster, true);
        }

        /// <summary>
        /// Adds clusters to the existed clusters
        /// </summary>
        /// <param name="clusters">The clusters to be added.</param>
        public void AddClusters(ICluster[] clusters)
        {
            // Each cluster is checked and added without a redraw. A throw stops the loop and
            // leaves the earlier ones added, with no final redraw or event.
            for (int i = 0; i < clusters.Length; i++)
            {
                ICluster cl = clusters[i];
                bool redrawFlag = false;
                AddClusterInternal(cl, redrawFlag);
            }
            UpdateStatusColor();
            InvalidateImage();
            if (clustersChangedHandler != null)
                clustersChangedHandler(this, new ClustersChangedEventArgs(this.clusters.ToArray()));
        }

        private void AddChannelToClusterAt(int clusterIndex, int row, int col)
        {
            // Converts 0-based grid indexes into a 1-based ChCoord.
            AddChannelCoordToCluster(clusterIndex, new ChCoord(row + 1, col + 1));
        }

        private void AddChannelCoordToCluster(int clusterIndex, ChCoord coord)
        {
            // An out-of-range cluster index is ignored silently, while the ModifyCluster overloads
            // throw.
            if (clusterIndex < 0 || clusterIndex >= clusters.Count)
                return;
            ICluster ch = clusters[clusterIndex];
            // UpdateClusterIndex runs only for coordinates new to this cluster, and Union keeps
            // the set free of duplicates. Adding a channel the cluster already has therefore
            // changes nothing, but still repaints and raises the event.
            if (!ch.Chs.Contains(coord))
            {
                UpdateClusterIndex(clusterIndex, coord);
            }
            ch.Chs = ch.Chs.Union(new[] { coord }).ToArray();
            InvalidateImage();
            if (clustersChangedHandler != null)
                clustersChangedHandler(this, new ClustersChangedEventArgs(clusters.ToArray()));
        }

        /// <summary>
        /// Adds channels to an existing cluster
        /// </summary>
        /// <param name="clusterIndex">The cluster to which the channels should be added</param>
        /// <param name="chs">The channels to be added</param>
        public void AddChannelsToCluster(int clusterIndex, ChCoord[] chs)
        {
            if (clusterIndex < 0 || clusterIndex >= clusters.Count)
                return;
            ICluster cluster = clusters[clusterIndex];

            // The same rule as the single-channel version, applied per coordinate; the union is
            // taken once after the loop.
            foreach (ChCoord ch in chs)
                if (!cluster.Chs.Contains(ch))
                {
                    UpdateClusterIndex(clusterIndex, ch);
                }
            cluster.Chs = cluster.Chs.Union(chs).ToArray();
            InvalidateImage();
            if (clustersChangedHandler != null)
                clustersChangedHandler(this, new ClustersChangedEventArgs(clusters.ToArray()));
        }

        /// <summary>
        /// Adds channels to an existing cluster
        /// </summary>
        /// <param name="clusterName">The name of the cluster to which the channels should be added</param>
        /// <param name="chs">The channels to be added</param>
        public void AddChannelsToCluster(string clusterName, ChCoord[] chs)
        {
            // Unknown names are ignored, and the lookup ignores case.
            int ind = GetClusterIndex(clusterName);
            if (ind != -1)
                AddChannelsToCluster(ind, chs);
        }

        /// <summary>
        /// Removes a cluster from the panel.
        /// </summary>
        /// <param name="clusterName">The name of the cluster</param>
        public void RemoveCluster(string clusterName)
        {
            RemoveClusterByName(clusterName, true);
        }

        #endregion
    }
}
