/*
 * Declares the event-argument classes, delegates, enums and Area struct that DeviceImage works
 * with. InitializeComponent builds its six context menus and hooks resize, mouse, key,
 * menu-opening and click events to DeviceImage handler methods. KeyUp and KeyDown share one
 * handler. The layout, recorded-channel and selection load items share OnLoadItemClick, and two
 * save items share OnSaveItemClick, each getting the clicked item as sender. DynamicPictureBox is
 * a separate PictureBox that steps through its ImageList on a Windows Forms timer while Cycling is
 * on and it is enabled. Otherwise it stops the timer and shows a fixed static or disabled image
 * chosen by index or key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using Encoder = System.Drawing.Imaging.Encoder;
using EncoderParameter = System.Drawing.Imaging.EncoderParameter;
using EncoderParameters = System.Drawing.Imaging.EncoderParameters;
using ImageCodecInfo = System.Drawing.Imaging.ImageCodecInfo;
using ImageFormat = System.Drawing.Imaging.ImageFormat;
using CybeNix.Diagnostic;
using CybeNix.Common;
using System.ComponentModel;


namespace CybeNix.GUI.UserControls
{
    //------------------------------------------------------------
    //	CLASS:			Device Image
    //------------------------------------------------------------

    public partial class DeviceImage : UserControl
    {

        /// <summary>
        /// The constructor takes no title, so Title stays null unless a handler assigns it, while
        /// ToolTip and Ch never change.
        /// </summary>
        public class ShowingToolTipEventArgs : EventArgs
        {
            private ToolTip toolTip;
            private string title;
            private string caption;
            private ChCoord ch;

            public ToolTip ToolTip { get { return toolTip; } }
            /// <summary>
            /// Title and Caption are writable, so handlers can change the tooltip text before it is
            /// shown.
            /// </summary>
            public string Title { get { return title; } set { title = value; } }
            public string Caption { get { return caption; } set { caption = value; } }
            public ChCoord Ch { get { return ch; } }

            public ShowingToolTipEventArgs(ToolTip toolTip, string caption, ChCoord ch)
            {
                this.toolTip = toolTip;
                this.caption = caption;
                this.ch = ch;
            }
        }
        public delegate void ShowingToolTipEventHandler(object sender, ShowingToolTipEventArgs e);

        /// <summary>
        /// The array passed in is stored as is, so the raiser and every handler share the same
        /// instance.
        /// </summary>
        public class ChannelsStatusChangedEventArgs : EventArgs
        {
            private ChCoord[] channelCoords;
            private ChannelStatus newStatus;

            public ChCoord[] ChannelsCoords { get { return channelCoords; } }
            public ChannelStatus NewChannelsStatus { get { return newStatus; } }

            public ChannelsStatusChangedEventArgs(ChCoord[] channelsCoords, ChannelStatus newChannelsStatus)
            {
                this.channelCoords = channelsCoords;
                this.newStatus = newChannelsStatus;
            }
        }
        public delegate void ChannelsStatusChangedEventHandler(object sender, ChannelsStatusChangedEventArgs e);

        /// <summary>
        /// Same sharing rule as ChannelsStatusChangedEventArgs: the stored array is the caller's
        /// own.
        /// </summary>
        public class SelectedChannelsChangedEventArgs : EventArgs
        {
            private ChCoord[] selectedCoords;

            public ChCoord[] SelChannelsCoords { get { return selectedCoords; } }

            public SelectedChannelsChangedEventArgs(ChCoord[] selectedChsCoord)
            {
                this.selectedCoords = selectedChsCoord;
            }
        }
        public delegate void SelectedChannelsChangedEventHandler(object sender, SelectedChannelsChangedEventArgs e);

        /// <summary>
        /// Unlike LoadingNewClustersEventArgs, Clusters here is read-only, so handlers can only
        /// inspect it.
        /// </summary>
        public class ClustersChangedEventArgs : EventArgs
        {
            private ICluster[] clusterArray;

            public ClustersChangedEventArgs(ICluster[] clusters)
            {
                this.clusterArray = clusters;
            }

            public ICluster[] Clusters { get { return clusterArray; } }
        }

        /// <summary>
        /// Cancel starts false, so a load goes ahead unless some handler sets it.
        /// </summary>
        public class LoadingNewClustersEventArgs : EventArgs
        {
            private ICluster[] clusterList;
            private bool cancel;

            public LoadingNewClustersEventArgs(ICluster[] clusters) 
            {
                this.clusterList = clusters;
            }

            /// <summary>
            /// Both are writable, so a handler can swap the clusters about to be loaded or cancel
            /// the load.
            /// </summary>
            public ICluster[] Clusters { get { return clusterList; } set { clusterList = value; } }
            public bool Cancel { get { return cancel; } set { cancel = value; } }
        }

        public enum FlatStyles
        {
            Flat,
            Standard
        }

        /// <summary>
        /// Indicates what kind of action has to be performed
        /// </summary>
        public enum Actions
        {
            Create,
            Destroy,
            Record,
            Unrecord,
            Select,
            Deselect,
            Stimulate,
            Unstimulate
        }

        public enum ChannelsNumbersMappings : byte
        {
            MultiChannelSystems,
            UserDefined
        }

        /// <summary>
        /// The values are explicit for the same reason: each mode maps to a fixed byte.
        /// </summary>
        public enum ChannelSelectionMode : byte
        {
            Full = 0,
            SingleSquaredArea = 1,
            Single = 2,
            Sparse2 = 3,
            Sparse4 = 4,
            Sparse8 = 5,
            SparseCustom = 6
        }

        /// <summary>
        /// Implicit values follow declaration order from 0, so DeviceLayoutDefinition is 0 and
        /// ChannelValuesDisplay is 5, and reordering shifts every byte.
        /// </summary>
        public enum UserModes : byte
        {
            DeviceLayoutDefinition,
            RecordingChannelsDefinition,
            StimulationChannelsDefinition,
            RecordedChannelsSelection,
            ClustersDefinition,
            ChannelValuesDisplay
        }

        /// <summary>
        /// Explicit values fix the byte each status casts to. Reordering or renumbering them
        /// changes any stored or compared numeric value.
        /// </summary>
        public enum ChannelStatus : byte
        {
            Unknown = 0,
            NonExistent = 1,
            Created = 2,
            Recorded = 3,
            Stimulated = 4,
            RecordedAndStimulated = 5,
            Selected = 6,
            Selectable = 7
        }


        /// <summary>
        /// Free is 0 by declaration order, which is also the default of an unset field of this
        /// type.
        /// </summary>
        public enum ClusterDefinitionModes : byte
        {
            Free,
            AvoidOverlapping,
            AvoidOverlappingAndUnsquaredArea
        }

        public enum AreaDrawType
        {
            Edge,
            Fill,
            Internal
        }

        /// <summary>
        /// This is a value type, so changing a copy of an Area does not change the original.
        /// </summary>
        public struct Area
        {
            /// <summary>
            /// A default Area has all four bounds 0, AreaDrawType Edge and an empty Color.
            /// </summary>
            public int StartRow;
            public int StartCol;
            public int StopRow;
            public int StopCol;
            public AreaDrawType AreaDrawType;
            public Color Color;
        }

        private delegate void RefreshHandler();

        #region Component Designer generated code

        ///	<summary> 
        ///	Required method for Designer support - do not modify 
        ///	the contents of this method with the code editor.
        ///	</summary>

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            //
            // deviceLayoutDefinitionContextMenuStrip
            //
            this.deviceLayoutMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.createAllChannelsItem = new System.Windows.Forms.ToolStripMenuItem();
            this.destroyAllChannelsItem = new System.Windows.Forms.ToolStripMenuItem();
            this.layoutSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.loadLayoutItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveLayoutItem = new System.Windows.Forms.ToolStripMenuItem();
            //
            // activeChannelDefinitionContextMenuStrip
            //
            this.activeChannelMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.recordAllChannelsItem = new System.Windows.Forms.ToolStripMenuItem();
            this.unrecordAllChannelsItem = new System.Windows.Forms.ToolStripMenuItem();
            this.recordClusterItem = new System.Windows.Forms.ToolStripMenuItem();
            this.unrecordClusterItem = new System.Windows.Forms.ToolStripMenuItem();
            this.recordSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.loadRecordedChannelsItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveRecordedChannelsItem = new System.Windows.Forms.ToolStripMenuItem();
            //
            // channelLabelingContextMenuStrip
            //
            this.channelLabelingMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.changeChannelLabelingItem = new System.Windows.Forms.ToolStripMenuItem();
            this.matrixCoordinatesItem = new System.Windows.Forms.ToolStripMenuItem();
            this.multiChannelSystemsItem = new System.Windows.Forms.ToolStripMenuItem();
            this.noneLabelingItem = new System.Windows.Forms.ToolStripMenuItem();
            //
            // recordedChannelSelectionContextMenuStrip
            //
            this.clustersMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.loadClustersItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveClustersItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clustersSeparator = new System.Windows.Forms.ToolStripSeparator();
            //
            // channelSelectionContextMenuStrip
            //
            this.selectionMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.selectAllChannelsItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deselectAllChannelsItem = new System.Windows.Forms.ToolStripMenuItem();
            this.selectionInverseItem = new System.Windows.Forms.ToolStripMenuItem();
            this.selectClusterItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deselectClusterItem = new System.Windows.Forms.ToolStripMenuItem();
            this.selectionSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.selectionLoadLayoutItem = new System.Windows.Forms.ToolStripMenuItem();
            this.selectionSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            //
            // imageToolStripMenuItem
            //
            this.imageItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.imageSaveSizeCombo = new System.Windows.Forms.ToolStripComboBox();
            this.imageSaveItem = new System.Windows.Forms.ToolStripMenuItem();
            this.imageSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.rotateItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rotate90ClockwiseItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rotate90CounterClockwiseItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rotate180Item = new System.Windows.Forms.ToolStripMenuItem();
            this.flipItem = new System.Windows.Forms.ToolStripMenuItem();
            this.flipHorizontalItem = new System.Windows.Forms.ToolStripMenuItem();
            this.flipVerticalItem = new System.Windows.Forms.ToolStripMenuItem();
            this.restoreItem = new System.Windows.Forms.ToolStripMenuItem();
            //
            // stimulationContextMenuStrip
            //
            this.stimulationMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.stimulateAllChannelsItem = new System.Windows.Forms.ToolStripMenuItem();
            this.unstimulateAllChannelsItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stimulateClusterItem = new System.Windows.Forms.ToolStripMenuItem();
            this.unstimulateClusterItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stimulationSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.loadStimulationItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveStimulationItem = new System.Windows.Forms.ToolStripMenuItem();
            //
            // DeviceImage
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "DeviceImage";
            this.Cursor = Cursors.Hand;
            this.DoubleBuffered = true;
            this.Resize += new System.EventHandler(this.OnResizeToFit);
            this.MouseLeave += new System.EventHandler(this.OnToolTipHide);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDownStartSelection);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OnMouseUpShowContextMenu);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnMouseUpApplySelection);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMoveUpdateSelection);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(OnKeyDownUpdateAlt);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(OnKeyDownUpdateAlt);

            deviceLayoutMenu.SuspendLayout();
            activeChannelMenu.SuspendLayout();
            channelLabelingMenu.SuspendLayout();
            clustersMenu.SuspendLayout();
            selectionMenu.SuspendLayout();
            stimulationMenu.SuspendLayout();
            this.SuspendLayout();

            // deviceLayoutDefinitionContextMenuStrip
            this.deviceLayoutMenu.Items.AddRange(new ToolStripItem[] { this.createAllChannelsItem, this.destroyAllChannelsItem, this.layoutSeparator, this.loadLayoutItem, this.saveLayoutItem });
            this.deviceLayoutMenu.Name = "deviceLayoutDefinitionContextMenuStrip";
            this.deviceLayoutMenu.Size = new System.Drawing.Size(180, 98);
            this.deviceLayoutMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OnDeviceLayoutMenuOpening);
            // createAllChannelsToolStripMenuItem
            this.createAllChannelsItem.Name = "createAllChannelsToolStripMenuItem";
            this.createAllChannelsItem.Size = new System.Drawing.Size(179, 22);
            this.createAllChannelsItem.Text = "Create all channels";
            this.createAllChannelsItem.Click += new System.EventHandler(this.OnCreateAllChannelsClick);
            // destroyAllChannelsToolStripMenuItem
            this.destroyAllChannelsItem.Name = "destroyAllChannelsToolStripMenuItem";
            this.destroyAllChannelsItem.Size = new System.Drawing.Size(179, 22);
            this.destroyAllChannelsItem.Text = "Destroy all channels";
            this.destroyAllChannelsItem.Click += new System.EventHandler(this.OnDestroyAllChannelsClick);
            // toolStripSeparator3
            this.layoutSeparator.Name = "toolStripSeparator3";
            this.layoutSeparator.Size = new System.Drawing.Size(176, 6);
            // loadDeviceLayoutToolStripMenuItem
            this.loadLayoutItem.Name = "loadLayoutToolStripMenuItem";
            this.loadLayoutItem.Size = new System.Drawing.Size(179, 22);
            this.loadLayoutItem.Text = "Load MEA layout";
            this.loadLayoutItem.Click += new System.EventHandler(this.OnLoadItemClick);
            // saveLayoutToolStripMenuItem
            this.saveLayoutItem.Name = "saveLayoutToolStripMenuItem";
            this.saveLayoutItem.Size = new System.Drawing.Size(179, 22);
            this.saveLayoutItem.Text = "Save MEA layout";
            this.saveLayoutItem.Click += new System.EventHandler(this.OnSaveItemClick);

            // activeChannelDefinitionContextMenuStrip
            this.activeChannelMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.recordAllChannelsItem, this.unrecordAllChannelsItem, this.recordClusterItem, this.unrecordClusterItem, this.recordSeparator, this.loadRecordedChannelsItem, this.saveRecordedChannelsItem });
            this.activeChannelMenu.Name = "activeChannelDefinitionContextMenuStrip";
            this.activeChannelMenu.Size = new System.Drawing.Size(201, 142);
            this.activeChannelMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OnRecordMenuOpening);
            // recordAllChannelsToolStripMenuItem
            this.recordAllChannelsItem.Name = "recordAllChannelsToolStripMenuItem1";
            this.recordAllChannelsItem.Size = new System.Drawing.Size(200, 22);
            this.recordAllChannelsItem.Text = "Record all channels";
            this.recordAllChannelsItem.Click += new System.EventHandler(this.OnRecordAllChannelsClick);
            // unrecordAllChannelsToolStripMenuItem
            this.unrecordAllChannelsItem.Name = "unrecordAllChannelsToolStripMenuItem";
            this.unrecordAllChannelsItem.Size = new System.Drawing.Size(200, 22);
            this.unrecordAllChannelsItem.Text = "Unrecord all channels";
            this.unrecordAllChannelsItem.Click += new System.EventHandler(this.OnUnrecordAllChannelsClick);
            // recordClusterToolStripMenuItem
            this.recordClusterItem.Name = "recordClusterToolStripMenuItem";
            this.recordClusterItem.Size = new System.Drawing.Size(200, 22);
            this.recordClusterItem.Text = "Record cluster";
            // unrecordClusterToolStripMenuItem
            this.unrecordClusterItem.Name = "unrecordClusterToolStripMenuItem";
            this.unrecordClusterItem.Size = new System.Drawing.Size(200, 22);
            this.unrecordClusterItem.Text = "Unrecord cluster";
            // toolStripSeparator8
            this.recordSeparator.Name = "toolStripSeparator8";
            this.recordSeparator.Size = new System.Drawing.Size(197, 6);
            // loadRecordChsToolStripMenuItem
            this.loadRecordedChannelsItem.Name = "loadMEALayoutToolStripMenuItem";
            this.loadRecordedChannelsItem.Size = new System.Drawing.Size(200, 22);
            this.loadRecordedChannelsItem.Text = "Load recorded channels";
            this.loadRecordedChannelsItem.Click += new System.EventHandler(this.OnLoadItemClick);
            // saveRecordChsToolStripMenuItem
            this.saveRecordedChannelsItem.Name = "saveRecordedChannelsToolStripMenuItem";
            this.saveRecordedChannelsItem.Size = new System.Drawing.Size(200, 22);
            this.saveRecordedChannelsItem.Text = "Save recorded channels";
            this.saveRecordedChannelsItem.Click += new System.EventHandler(this.OnSaveItemClick);

            // channelLabelingContextMenuStrip
            this.channelLabelingMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.changeChannelLabelingItem});
            this.channelLabelingMenu.Name = "channelLabelingContextMenuStrip";
            this.channelLabelingMenu.Size = new System.Drawing.Size(206, 26);
            // changeChannelLabelingToolStripMenuItem
            this.changeChannelLabelingItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.matrixCoordinatesItem,
            this.multiChannelSystemsItem,
            this.noneLabelingItem});
            this.changeChannelLabelingItem.Name = "changeChannelLabelingToolStripMenuItem";
            this.changeChannelLabelingItem.Size = new System.Drawing.Size(205, 22);
            this.changeChannelLabelingItem.Text = "Change channel labeling";
            // matrixCoordinatesToolStripMenuItem
            this.matrixCoordinatesItem.Name = "matrixCoordinatesToolStripMenuItem";
            this.matrixCoordinatesItem.Size = new System.Drawing.Size(195, 22);
            this.matrixCoordinatesItem.Text = "Matrix coordinates";
            this.matrixCoordinatesItem.Click += new System.EventHandler(this.OnMatrixLabelingClick);
            // multiChannelSystemsToolStripMenuItem
            this.multiChannelSystemsItem.Name = "multiChannelSystemsToolStripMenuItem";
            this.multiChannelSystemsItem.Size = new System.Drawing.Size(195, 22);
            this.multiChannelSystemsItem.Text = "Multi Channel Systems";
            this.multiChannelSystemsItem.Click += new System.EventHandler(this.OnMultiChannelSystemsLabelingClick);
            // noneToolStripMenuItem
            this.noneLabelingItem.Checked = true;
            this.noneLabelingItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.noneLabelingItem.Name = "noneToolStripMenuItem";
            this.noneLabelingItem.Size = new System.Drawing.Size(195, 22);
            this.noneLabelingItem.Text = "None";
            this.noneLabelingItem.Click += new System.EventHandler(this.OnNoLabelingClick);

            // recordedChannelSelectionContextMenuStrip
            this.clustersMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.loadClustersItem, this.saveClustersItem });
            this.clustersMenu.Name = "recordedChannelSelectionContextMenuStrip";
            this.clustersMenu.Size = new System.Drawing.Size(144, 48);
            this.clustersMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OnClustersMenuOpening);
            // loadClustersToolStripMenuItem
            this.loadClustersItem.Name = "loadClustersToolStripMenuItem";
            this.loadClustersItem.Size = new System.Drawing.Size(143, 22);
            this.loadClustersItem.Text = "Load clusters";
            this.loadClustersItem.Click += new System.EventHandler(this.ImportClustersFromFile);
            // saveClustersToolStripMenuItem
            this.saveClustersItem.Name = "saveClustersToolStripMenuItem";
            this.saveClustersItem.Size = new System.Drawing.Size(143, 22);
            this.saveClustersItem.Text = "Save clusters";
            this.saveClustersItem.Click += new System.EventHandler(this.ExportClustersToFile);
            // toolStripSeparator5
            this.clustersSeparator.Name = "toolStripSeparator5";
            this.clustersSeparator.Size = new System.Drawing.Size(197, 6);

            // channelSelectionContextMenuStrip
            this.selectionMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectAllChannelsItem,
            this.deselectAllChannelsItem,
            this.selectionInverseItem,
            this.selectClusterItem,
            this.deselectClusterItem,
            this.selectionSeparator1,
            this.selectionLoadLayoutItem,
            this.selectionSeparator2,
            this.imageItem});
            this.selectionMenu.Name = "recordedChannelSelectionContextMenuStrip";
            this.selectionMenu.Size = new System.Drawing.Size(184, 170);
            this.selectionMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OnSelectionMenuOpening);
            // selectAllChannelsToolStripMenuItem
            this.selectAllChannelsItem.Name = "selectAllChannelsToolStripMenuItem";
            this.selectAllChannelsItem.Size = new System.Drawing.Size(183, 22);
            this.selectAllChannelsItem.Text = "Select all channels";
            this.selectAllChannelsItem.Click += new System.EventHandler(this.OnSelectAllChannelsClick);
            // deselectAllChannelsToolStripMenuItem
            this.deselectAllChannelsItem.Name = "deselectAllChannelsToolStripMenuItem";
            this.deselectAllChannelsItem.Size = new System.Drawing.Size(183, 22);
            this.deselectAllChannelsItem.Text = "Deselect all channels";
            this.deselectAllChannelsItem.Click += new System.EventHandler(this.OnDeselectAllChannelsClick);
            // selectionInverseToolStripMenuItem
            this.selectionInverseItem.Name = "selectionInverseToolStripMenuItem";
            this.selectionInverseItem.Size = new System.Drawing.Size(183, 22);
            this.selectionInverseItem.Text = "Selection inverse";
            this.selectionInverseItem.Click += new System.EventHandler(this.OnInvertChannelSelectionClick);
            // selectClusterToolStripMenuItem
            this.selectClusterItem.Name = "selectClusterToolStripMenuItem1";
            this.selectClusterItem.Size = new System.Drawing.Size(183, 22);
            this.selectClusterItem.Text = "Select cluster";
            // deselectClusterToolStripMenuItem
            this.deselectClusterItem.Name = "deselectClusterToolStripMenuItem1";
            this.deselectClusterItem.Size = new System.Drawing.Size(183, 22);
            this.deselectClusterItem.Text = "Deselect cluster";
            // toolStripSeparator1
            this.selectionSeparator1.Name = "toolStripSeparator1";
            this.selectionSeparator1.Size = new System.Drawing.Size(180, 6);
            // loadDeviceLayoutToolStripMenuItem
            this.selectionLoadLayoutItem.Name = "loadLayoutToolStripMenuItem1";
            this.selectionLoadLayoutItem.Size = new System.Drawing.Size(183, 22);
            this.selectionLoadLayoutItem.Text = "Load MEA layout";
            this.selectionLoadLayoutItem.Click += new System.EventHandler(this.OnLoadItemClick);
            // toolStripSeparator2
            this.selectionSeparator2.Name = "toolStripSeparator2";
            this.selectionSeparator2.Size = new System.Drawing.Size(180, 6);
            // imageToolStripMenuItem
            this.imageItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveMenuItem,
            this.imageSeparator,
            this.rotateItem,
            this.flipItem,
            this.restoreItem});
            this.imageItem.Name = "imageToolStripMenuItem";
            this.imageItem.Size = new System.Drawing.Size(183, 22);
            this.imageItem.Text = "Image";
            // saveMenuToolStripMenuItem
            this.saveMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.imageSaveItem,
            this.imageSaveSizeCombo});
            this.saveMenuItem.Name = "saveMenuToolStripMenuItem";
            this.saveMenuItem.Size = new System.Drawing.Size(152, 22);
            this.saveMenuItem.Text = "Save";
            this.imageSaveSizeCombo.Name = "imageSaveSizeToolStripComboBox";
            this.imageSaveSizeCombo.Size = new System.Drawing.Size(121, 23);
            this.imageSaveSizeCombo.ToolTipText = "Image Size";
            // imageSaveToolStripMenuItem
            this.imageSaveItem.Name = "imageSaveToolStripMenuItem";
            this.imageSaveItem.Size = new System.Drawing.Size(181, 22);
            this.imageSaveItem.Text = "Save...";
            this.imageSaveItem.Click += new System.EventHandler(this.SaveImageClick);
            // toolStripSeparator6
            this.imageSeparator.Name = "toolStripSeparator6";
            this.imageSeparator.Size = new System.Drawing.Size(149, 6);
            // rotateToolStripMenuItem
            this.rotateItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.rotate90ClockwiseItem,
            this.rotate90CounterClockwiseItem,
            this.rotate180Item});
            this.rotateItem.Name = "rotateToolStripMenuItem";
            this.rotateItem.Size = new System.Drawing.Size(152, 22);
            this.rotateItem.Text = "Rotate";
            // rotate90ClockwiseToolStripMenuItem
            this.rotate90ClockwiseItem.Name = "rotate90ClockwiseToolStripMenuItem";
            this.rotate90ClockwiseItem.Size = new System.Drawing.Size(186, 22);
            this.rotate90ClockwiseItem.Text = "90° clockwise";
            this.rotate90ClockwiseItem.Click += new System.EventHandler(this.RotateRight);
            // rotate90CounterClockwiseToolStripMenuItem
            this.rotate90CounterClockwiseItem.Name = "rotate90CounterClockwiseToolStripMenuItem";
            this.rotate90CounterClockwiseItem.Size = new System.Drawing.Size(186, 22);
            this.rotate90CounterClockwiseItem.Text = "90° counterclockwise";
            this.rotate90CounterClockwiseItem.Click += new System.EventHandler(this.RotateLeft);
            // rotate180ToolStripMenuItem
            this.rotate180Item.Name = "rotate180ToolStripMenuItem";
            this.rotate180Item.Size = new System.Drawing.Size(186, 22);
            this.rotate180Item.Text = "180°";
            this.rotate180Item.Click += new System.EventHandler(this.Rotate180);
            // flipToolStripMenuItem
            this.flipItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.flipHorizontalItem,
            this.flipVerticalItem});
            this.flipItem.Name = "flipToolStripMenuItem";
            this.flipItem.Size = new System.Drawing.Size(152, 22);
            this.flipItem.Text = "Flip";
            // flipHorizontalToolStripMenuItem
            this.flipHorizontalItem.Name = "flipHorizontalToolStripMenuItem";
            this.flipHorizontalItem.Size = new System.Drawing.Size(129, 22);
            this.flipHorizontalItem.Text = "Horizontal";
            this.flipHorizontalItem.Click += new System.EventHandler(this.FlipHorizontal);
            // flipVerticalToolStripMenuItem
            this.flipVerticalItem.Name = "flipVerticalToolStripMenuItem";
            this.flipVerticalItem.Size = new System.Drawing.Size(129, 22);
            this.flipVerticalItem.Text = "Vertical";
            this.flipVerticalItem.Click += new System.EventHandler(this.FlipVertical);
            // restoreToolStripMenuItem
            this.restoreItem.Name = "restoreToolStripMenuItem";
            this.restoreItem.Size = new System.Drawing.Size(152, 22);
            this.restoreItem.Text = "Restore";
            this.restoreItem.Click += new System.EventHandler(this.ResetTransform);

            // stimulationContextMenuStrip
            this.stimulationMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.stimulateAllChannelsItem, this.unstimulateAllChannelsItem, this.stimulateClusterItem, this.unstimulateClusterItem, this.stimulationSeparator, this.loadStimulationItem, this.saveStimulationItem });
            this.stimulationMenu.Name = "activeChannelDefinitionContextMenuStrip";
            this.stimulationMenu.Size = new System.Drawing.Size(214, 142);
            this.stimulationMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OnStimulateMenuOpening);
            // stimulateAllChannelsToolStripMenuItem
            this.stimulateAllChannelsItem.Name = "stimulateAllChannelsToolStripMenuItem";
            this.stimulateAllChannelsItem.Size = new System.Drawing.Size(213, 22);
            this.stimulateAllChannelsItem.Text = "Stimulate all channels";
            this.stimulateAllChannelsItem.Click += new System.EventHandler(this.OnStimulateAllChannelsClick);
            // unstimulateAllChannelsToolStripMenuItem
            this.unstimulateAllChannelsItem.Name = "unstimulateAllChannelsToolStripMenuItem";
            this.unstimulateAllChannelsItem.Size = new System.Drawing.Size(213, 22);
            this.unstimulateAllChannelsItem.Text = "Unstimulate all channels";
            this.unstimulateAllChannelsItem.Click += new System.EventHandler(this.OnUnstimulateAllChannelsClick);
            // stimulateClusterToolStripMenuItem
            this.stimulateClusterItem.Name = "stimulateClusterToolStripMenuItem";
            this.stimulateClusterItem.Size = new System.Drawing.Size(213, 22);
            this.stimulateClusterItem.Text = "Stimulate cluster";
            // unstimulateClusterToolStripMenuItem
            this.unstimulateClusterItem.Name = "unstimulateClusterToolStripMenuItem";
            this.unstimulateClusterItem.Size = new System.Drawing.Size(213, 22);
            this.unstimulateClusterItem.Text = "Unstimulate cluster";
            // toolStripSeparator4
            this.stimulationSeparator.Name = "toolStripSeparator4";
            this.stimulationSeparator.Size = new System.Drawing.Size(210, 6);
            // loadStimulationChannelsToolStripMenuItem
            this.loadStimulationItem.Name = "loadStimulationChannelsToolStripMenuItem";
            this.loadStimulationItem.Size = new System.Drawing.Size(213, 22);
            this.loadStimulationItem.Text = "Load stimulation channels";
            this.loadStimulationItem.Click += new System.EventHandler(this.OnLoadStimulationChannelsClick);
            // saveStimulationChannelsToolStripMenuItem
            this.saveStimulationItem.Name = "saveStimulationChannelsToolStripMenuItem";
            this.saveStimulationItem.Size = new System.Drawing.Size(213, 22);
            this.saveStimulationItem.Text = "Save stimulation channels";
            this.saveStimulationItem.Click += new System.EventHandler(this.OnSaveStimulationChannelsClick);

            deviceLayoutMenu.ResumeLayout(false);
            activeChannelMenu.ResumeLayout(false);
            channelLabelingMenu.ResumeLayout(false);
            clustersMenu.ResumeLayout(false);
            selectionMenu.ResumeLayout(false);
            stimulationMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }

    /// <summary>
    /// The timer is a Windows Forms timer, so TimerTick runs on the UI thread and may set Image
    /// directly.
    /// </summary>
    public class DynamicPictureBox : PictureBox
    {
        System.Windows.Forms.ImageList imageList;

        /// <summary>
        /// Only TimerTick changes this index, and stopping the cycle does not reset it, so a
        /// restart continues from the image after the last one shown.
        /// </summary>
        int currImgIdx;
        /// <summary>
        /// -1 means no static or disabled image, and ShowImage then keeps whatever is shown.
        /// </summary>
        int staticImgIdx = -1;
        string staticImgKey = "";
        int disabledImgIdx = -1;
        string disabledImgKey = "";
        /// <summary>
        /// Starts false, so a new box does not cycle until Cycling is set to true.
        /// </summary>
        bool cycling;

        /// <summary>
        /// Created disabled; only Cycling and OnEnabledChanged start it, through CanCycle.
        /// </summary>
        System.Windows.Forms.Timer timer;

        #region Constructors
        /// <summary>
        /// No image list is set here, so CanCycle stays false until ImageList is assigned and
        /// Cycling is turned on.
        /// </summary>
        public DynamicPictureBox()
        {
            // Init timer
            this.timer = new System.Windows.Forms.Timer();
            // The default cycle period is 500 milliseconds.
            this.timer.Interval = 500;
            this.timer.Tick += new EventHandler(TimerTick);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Replacing the list leaves the stored static and disabled indices unchanged, so they then
        /// point into the new list.
        /// </summary>
        public System.Windows.Forms.ImageList ImageList
        {
            get { return imageList; }
            set { imageList = value; }
        }
        /// <summary>
        /// Setting the index directly does not update StaticImgKey, so the two can disagree.
        /// </summary>
        public int StaticImgIdx
        {
            get { return staticImgIdx; }
            set { staticImgIdx = value; }
        }
        public string StaticImgKey
        {
            get { return staticImgKey; }
            set
            {
                // A key that is not in the list is ignored, and so is any key set while there is
                // no list. The previous key and index are kept, so ImageList must be assigned
                // before the keys.
                if (imageList != null)
                {
                    // IndexOfKey returns -1 when no image has this key, and its key comparison
                    // ignores case.
                    int idx = imageList.Images.IndexOfKey(value);
                    if (idx != -1)
                    {
                        staticImgKey = value;
                        staticImgIdx = idx;
                    }
                }
            }
        }
        /// <summary>
        /// Like StaticImgIdx, a direct set leaves DisabledImgKey as it was.
        /// </summary>
        public int DisabledImgIdx
        {
            get { return disabledImgIdx; }
            set { disabledImgIdx = value; }
        }
        public string DisabledImgKey
        {
            get { return disabledImgKey; }
            set
            {
                // Follows the same rule as StaticImgKey.
                if (imageList != null)
                {
                    int idx = imageList.Images.IndexOfKey(value);
                    if (idx != -1)
                    {
                        disabledImgKey = value;
                        disabledImgIdx = idx;
                    }
                }
            }
        }
        /// <summary>
        /// Milliseconds, passed straight to the timer, which throws for values below 1.
        /// </summary>
        public int Interval
        {
            get { return this.timer.Interval; }
            set { this.timer.Interval = value; }
        }
        /// <summary>
        /// Turning cycling off stops the timer through ShowImage and shows the static image, or
        /// keeps the current one when StaticImgIdx is -1.
        /// </summary>
        public bool Cycling
        {
            get { return this.cycling; }
            set
            {
                // The flag is stored before the timer is set, because CanCycle reads it.
                this.cycling = value;
                if (this.cycling)
                {
                    // Turning cycling on while disabled or without an image list leaves the timer
                    // off. Re-enabling the control starts it later.
                    this.timer.Enabled = this.CanCycle;
                }
                else
                {
                    // Show static image
                    this.ShowImage(this.staticImgIdx);
                }
            }
        }

        /// <summary>
        /// Cycling needs all three: an image list, Cycling on, and the control enabled.
        /// </summary>
        public bool CanCycle
        {
            // Enabled here is the control's effective state, so it is also false while a parent
            // control is disabled.
            get
            {
                if ((this.imageList != null) && this.cycling)
                    return this.Enabled;
                else
                    return false;
            }
        }
        #endregion

        #region Private functions
        /// <summary>
        /// The timer is only started when CanCycle is true, and CanCycle requires an image list.
        /// </summary>
        private void TimerTick(Object sender, EventArgs e)
        {
            // An empty list ends the tick early, since the modulo below would otherwise divide by
            // zero.
            if (this.imageList.Images.Count == 0)
                return;
            this.currImgIdx++;
            // Wraps the index. With 4 images it goes 1, 2, 3, 0, so the first tick after starting
            // shows image 1, not image 0.
            this.currImgIdx %= this.imageList.Images.Count;
            this.Image = this.imageList.Images[this.currImgIdx];
        }
        #endregion

        #region Overriden functions
        /// <summary>
        /// Disabling always stops the timer through ShowImage, even when DisabledImgIdx is -1 and
        /// the picture stays.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            if (this.Enabled)
            {
                // Re-enabling resumes cycling only if Cycling is on and an image list is set.
                this.timer.Enabled = this.CanCycle;
            }
            else
            {
                // Show disabled image
                this.ShowImage(this.disabledImgIdx);
            }
            // The base is called after the image is updated, so EnabledChanged handlers see the
            // new picture.
            base.OnEnabledChanged(e);
        }
        #endregion


        /// <summary>
        /// Example: with 3 images, index 2 shows the last one, while 3 or -1 only stops the timer.
        /// </summary>
        private void ShowImage(int imgIdx)
        {
            // Stops cycling first, so a later tick cannot replace the static or disabled image.
            this.timer.Enabled = false;
            // An index of -1 (the default when no key has matched) or one past the end of the list
            // leaves the current picture unchanged.
            if ((imgIdx >= 0) && (imgIdx < this.imageList.Images.Count))
            {
                this.Image = this.imageList.Images[imgIdx];
            }
        }
    }
}
