/*
 * Presents the application preferences in one reusable dialog. A tree on the left picks one of six
 * pages, which are tagged with Node values and moved into the main panel at construction.
 * SetControls copies AppPreferences.Instance into the controls on construction and each time the
 * form is shown, and any edit enables Apply. Apply and OK copy the controls back through
 * ApplyControls, and the local Save then redraws the device image if one of its colours changed
 * and raises PreferencesChanged; OK also calls AppPreferences.Instance.Save. Cancel and a close by
 * the user only hide the form. Marker limits are shown as one minus the stored value.
 */
using CybeNix.Acquisition;
using CybeNix.Configurations;
using CybeNix.GUI.UserControls;
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace CybeNix.GUI
{
  /// <summary>
  /// Single preferences window. The page panels sit beside the main table at design size and are
  /// moved into the main panel at start-up. Controls are loaded from AppPreferences.Instance once,
  /// and closing only hides the form, so the same instance and its control values are reused.
  /// </summary>
  public class PreferencesForm : Form
  {
    #region Enums
    /// <summary>
    /// Each value tags both a tree node and its page panel, and ShowSelectedPanel shows the panel
    /// whose tag equals the selected node's tag. Every selectable node therefore needs a value here
    /// and a panel carrying the same value.
    /// </summary>
    public enum Node : short 
    {
      /// <summary>
      /// Tags the Graphs parent node and the page that holds only the two maximum counts.
      /// </summary>
      Graphs,
      /// <summary>
      /// Tags the page with trace, plot and marker colours, widths and limits.
      /// </summary>
      GraphsAppearance,
      /// <summary>
      /// Tags the page with the raster and ISI plot settings.
      /// </summary>
      GraphsSettings,
      /// <summary>
      /// Tags the Recorder page with the file naming and BioCAM options.
      /// </summary>
      Rec,
      /// <summary>
      /// Tags the page with the eight channel colours of the device image.
      /// </summary>
      DeviceImage,  
      /// <summary>
      /// Tags the General page, whose node is node 0 and so is the page shown first. Values are
      /// only compared with each other in this file, so their numbers carry no meaning here.
      /// </summary>
      General
    }
    #endregion
    #region Events
    /// <summary>
    /// These attributes list the event under Action in the designer's property grid.
    /// </summary>
    [Category("Action"), Description("Occurs whenever preference have been changed."), Browsable(true)]
    public event PreferencesChangedEventHandler PreferencesChanged;
    /// <summary>
    /// Has the same shape as EventHandler; Save raises it with empty EventArgs, so listeners read
    /// the new values from AppPreferences.Instance, not from the arguments.
    /// </summary>
    public delegate void PreferencesChangedEventHandler(object sender, EventArgs e);
    #endregion
    #region Fields
    /// <summary>
    /// Created on first use of Instance and never replaced, because FormClosing turns a close by
    /// the user into a hide.
    /// </summary>
    private static PreferencesForm _instance = null;
    /// <summary>
    /// Serves both as an allowed key and as the one key that may shorten the appending format text.
    /// </summary>
    private const string Backspace = "\b";
    /// <summary>
    /// Keys the appending-format box accepts: backspace and the digit zero, nothing else.
    /// </summary>
    private const string AllowedFormatKeys = "\b0";
    #endregion
    #region Properties
    /// <summary>
    /// Lazy creation has no lock, and the form belongs to whichever thread first reads this
    /// property.
    /// </summary>
    public static PreferencesForm Instance
    {
      // Returns the single form; callers show and hide it but never construct it.
      get 
      {
        // The first read runs the private constructor, which builds every control and loads it
        // from AppPreferences.Instance, so the preferences must be ready by then.
        if (_instance == null)
          _instance = new PreferencesForm();
        // Every later read returns this same object, with whatever page was last selected.
        return _instance; 
      }
    }
    /// <summary>
    /// Set by the device-image colour handlers. Save redraws the device image once when it is set
    /// and then clears it.
    /// </summary>
    private bool changeDeviceImage = false;
    #endregion
    #region Annoying windows forms generated code from VisualStudio Designer
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    /// <summary>
    /// SetNodes finds its nodes by Name, and AfterSelect switches the visible page.
    /// </summary>
    private System.Windows.Forms.TreeView _treeView;
    /// <summary>
    /// Read-only; ShowSelectedPanel replaces the design text with the selected node's text.
    /// </summary>
    private System.Windows.Forms.TextBox _titleTextBox;
    private System.Windows.Forms.GroupBox _graphsAppearanceGroupBox;
    /// <summary>
    /// Is the form's AcceptButton, so Enter in most controls runs OK.
    /// </summary>
    private System.Windows.Forms.Button _okButton;
    /// <summary>
    /// Is the form's CancelButton, so Escape clicks it and the form is only hidden.
    /// </summary>
    private System.Windows.Forms.Button _cancelButton;
    /// <summary>
    /// Its Enabled state marks unapplied edits; the constructor, Apply and each showing clear it.
    /// </summary>
    private System.Windows.Forms.Button _applyButton;
    private System.Windows.Forms.Label _rawTracesColorLabel;
    private System.Windows.Forms.PictureBox _rawTracesColorPictureBox;
    private System.Windows.Forms.Label _plotsLineColorLabel;
    private System.Windows.Forms.PictureBox _plotsLineColorPictureBox;
    private System.Windows.Forms.Label _plotsFillColorLabel;
    private System.Windows.Forms.PictureBox _plotsFillColorPictureBox;
    private System.Windows.Forms.GroupBox _graphsPlotsGroupBox;
    private System.Windows.Forms.GroupBox _graphsRawTracesGroupBox;
    /// <summary>
    /// Takes 0.5 to 5 in steps of 0.5, as does the plots line width.
    /// </summary>
    private System.Windows.Forms.NumericUpDown _rawTracesWidthNumericUpDown;
    private System.Windows.Forms.Label _rawTracesWidthLabel;
    private System.Windows.Forms.NumericUpDown _plotsLineWidthNumericUpDown;
    private System.Windows.Forms.Label _plotsLineWidthLabel;
    private System.Windows.Forms.GroupBox _graphsSettingsGroupBox;
    private System.Windows.Forms.Label _maxNoOfPlotsLabel;
    private System.Windows.Forms.Label _maxNoOfRawTracesLabel;
    /// <summary>
    /// Both count boxes take whole numbers from 1 to 4096.
    /// </summary>
    private System.Windows.Forms.NumericUpDown _maxNoOfRawTracesNumericUpDown;
    private System.Windows.Forms.NumericUpDown _maxNoOfPlotsNumericUpDown;
    private System.Windows.Forms.Label _isiPlotsLabel1;
    /// <summary>
    /// The Graphs page; it holds only the Settings group with the two maximum counts.
    /// </summary>
    private System.Windows.Forms.Panel _graphsPanel;
    private System.Windows.Forms.Panel _recPanel; 
    private System.Windows.Forms.Panel _deviceImagePanel;
    private System.Windows.Forms.GroupBox _diAppearanceGroupBox;
    private System.Windows.Forms.GroupBox _diChannelsTypeColorGroupBox;
    private System.Windows.Forms.Label _label48;
    private System.Windows.Forms.PictureBox _diExistentChFillColorPictureBox;
    private System.Windows.Forms.PictureBox _diRecordedChFillColorPictureBox;
    private System.Windows.Forms.Label _label49;
    private System.Windows.Forms.PictureBox _diRecStimChFillColorPictureBox;
    private System.Windows.Forms.Label _label13;
    private System.Windows.Forms.PictureBox _diStimulatedChFillColorPictureBox;
    private System.Windows.Forms.Label _label12;
    private System.Windows.Forms.Label _label14;
    private System.Windows.Forms.PictureBox _diExistentChEdgeColorPictureBox;
    private System.Windows.Forms.PictureBox _diRecStimChEdgeColorPictureBox;
    private System.Windows.Forms.Label _label15;
    private System.Windows.Forms.PictureBox _diSelectedChEdgeColorPictureBox;
    private System.Windows.Forms.Label _label16;
    private System.Windows.Forms.Panel _graphsSettingsPanel;
    private System.Windows.Forms.GroupBox _graphsRasterPlotsGroupBox;
    /// <summary>
    /// Runs 0 to 5.
    /// </summary>
    private System.Windows.Forms.TrackBar _rasBarWidthTrackBar;
    private System.Windows.Forms.Label label18;
    private System.Windows.Forms.Label label17;
    /// <summary>
    /// Runs 2 to 10, the track bar's default maximum.
    /// </summary>
    private System.Windows.Forms.TrackBar _rasBarHeightTrackBar;
    private System.Windows.Forms.GroupBox _isiPlotsGroupBox;
    /// <summary>
    /// Takes 10 to 1000 bins.
    /// </summary>
    private System.Windows.Forms.NumericUpDown _isiSemiLogNoOfBinsNumericUpDown;
    private System.Windows.Forms.Label label20;
    private System.Windows.Forms.GroupBox _graphsMarkersGroupBox;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label _spikeEventsUpperLimitLabel;
    private System.Windows.Forms.Label _spikeEventsLowerLimitLabel;
    private System.Windows.Forms.Label _spikeEventsLineWidthLabel;
    /// <summary>
    /// All marker line widths take 0.5 to 9 in steps of 0.5.
    /// </summary>
    private System.Windows.Forms.NumericUpDown _spikeEventsLineWidthNumericUpDown;
    private System.Windows.Forms.NumericUpDown _spikeEventsUpperLimitNumericUpDown;
    private System.Windows.Forms.NumericUpDown _spikeEventsLowerLimitNumericUpDown;
    private System.Windows.Forms.Label _spikeEventsLabel;
    private System.Windows.Forms.Label _artifactEventsUpperLimitLabel;
    private System.Windows.Forms.Label _artifactEventsLowerLimitLabel;
    private System.Windows.Forms.Label _artifactEventsLineWidthLabel;
    private System.Windows.Forms.Label _artifactEventsLabel;
    private System.Windows.Forms.NumericUpDown _artifactEventsLineWidthNumericUpDown;
    private System.Windows.Forms.NumericUpDown _artifactEventsUpperLimitNumericUpDown;
    private System.Windows.Forms.NumericUpDown _artifactEventsLowerLimitNumericUpDown;
    private System.Windows.Forms.PictureBox _artifactEventsColorPictureBox;
    private System.Windows.Forms.PictureBox _spikeEventsColorPictureBox;
    private System.Windows.Forms.Label _spikeEventsColorLabel;
    private System.Windows.Forms.Label _artifactEventsColorLabel;
    /// <summary>
    /// Holds the wavelet, burst and network-burst rows; SetNodes does not move it into the main
    /// panel, so it stays among the form's own controls.
    /// </summary>
    private System.Windows.Forms.Panel _panel1;
    private System.Windows.Forms.Label _netBurstEventsUpperLimitLabel;
    private System.Windows.Forms.Label _netBurstEventsLowerLimitLabel;
    private System.Windows.Forms.Label _netBurstEventsLineWidthLabel;
    private System.Windows.Forms.NumericUpDown _netBurstEventsLineWidthNumericUpDown;
    private System.Windows.Forms.NumericUpDown _netBurstEventsUpperLimitNumericUpDown;
    private System.Windows.Forms.NumericUpDown _netBurstEventsLowerLimitNumericUpDown;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.Label _netBurstEventsLabel;
    private System.Windows.Forms.Label _burstEventsPositionLabel;
    private System.Windows.Forms.Label _burstEventsLineWidthLabel;
    private System.Windows.Forms.NumericUpDown _burstEventsLineWidthNumericUpDown;
    private System.Windows.Forms.NumericUpDown _burstEventsLocationNumericUpDown;
    private System.Windows.Forms.Label label10;
    private System.Windows.Forms.Label label11;
    private System.Windows.Forms.Label _burstEventsLabel;
    private System.Windows.Forms.Label waveletEventsUpperLimitLabel;
    private System.Windows.Forms.Label waveletEventsLowerLimitLabel;
    private System.Windows.Forms.Label waveletEventsLineWidthLabel;
    private System.Windows.Forms.NumericUpDown _waveletEventsLineWidthNumericUpDown;
    private System.Windows.Forms.NumericUpDown _waveletEventsUpperLimitNumericUpDown;
    private System.Windows.Forms.NumericUpDown _waveletEventsLowerLimitNumericUpDown;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.Label waveletEventsLabel;
    private System.Windows.Forms.PictureBox _waveletEventsColorPictureBox;
    private System.Windows.Forms.Label _waveletEventsColorLabel;
    private System.Windows.Forms.Label _netBurstEventsColorLabel;
    private System.Windows.Forms.PictureBox _netBurstEventsColorPictureBox;
    private System.Windows.Forms.PictureBox _burstEventsColorPictureBox;
    private System.Windows.Forms.Label _burstEventsColorLabel;
    private System.Windows.Forms.Panel _graphsAppearancePanel;
    private System.Windows.Forms.PictureBox _diSelectedChFillColorPictureBox;
    private System.Windows.Forms.Label _label19;
    private System.Windows.Forms.GroupBox _recSettingsGroupBox;
    private System.Windows.Forms.TextBox _baseFileNameTextBox;
    private System.Windows.Forms.Label _label21;
    private System.Windows.Forms.Label _label22;
    /// <summary>
    /// Its KeyPress handler limits typed input to zeros and backspace.
    /// </summary>
    private System.Windows.Forms.TextBox _appendingStringFormatTextBox;
    private System.Windows.Forms.CheckBox _biocamHasLegacyFirmwareCheckBox;
    private System.Windows.Forms.Panel _generalPanel;
    private System.Windows.Forms.GroupBox _generalUserSettingsGroupBox;
    private System.Windows.Forms.Button _generalUserSettingsRestorePromptsButton;
    /// <summary>
    /// Host of the six page panels; it fills the middle cell of the table's right column.
    /// </summary>
    private System.Windows.Forms.Panel _mainPanel;
    private System.Windows.Forms.TableLayoutPanel _mainTableLayoutPanel;
    private System.Windows.Forms.Panel _buttonsPanel;
    private System.Windows.Forms.GroupBox _recBioCAMGroupBox;
    private System.Windows.Forms.Label _label23;
    private System.Windows.Forms.CheckBox _checkForBioCAMUpdatesCheckBox;
    /// <summary>
    /// Starts disabled and takes 1 to 100 days, its default maximum being 100.
    /// </summary>
    private System.Windows.Forms.NumericUpDown _checkForBioCAMUpdatesNumericUpDown;
    private System.Windows.Forms.Label _label24;
    /// <summary>
    /// Takes 5 to 300, and each showing disables it while a closed loop is mounted.
    /// </summary>
    private System.Windows.Forms.NumericUpDown _closedLoopNBuffersNumericUpDown;
    #endregion

    #region Constructors, Destructors, Constructor-related and Destructor-related methods
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose( bool disposing )
    {
      // InitializeComponent never assigns components, so in this form only the base disposal does
      // any work.
      if( disposing && components != null )
      {
        components.Dispose();
      }
      // The base Form disposal releases the window and its child controls, including the page
      // panels moved into _mainPanel.
      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("General");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Recorder");
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("Appearance");
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("Settings");
            System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("Graphs", new System.Windows.Forms.TreeNode[] {
            treeNode3,
            treeNode4});
            System.Windows.Forms.TreeNode treeNode6 = new System.Windows.Forms.TreeNode("Device Image");
            this._treeView = new System.Windows.Forms.TreeView();
            this._titleTextBox = new System.Windows.Forms.TextBox();
            this._graphsAppearanceGroupBox = new System.Windows.Forms.GroupBox();
            this._isiPlotsLabel1 = new System.Windows.Forms.Label();
            this._graphsMarkersGroupBox = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this._spikeEventsUpperLimitLabel = new System.Windows.Forms.Label();
            this._spikeEventsLowerLimitLabel = new System.Windows.Forms.Label();
            this._spikeEventsLineWidthLabel = new System.Windows.Forms.Label();
            this._spikeEventsLineWidthNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this._spikeEventsUpperLimitNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this._spikeEventsLowerLimitNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this._spikeEventsLabel = new System.Windows.Forms.Label();
            this._artifactEventsUpperLimitLabel = new System.Windows.Forms.Label();
            this._artifactEventsLowerLimitLabel = new System.Windows.Forms.Label();
            this._artifactEventsLineWidthLabel = new System.Windows.Forms.Label();
            this._artifactEventsLabel = new System.Windows.Forms.Label();
            this._artifactEventsLineWidthNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this._artifactEventsUpperLimitNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this._artifactEventsLowerLimitNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this._artifactEventsColorPictureBox = new System.Windows.Forms.PictureBox();
            this._spikeEventsColorPictureBox = new System.Windows.Forms.PictureBox();
            this._spikeEventsColorLabel = new System.Windows.Forms.Label();
            this._artifactEventsColorLabel = new System.Windows.Forms.Label();
            this._graphsPlotsGroupBox = new System.Windows.Forms.GroupBox();
            this._plotsLineWidthNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this._plotsLineWidthLabel = new System.Windows.Forms.Label();
            this._plotsLineColorLabel = new System.Windows.Forms.Label();
            this._plotsLineColorPictureBox = new System.Windows.Forms.PictureBox();
            this._plotsFillColorPictureBox = new System.Windows.Forms.PictureBox();
            this._plotsFillColorLabel = new System.Windows.Forms.Label();
            this._graphsRawTracesGroupBox = new System.Windows.Forms.GroupBox();
            this._rawTracesWidthNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this._rawTracesWidthLabel = new System.Windows.Forms.Label();
            this._rawTracesColorLabel = new System.Windows.Forms.Label();
            this._rawTracesColorPictureBox = new System.Windows.Forms.PictureBox();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this._applyButton = new System.Windows.Forms.Button();
            this._graphsSettingsGroupBox = new System.Windows.Forms.GroupBox();
            this._maxNoOfPlotsNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this._maxNoOfRawTracesNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this._maxNoOfPlotsLabel = new System.Windows.Forms.Label();
            this._maxNoOfRawTracesLabel = new System.Windows.Forms.Label();
            this._graphsPanel = new System.Windows.Forms.Panel();
            this._graphsSettingsPanel = new System.Windows.Forms.Panel();
            this._isiPlotsGroupBox = new System.Windows.Forms.GroupBox();
            this._isiSemiLogNoOfBinsNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.label20 = new System.Windows.Forms.Label();
            this._graphsRasterPlotsGroupBox = new System.Windows.Forms.GroupBox();
            this._rasBarHeightTrackBar = new System.Windows.Forms.TrackBar();
            this._rasBarWidthTrackBar = new System.Windows.Forms.TrackBar();
            this.label18 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this._recPanel = new System.Windows.Forms.Panel();
            this._recBioCAMGroupBox = new System.Windows.Forms.GroupBox();
            this._checkForBioCAMUpdatesNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this._label24 = new System.Windows.Forms.Label();
            this._closedLoopNBuffersNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this._label23 = new System.Windows.Forms.Label();
            this._checkForBioCAMUpdatesCheckBox = new System.Windows.Forms.CheckBox();
            this._biocamHasLegacyFirmwareCheckBox = new System.Windows.Forms.CheckBox();
            this._recSettingsGroupBox = new System.Windows.Forms.GroupBox();
            this._appendingStringFormatTextBox = new System.Windows.Forms.TextBox();
            this._label22 = new System.Windows.Forms.Label();
            this._baseFileNameTextBox = new System.Windows.Forms.TextBox();
            this._label21 = new System.Windows.Forms.Label();
            this._deviceImagePanel = new System.Windows.Forms.Panel();
            this._diAppearanceGroupBox = new System.Windows.Forms.GroupBox();
            this._diChannelsTypeColorGroupBox = new System.Windows.Forms.GroupBox();
            this._diSelectedChFillColorPictureBox = new System.Windows.Forms.PictureBox();
            this._label19 = new System.Windows.Forms.Label();
            this._diSelectedChEdgeColorPictureBox = new System.Windows.Forms.PictureBox();
            this._label16 = new System.Windows.Forms.Label();
            this._diRecStimChEdgeColorPictureBox = new System.Windows.Forms.PictureBox();
            this._label15 = new System.Windows.Forms.Label();
            this._label14 = new System.Windows.Forms.Label();
            this._diExistentChEdgeColorPictureBox = new System.Windows.Forms.PictureBox();
            this._diRecStimChFillColorPictureBox = new System.Windows.Forms.PictureBox();
            this._label13 = new System.Windows.Forms.Label();
            this._diStimulatedChFillColorPictureBox = new System.Windows.Forms.PictureBox();
            this._label12 = new System.Windows.Forms.Label();
            this._label48 = new System.Windows.Forms.Label();
            this._diExistentChFillColorPictureBox = new System.Windows.Forms.PictureBox();
            this._diRecordedChFillColorPictureBox = new System.Windows.Forms.PictureBox();
            this._label49 = new System.Windows.Forms.Label();
            this._panel1 = new System.Windows.Forms.Panel();
            this._netBurstEventsUpperLimitLabel = new System.Windows.Forms.Label();
            this._netBurstEventsLowerLimitLabel = new System.Windows.Forms.Label();
            this._netBurstEventsLineWidthLabel = new System.Windows.Forms.Label();
            this._netBurstEventsLineWidthNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this._netBurstEventsUpperLimitNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this._netBurstEventsLowerLimitNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this._netBurstEventsLabel = new System.Windows.Forms.Label();
            this._burstEventsPositionLabel = new System.Windows.Forms.Label();
            this._burstEventsLineWidthLabel = new System.Windows.Forms.Label();
            this._burstEventsLineWidthNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this._burstEventsLocationNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this._burstEventsLabel = new System.Windows.Forms.Label();
            this.waveletEventsUpperLimitLabel = new System.Windows.Forms.Label();
            this.waveletEventsLowerLimitLabel = new System.Windows.Forms.Label();
            this.waveletEventsLineWidthLabel = new System.Windows.Forms.Label();
            this._waveletEventsLineWidthNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this._waveletEventsUpperLimitNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this._waveletEventsLowerLimitNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.waveletEventsLabel = new System.Windows.Forms.Label();
            this._waveletEventsColorPictureBox = new System.Windows.Forms.PictureBox();
            this._waveletEventsColorLabel = new System.Windows.Forms.Label();
            this._netBurstEventsColorLabel = new System.Windows.Forms.Label();
            this._netBurstEventsColorPictureBox = new System.Windows.Forms.PictureBox();
            this._burstEventsColorPictureBox = new System.Windows.Forms.PictureBox();
            this._burstEventsColorLabel = new System.Windows.Forms.Label();
            this._graphsAppearancePanel = new System.Windows.Forms.Panel();
            this._generalPanel = new System.Windows.Forms.Panel();
            this._generalUserSettingsGroupBox = new System.Windows.Forms.GroupBox();
            this._generalUserSettingsRestorePromptsButton = new System.Windows.Forms.Button();
            this._mainPanel = new System.Windows.Forms.Panel();
            this._mainTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._buttonsPanel = new System.Windows.Forms.Panel();
            this._graphsAppearanceGroupBox.SuspendLayout();
            this._graphsMarkersGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._spikeEventsLineWidthNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._spikeEventsUpperLimitNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._spikeEventsLowerLimitNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._artifactEventsLineWidthNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._artifactEventsUpperLimitNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._artifactEventsLowerLimitNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._artifactEventsColorPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._spikeEventsColorPictureBox)).BeginInit();
            this._graphsPlotsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._plotsLineWidthNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._plotsLineColorPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._plotsFillColorPictureBox)).BeginInit();
            this._graphsRawTracesGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._rawTracesWidthNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._rawTracesColorPictureBox)).BeginInit();
            this._graphsSettingsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._maxNoOfPlotsNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._maxNoOfRawTracesNumericUpDown)).BeginInit();
            this._graphsPanel.SuspendLayout();
            this._graphsSettingsPanel.SuspendLayout();
            this._isiPlotsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._isiSemiLogNoOfBinsNumericUpDown)).BeginInit();
            this._graphsRasterPlotsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._rasBarHeightTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._rasBarWidthTrackBar)).BeginInit();
            this._recPanel.SuspendLayout();
            this._recBioCAMGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._checkForBioCAMUpdatesNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._closedLoopNBuffersNumericUpDown)).BeginInit();
            this._recSettingsGroupBox.SuspendLayout();
            this._deviceImagePanel.SuspendLayout();
            this._diAppearanceGroupBox.SuspendLayout();
            this._diChannelsTypeColorGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._diSelectedChFillColorPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._diSelectedChEdgeColorPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._diRecStimChEdgeColorPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._diExistentChEdgeColorPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._diRecStimChFillColorPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._diStimulatedChFillColorPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._diExistentChFillColorPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._diRecordedChFillColorPictureBox)).BeginInit();
            this._panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._netBurstEventsLineWidthNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._netBurstEventsUpperLimitNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._netBurstEventsLowerLimitNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._burstEventsLineWidthNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._burstEventsLocationNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._waveletEventsLineWidthNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._waveletEventsUpperLimitNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._waveletEventsLowerLimitNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._waveletEventsColorPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._netBurstEventsColorPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._burstEventsColorPictureBox)).BeginInit();
            this._graphsAppearancePanel.SuspendLayout();
            this._generalPanel.SuspendLayout();
            this._generalUserSettingsGroupBox.SuspendLayout();
            this._mainTableLayoutPanel.SuspendLayout();
            this._buttonsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _treeView
            // 
            this._treeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._treeView.Location = new System.Drawing.Point(3, 3);
            this._treeView.Name = "treeView";
            treeNode1.Name = "generalNode";
            treeNode1.Text = "General";
            treeNode2.Name = "recNode";
            treeNode2.Text = "Recorder";
            treeNode3.Name = "graphsAppearanceNode";
            treeNode3.Text = "Appearance";
            treeNode4.Name = "graphsSettingsNode";
            treeNode4.Text = "Settings";
            treeNode5.Name = "graphsNode";
            treeNode5.Text = "Graphs";
            treeNode6.Name = "deviceImage";
            treeNode6.Text = "Device Image";
            this._treeView.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2,
            treeNode5,
            treeNode6});
            this._mainTableLayoutPanel.SetRowSpan(this._treeView, 3);
            this._treeView.Size = new System.Drawing.Size(144, 499);
            this._treeView.TabIndex = 0;
            this._treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeView_AfterSelect);
            // 
            // _titleTextBox
            // 
            this._titleTextBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this._titleTextBox.Cursor = System.Windows.Forms.Cursors.Default;
            this._titleTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this._titleTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._titleTextBox.Location = new System.Drawing.Point(153, 3);
            this._titleTextBox.Name = "titleTextBox";
            this._titleTextBox.ReadOnly = true;
            this._titleTextBox.Size = new System.Drawing.Size(252, 23);
            this._titleTextBox.TabIndex = 1;
            this._titleTextBox.Text = "EXAMPLE";
            // 
            // _graphsAppearanceGroupBox
            // 
            this._graphsAppearanceGroupBox.Controls.Add(this._isiPlotsLabel1);
            this._graphsAppearanceGroupBox.Controls.Add(this._graphsMarkersGroupBox);
            this._graphsAppearanceGroupBox.Controls.Add(this._graphsPlotsGroupBox);
            this._graphsAppearanceGroupBox.Controls.Add(this._graphsRawTracesGroupBox);
            this._graphsAppearanceGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this._graphsAppearanceGroupBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._graphsAppearanceGroupBox.Location = new System.Drawing.Point(0, 0);
            this._graphsAppearanceGroupBox.Name = "graphsAppearanceGroupBox";
            this._graphsAppearanceGroupBox.Size = new System.Drawing.Size(524, 264);
            this._graphsAppearanceGroupBox.TabIndex = 2;
            this._graphsAppearanceGroupBox.TabStop = false;
            this._graphsAppearanceGroupBox.Text = "Appearance";
            // 
            // _isiPlotsLabel1
            // 
            this._isiPlotsLabel1.AutoSize = true;
            this._isiPlotsLabel1.Location = new System.Drawing.Point(133, 240);
            this._isiPlotsLabel1.Name = "label9";
            this._isiPlotsLabel1.Size = new System.Drawing.Size(388, 13);
            this._isiPlotsLabel1.TabIndex = 17;
            this._isiPlotsLabel1.Text = "(*) Value as chart fraction, given 0 the bottom edge of the chart and 1 the top o" +
    "ne";
            // 
            // _graphsMarkersGroupBox
            // 
            this._graphsMarkersGroupBox.Controls.Add(this.label3);
            this._graphsMarkersGroupBox.Controls.Add(this.label4);
            this._graphsMarkersGroupBox.Controls.Add(this.label2);
            this._graphsMarkersGroupBox.Controls.Add(this.label1);
            this._graphsMarkersGroupBox.Controls.Add(this._spikeEventsUpperLimitLabel);
            this._graphsMarkersGroupBox.Controls.Add(this._spikeEventsLowerLimitLabel);
            this._graphsMarkersGroupBox.Controls.Add(this._spikeEventsLineWidthLabel);
            this._graphsMarkersGroupBox.Controls.Add(this._spikeEventsLineWidthNumericUpDown);
            this._graphsMarkersGroupBox.Controls.Add(this._spikeEventsUpperLimitNumericUpDown);
            this._graphsMarkersGroupBox.Controls.Add(this._spikeEventsLowerLimitNumericUpDown);
            this._graphsMarkersGroupBox.Controls.Add(this._spikeEventsLabel);
            this._graphsMarkersGroupBox.Controls.Add(this._artifactEventsUpperLimitLabel);
            this._graphsMarkersGroupBox.Controls.Add(this._artifactEventsLowerLimitLabel);
            this._graphsMarkersGroupBox.Controls.Add(this._artifactEventsLineWidthLabel);
            this._graphsMarkersGroupBox.Controls.Add(this._artifactEventsLabel);
            this._graphsMarkersGroupBox.Controls.Add(this._artifactEventsLineWidthNumericUpDown);
            this._graphsMarkersGroupBox.Controls.Add(this._artifactEventsUpperLimitNumericUpDown);
            this._graphsMarkersGroupBox.Controls.Add(this._artifactEventsLowerLimitNumericUpDown);
            this._graphsMarkersGroupBox.Controls.Add(this._artifactEventsColorPictureBox);
            this._graphsMarkersGroupBox.Controls.Add(this._spikeEventsColorPictureBox);
            this._graphsMarkersGroupBox.Controls.Add(this._spikeEventsColorLabel);
            this._graphsMarkersGroupBox.Controls.Add(this._artifactEventsColorLabel);
            this._graphsMarkersGroupBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._graphsMarkersGroupBox.Location = new System.Drawing.Point(6, 118);
            this._graphsMarkersGroupBox.Name = "graphsMarkersGroupBox";
            this._graphsMarkersGroupBox.Size = new System.Drawing.Size(512, 119);
            this._graphsMarkersGroupBox.TabIndex = 16;
            this._graphsMarkersGroupBox.TabStop = false;
            this._graphsMarkersGroupBox.Text = "Markers";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label3.Location = new System.Drawing.Point(295, 67);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(214, 13);
            this.label3.TabIndex = 34;
            this.label3.Text = "-------------------------------------------------------------------- ";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label4.Location = new System.Drawing.Point(8, 67);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(214, 13);
            this.label4.TabIndex = 33;
            this.label4.Text = "-------------------------------------------------------------------- ";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label2.Location = new System.Drawing.Point(298, 14);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(211, 13);
            this.label2.TabIndex = 32;
            this.label2.Text = "------------------------------------------------------------------- ";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label1.Location = new System.Drawing.Point(8, 14);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(211, 13);
            this.label1.TabIndex = 31;
            this.label1.Text = "------------------------------------------------------------------- ";
            // 
            // _spikeEventsUpperLimitLabel
            // 
            this._spikeEventsUpperLimitLabel.AutoSize = true;
            this._spikeEventsUpperLimitLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._spikeEventsUpperLimitLabel.Location = new System.Drawing.Point(398, 96);
            this._spikeEventsUpperLimitLabel.Name = "spikeEventsUpperLimitLabel";
            this._spikeEventsUpperLimitLabel.Size = new System.Drawing.Size(59, 13);
            this._spikeEventsUpperLimitLabel.TabIndex = 29;
            this._spikeEventsUpperLimitLabel.Text = "Upper limit*";
            // 
            // _spikeEventsLowerLimitLabel
            // 
            this._spikeEventsLowerLimitLabel.AutoSize = true;
            this._spikeEventsLowerLimitLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._spikeEventsLowerLimitLabel.Location = new System.Drawing.Point(268, 96);
            this._spikeEventsLowerLimitLabel.Name = "spikeEventsLowerLimitLabel";
            this._spikeEventsLowerLimitLabel.Size = new System.Drawing.Size(60, 13);
            this._spikeEventsLowerLimitLabel.TabIndex = 28;
            this._spikeEventsLowerLimitLabel.Text = "Lower limit*";
            // 
            // _spikeEventsLineWidthLabel
            // 
            this._spikeEventsLineWidthLabel.AutoSize = true;
            this._spikeEventsLineWidthLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._spikeEventsLineWidthLabel.Location = new System.Drawing.Point(138, 96);
            this._spikeEventsLineWidthLabel.Name = "spikeEventsLineWidthLabel";
            this._spikeEventsLineWidthLabel.Size = new System.Drawing.Size(55, 13);
            this._spikeEventsLineWidthLabel.TabIndex = 27;
            this._spikeEventsLineWidthLabel.Text = "Line width";
            // 
            // _spikeEventsLineWidthNumericUpDown
            // 
            this._spikeEventsLineWidthNumericUpDown.DecimalPlaces = 1;
            this._spikeEventsLineWidthNumericUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._spikeEventsLineWidthNumericUpDown.Increment = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this._spikeEventsLineWidthNumericUpDown.Location = new System.Drawing.Point(200, 94);
            this._spikeEventsLineWidthNumericUpDown.Maximum = new decimal(new int[] {
            9,
            0,
            0,
            0});
            this._spikeEventsLineWidthNumericUpDown.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this._spikeEventsLineWidthNumericUpDown.Name = "spikeEventsLineWidthNumericUpDown";
            this._spikeEventsLineWidthNumericUpDown.Size = new System.Drawing.Size(41, 18);
            this._spikeEventsLineWidthNumericUpDown.TabIndex = 25;
            this._spikeEventsLineWidthNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._spikeEventsLineWidthNumericUpDown.ValueChanged += new System.EventHandler(this.GraphsMarkerSpikeEvents_Changed);
            // 
            // _spikeEventsUpperLimitNumericUpDown
            // 
            this._spikeEventsUpperLimitNumericUpDown.DecimalPlaces = 2;
            this._spikeEventsUpperLimitNumericUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._spikeEventsUpperLimitNumericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this._spikeEventsUpperLimitNumericUpDown.Location = new System.Drawing.Point(460, 94);
            this._spikeEventsUpperLimitNumericUpDown.Maximum = new decimal(new int[] {
            11,
            0,
            0,
            65536});
            this._spikeEventsUpperLimitNumericUpDown.Name = "spikeEventsUpperLimitNumericUpDown";
            this._spikeEventsUpperLimitNumericUpDown.Size = new System.Drawing.Size(41, 18);
            this._spikeEventsUpperLimitNumericUpDown.TabIndex = 26;
            this._spikeEventsUpperLimitNumericUpDown.Value = new decimal(new int[] {
            5,
            0,
            0,
            131072});
            this._spikeEventsUpperLimitNumericUpDown.ValueChanged += new System.EventHandler(this.GraphsMarkerSpikeEvents_Changed);
            // 
            // _spikeEventsLowerLimitNumericUpDown
            // 
            this._spikeEventsLowerLimitNumericUpDown.DecimalPlaces = 2;
            this._spikeEventsLowerLimitNumericUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._spikeEventsLowerLimitNumericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this._spikeEventsLowerLimitNumericUpDown.Location = new System.Drawing.Point(330, 94);
            this._spikeEventsLowerLimitNumericUpDown.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._spikeEventsLowerLimitNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            -2147418112});
            this._spikeEventsLowerLimitNumericUpDown.Name = "spikeEventsLowerLimitNumericUpDown";
            this._spikeEventsLowerLimitNumericUpDown.Size = new System.Drawing.Size(41, 18);
            this._spikeEventsLowerLimitNumericUpDown.TabIndex = 24;
            this._spikeEventsLowerLimitNumericUpDown.Value = new decimal(new int[] {
            5,
            0,
            0,
            131072});
            this._spikeEventsLowerLimitNumericUpDown.ValueChanged += new System.EventHandler(this.GraphsMarkerSpikeEvents_Changed);
            // 
            // _spikeEventsLabel
            // 
            this._spikeEventsLabel.AutoSize = true;
            this._spikeEventsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._spikeEventsLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this._spikeEventsLabel.Location = new System.Drawing.Point(224, 67);
            this._spikeEventsLabel.Name = "spikeEventsLabel";
            this._spikeEventsLabel.Size = new System.Drawing.Size(68, 13);
            this._spikeEventsLabel.TabIndex = 23;
            this._spikeEventsLabel.Text = "Spike events";
            // 
            // _artifactEventsUpperLimitLabel
            // 
            this._artifactEventsUpperLimitLabel.AutoSize = true;
            this._artifactEventsUpperLimitLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._artifactEventsUpperLimitLabel.Location = new System.Drawing.Point(398, 40);
            this._artifactEventsUpperLimitLabel.Name = "artifactEventsUpperLimitLabel";
            this._artifactEventsUpperLimitLabel.Size = new System.Drawing.Size(59, 13);
            this._artifactEventsUpperLimitLabel.TabIndex = 21;
            this._artifactEventsUpperLimitLabel.Text = "Upper limit*";
            // 
            // _artifactEventsLowerLimitLabel
            // 
            this._artifactEventsLowerLimitLabel.AutoSize = true;
            this._artifactEventsLowerLimitLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._artifactEventsLowerLimitLabel.Location = new System.Drawing.Point(268, 40);
            this._artifactEventsLowerLimitLabel.Name = "artifactEventsLowerLimitLabel";
            this._artifactEventsLowerLimitLabel.Size = new System.Drawing.Size(60, 13);
            this._artifactEventsLowerLimitLabel.TabIndex = 20;
            this._artifactEventsLowerLimitLabel.Text = "Lower limit*";
            // 
            // _artifactEventsLineWidthLabel
            // 
            this._artifactEventsLineWidthLabel.AutoSize = true;
            this._artifactEventsLineWidthLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._artifactEventsLineWidthLabel.Location = new System.Drawing.Point(138, 40);
            this._artifactEventsLineWidthLabel.Name = "artifactEventsLineWidthLabel";
            this._artifactEventsLineWidthLabel.Size = new System.Drawing.Size(55, 13);
            this._artifactEventsLineWidthLabel.TabIndex = 19;
            this._artifactEventsLineWidthLabel.Text = "Line width";
            // 
            // _artifactEventsLabel
            // 
            this._artifactEventsLabel.AutoSize = true;
            this._artifactEventsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._artifactEventsLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this._artifactEventsLabel.Location = new System.Drawing.Point(221, 14);
            this._artifactEventsLabel.Name = "artifactEventsLabel";
            this._artifactEventsLabel.Size = new System.Drawing.Size(74, 13);
            this._artifactEventsLabel.TabIndex = 18;
            this._artifactEventsLabel.Text = "Artifact events";
            // 
            // _artifactEventsLineWidthNumericUpDown
            // 
            this._artifactEventsLineWidthNumericUpDown.DecimalPlaces = 1;
            this._artifactEventsLineWidthNumericUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._artifactEventsLineWidthNumericUpDown.Increment = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this._artifactEventsLineWidthNumericUpDown.Location = new System.Drawing.Point(200, 38);
            this._artifactEventsLineWidthNumericUpDown.Maximum = new decimal(new int[] {
            9,
            0,
            0,
            0});
            this._artifactEventsLineWidthNumericUpDown.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this._artifactEventsLineWidthNumericUpDown.Name = "artifactEventsLineWidthNumericUpDown";
            this._artifactEventsLineWidthNumericUpDown.Size = new System.Drawing.Size(41, 18);
            this._artifactEventsLineWidthNumericUpDown.TabIndex = 17;
            this._artifactEventsLineWidthNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._artifactEventsLineWidthNumericUpDown.ValueChanged += new System.EventHandler(this.GraphsMarkerArtifactEvents_Changed);
            // 
            // _artifactEventsUpperLimitNumericUpDown
            // 
            this._artifactEventsUpperLimitNumericUpDown.DecimalPlaces = 2;
            this._artifactEventsUpperLimitNumericUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._artifactEventsUpperLimitNumericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this._artifactEventsUpperLimitNumericUpDown.Location = new System.Drawing.Point(460, 38);
            this._artifactEventsUpperLimitNumericUpDown.Maximum = new decimal(new int[] {
            11,
            0,
            0,
            65536});
            this._artifactEventsUpperLimitNumericUpDown.Name = "artifactEventsUpperLimitNumericUpDown";
            this._artifactEventsUpperLimitNumericUpDown.Size = new System.Drawing.Size(41, 18);
            this._artifactEventsUpperLimitNumericUpDown.TabIndex = 17;
            this._artifactEventsUpperLimitNumericUpDown.Value = new decimal(new int[] {
            5,
            0,
            0,
            131072});
            this._artifactEventsUpperLimitNumericUpDown.ValueChanged += new System.EventHandler(this.GraphsMarkerArtifactEvents_Changed);
            // 
            // _artifactEventsLowerLimitNumericUpDown
            // 
            this._artifactEventsLowerLimitNumericUpDown.DecimalPlaces = 2;
            this._artifactEventsLowerLimitNumericUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._artifactEventsLowerLimitNumericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this._artifactEventsLowerLimitNumericUpDown.Location = new System.Drawing.Point(330, 38);
            this._artifactEventsLowerLimitNumericUpDown.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._artifactEventsLowerLimitNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            -2147418112});
            this._artifactEventsLowerLimitNumericUpDown.Name = "artifactEventsLowerLimitNumericUpDown";
            this._artifactEventsLowerLimitNumericUpDown.Size = new System.Drawing.Size(41, 18);
            this._artifactEventsLowerLimitNumericUpDown.TabIndex = 16;
            this._artifactEventsLowerLimitNumericUpDown.Value = new decimal(new int[] {
            5,
            0,
            0,
            131072});
            this._artifactEventsLowerLimitNumericUpDown.ValueChanged += new System.EventHandler(this.GraphsMarkerArtifactEvents_Changed);
            // 
            // _artifactEventsColorPictureBox
            // 
            this._artifactEventsColorPictureBox.BackColor = System.Drawing.Color.Blue;
            this._artifactEventsColorPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._artifactEventsColorPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this._artifactEventsColorPictureBox.Location = new System.Drawing.Point(93, 37);
            this._artifactEventsColorPictureBox.Name = "artifactEventsColorPictureBox";
            this._artifactEventsColorPictureBox.Size = new System.Drawing.Size(18, 18);
            this._artifactEventsColorPictureBox.TabIndex = 2;
            this._artifactEventsColorPictureBox.TabStop = false;
            this._artifactEventsColorPictureBox.Click += new System.EventHandler(this.GraphsMarkerArtifactEventsColor_Clicked);
            // 
            // _spikeEventsColorPictureBox
            // 
            this._spikeEventsColorPictureBox.BackColor = System.Drawing.Color.Blue;
            this._spikeEventsColorPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._spikeEventsColorPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this._spikeEventsColorPictureBox.Location = new System.Drawing.Point(93, 94);
            this._spikeEventsColorPictureBox.Name = "spikeEventsColorPictureBox";
            this._spikeEventsColorPictureBox.Size = new System.Drawing.Size(18, 18);
            this._spikeEventsColorPictureBox.TabIndex = 0;
            this._spikeEventsColorPictureBox.TabStop = false;
            this._spikeEventsColorPictureBox.Click += new System.EventHandler(this.GraphsMarkerSpikeEventsColor_Clicked);
            // 
            // _spikeEventsColorLabel
            // 
            this._spikeEventsColorLabel.AutoSize = true;
            this._spikeEventsColorLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._spikeEventsColorLabel.Location = new System.Drawing.Point(8, 96);
            this._spikeEventsColorLabel.Name = "spikeEventsColorLabel";
            this._spikeEventsColorLabel.Size = new System.Drawing.Size(31, 13);
            this._spikeEventsColorLabel.TabIndex = 1;
            this._spikeEventsColorLabel.Text = "Color";
            // 
            // _artifactEventsColorLabel
            // 
            this._artifactEventsColorLabel.AutoSize = true;
            this._artifactEventsColorLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._artifactEventsColorLabel.Location = new System.Drawing.Point(8, 39);
            this._artifactEventsColorLabel.Name = "artifactEventsColorLabel";
            this._artifactEventsColorLabel.Size = new System.Drawing.Size(31, 13);
            this._artifactEventsColorLabel.TabIndex = 3;
            this._artifactEventsColorLabel.Text = "Color";
            // 
            // _graphsPlotsGroupBox
            // 
            this._graphsPlotsGroupBox.Controls.Add(this._plotsLineWidthNumericUpDown);
            this._graphsPlotsGroupBox.Controls.Add(this._plotsLineWidthLabel);
            this._graphsPlotsGroupBox.Controls.Add(this._plotsLineColorLabel);
            this._graphsPlotsGroupBox.Controls.Add(this._plotsLineColorPictureBox);
            this._graphsPlotsGroupBox.Controls.Add(this._plotsFillColorPictureBox);
            this._graphsPlotsGroupBox.Controls.Add(this._plotsFillColorLabel);
            this._graphsPlotsGroupBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._graphsPlotsGroupBox.Location = new System.Drawing.Point(6, 66);
            this._graphsPlotsGroupBox.Name = "graphsPlotsGroupBox";
            this._graphsPlotsGroupBox.Size = new System.Drawing.Size(512, 46);
            this._graphsPlotsGroupBox.TabIndex = 15;
            this._graphsPlotsGroupBox.TabStop = false;
            this._graphsPlotsGroupBox.Text = "Plots";
            // 
            // _plotsLineWidthNumericUpDown
            // 
            this._plotsLineWidthNumericUpDown.DecimalPlaces = 1;
            this._plotsLineWidthNumericUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._plotsLineWidthNumericUpDown.Increment = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this._plotsLineWidthNumericUpDown.Location = new System.Drawing.Point(200, 16);
            this._plotsLineWidthNumericUpDown.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this._plotsLineWidthNumericUpDown.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this._plotsLineWidthNumericUpDown.Name = "plotsLineWidthNumericUpDown";
            this._plotsLineWidthNumericUpDown.Size = new System.Drawing.Size(41, 18);
            this._plotsLineWidthNumericUpDown.TabIndex = 15;
            this._plotsLineWidthNumericUpDown.Value = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this._plotsLineWidthNumericUpDown.ValueChanged += new System.EventHandler(this.GraphsPlotsLineWidth_Changed);
            // 
            // _plotsLineWidthLabel
            // 
            this._plotsLineWidthLabel.AutoSize = true;
            this._plotsLineWidthLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._plotsLineWidthLabel.Location = new System.Drawing.Point(138, 18);
            this._plotsLineWidthLabel.Name = "plotsLineWidthLabel";
            this._plotsLineWidthLabel.Size = new System.Drawing.Size(55, 13);
            this._plotsLineWidthLabel.TabIndex = 14;
            this._plotsLineWidthLabel.Text = "Line width";
            // 
            // _plotsLineColorLabel
            // 
            this._plotsLineColorLabel.AutoSize = true;
            this._plotsLineColorLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._plotsLineColorLabel.Location = new System.Drawing.Point(6, 18);
            this._plotsLineColorLabel.Name = "plotsLineColorLabel";
            this._plotsLineColorLabel.Size = new System.Drawing.Size(54, 13);
            this._plotsLineColorLabel.TabIndex = 11;
            this._plotsLineColorLabel.Text = "Line Color";
            // 
            // _plotsLineColorPictureBox
            // 
            this._plotsLineColorPictureBox.BackColor = System.Drawing.Color.Blue;
            this._plotsLineColorPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._plotsLineColorPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this._plotsLineColorPictureBox.Location = new System.Drawing.Point(93, 16);
            this._plotsLineColorPictureBox.Name = "plotsLineColorPictureBox";
            this._plotsLineColorPictureBox.Size = new System.Drawing.Size(18, 18);
            this._plotsLineColorPictureBox.TabIndex = 10;
            this._plotsLineColorPictureBox.TabStop = false;
            this._plotsLineColorPictureBox.Click += new System.EventHandler(this.GraphsPlotsLineColor_Clicked);
            // 
            // _plotsFillColorPictureBox
            // 
            this._plotsFillColorPictureBox.BackColor = System.Drawing.Color.Blue;
            this._plotsFillColorPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._plotsFillColorPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this._plotsFillColorPictureBox.Location = new System.Drawing.Point(353, 16);
            this._plotsFillColorPictureBox.Name = "plotsFillColorPictureBox";
            this._plotsFillColorPictureBox.Size = new System.Drawing.Size(18, 18);
            this._plotsFillColorPictureBox.TabIndex = 12;
            this._plotsFillColorPictureBox.TabStop = false;
            this._plotsFillColorPictureBox.Click += new System.EventHandler(this.GraphsPlotsFillColor_Clicked);
            // 
            // _plotsFillColorLabel
            // 
            this._plotsFillColorLabel.AutoSize = true;
            this._plotsFillColorLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._plotsFillColorLabel.Location = new System.Drawing.Point(268, 18);
            this._plotsFillColorLabel.Name = "plotsFillColorLabel";
            this._plotsFillColorLabel.Size = new System.Drawing.Size(46, 13);
            this._plotsFillColorLabel.TabIndex = 13;
            this._plotsFillColorLabel.Text = "Fill Color";
            // 
            // _graphsRawTracesGroupBox
            // 
            this._graphsRawTracesGroupBox.Controls.Add(this._rawTracesWidthNumericUpDown);
            this._graphsRawTracesGroupBox.Controls.Add(this._rawTracesWidthLabel);
            this._graphsRawTracesGroupBox.Controls.Add(this._rawTracesColorLabel);
            this._graphsRawTracesGroupBox.Controls.Add(this._rawTracesColorPictureBox);
            this._graphsRawTracesGroupBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._graphsRawTracesGroupBox.Location = new System.Drawing.Point(6, 17);
            this._graphsRawTracesGroupBox.Name = "graphsRawTracesGroupBox";
            this._graphsRawTracesGroupBox.Size = new System.Drawing.Size(512, 43);
            this._graphsRawTracesGroupBox.TabIndex = 14;
            this._graphsRawTracesGroupBox.TabStop = false;
            this._graphsRawTracesGroupBox.Text = "Raw Traces";
            // 
            // _rawTracesWidthNumericUpDown
            // 
            this._rawTracesWidthNumericUpDown.DecimalPlaces = 1;
            this._rawTracesWidthNumericUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._rawTracesWidthNumericUpDown.Increment = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this._rawTracesWidthNumericUpDown.Location = new System.Drawing.Point(200, 16);
            this._rawTracesWidthNumericUpDown.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this._rawTracesWidthNumericUpDown.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this._rawTracesWidthNumericUpDown.Name = "rawTracesWidthNumericUpDown";
            this._rawTracesWidthNumericUpDown.Size = new System.Drawing.Size(41, 18);
            this._rawTracesWidthNumericUpDown.TabIndex = 11;
            this._rawTracesWidthNumericUpDown.Value = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this._rawTracesWidthNumericUpDown.ValueChanged += new System.EventHandler(this.GraphsRawTracesWidth_Changed);
            // 
            // _rawTracesWidthLabel
            // 
            this._rawTracesWidthLabel.AutoSize = true;
            this._rawTracesWidthLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._rawTracesWidthLabel.Location = new System.Drawing.Point(138, 18);
            this._rawTracesWidthLabel.Name = "rawTracesWidthLabel";
            this._rawTracesWidthLabel.Size = new System.Drawing.Size(55, 13);
            this._rawTracesWidthLabel.TabIndex = 10;
            this._rawTracesWidthLabel.Text = "Line width";
            // 
            // _rawTracesColorLabel
            // 
            this._rawTracesColorLabel.AutoSize = true;
            this._rawTracesColorLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._rawTracesColorLabel.Location = new System.Drawing.Point(6, 18);
            this._rawTracesColorLabel.Name = "rawTracesColorLabel";
            this._rawTracesColorLabel.Size = new System.Drawing.Size(31, 13);
            this._rawTracesColorLabel.TabIndex = 9;
            this._rawTracesColorLabel.Text = "Color";
            // 
            // _rawTracesColorPictureBox
            // 
            this._rawTracesColorPictureBox.BackColor = System.Drawing.Color.Blue;
            this._rawTracesColorPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._rawTracesColorPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this._rawTracesColorPictureBox.Location = new System.Drawing.Point(93, 16);
            this._rawTracesColorPictureBox.Name = "rawTracesColorPictureBox";
            this._rawTracesColorPictureBox.Size = new System.Drawing.Size(18, 18);
            this._rawTracesColorPictureBox.TabIndex = 8;
            this._rawTracesColorPictureBox.TabStop = false;
            this._rawTracesColorPictureBox.Click += new System.EventHandler(this.GraphsRawTracesColor_Clicked);
            // 
            // _okButton
            // 
            this._okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._okButton.Location = new System.Drawing.Point(12, 3);
            this._okButton.Name = "OkButton";
            this._okButton.Size = new System.Drawing.Size(75, 23);
            this._okButton.TabIndex = 3;
            this._okButton.Text = "OK";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this.OkButton_Clicked);
            // 
            // _cancelButton
            // 
            this._cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Location = new System.Drawing.Point(93, 3);
            this._cancelButton.Name = "cancelButton";
            this._cancelButton.Size = new System.Drawing.Size(75, 23);
            this._cancelButton.TabIndex = 4;
            this._cancelButton.Text = "Cancel";
            this._cancelButton.UseVisualStyleBackColor = true;
            this._cancelButton.Click += new System.EventHandler(this.CancelButton_Clicked);
            // 
            // _applyButton
            // 
            this._applyButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._applyButton.Location = new System.Drawing.Point(174, 3);
            this._applyButton.Name = "applyButton";
            this._applyButton.Size = new System.Drawing.Size(75, 23);
            this._applyButton.TabIndex = 5;
            this._applyButton.Text = "Apply";
            this._applyButton.UseVisualStyleBackColor = true;
            this._applyButton.Click += new System.EventHandler(this.ApplyButton_Clicked);
            // 
            // _graphsSettingsGroupBox
            // 
            this._graphsSettingsGroupBox.Controls.Add(this._maxNoOfPlotsNumericUpDown);
            this._graphsSettingsGroupBox.Controls.Add(this._maxNoOfRawTracesNumericUpDown);
            this._graphsSettingsGroupBox.Controls.Add(this._maxNoOfPlotsLabel);
            this._graphsSettingsGroupBox.Controls.Add(this._maxNoOfRawTracesLabel);
            this._graphsSettingsGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this._graphsSettingsGroupBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._graphsSettingsGroupBox.Location = new System.Drawing.Point(0, 0);
            this._graphsSettingsGroupBox.Name = "graphsSettingsGroupBox";
            this._graphsSettingsGroupBox.Size = new System.Drawing.Size(524, 43);
            this._graphsSettingsGroupBox.TabIndex = 6;
            this._graphsSettingsGroupBox.TabStop = false;
            this._graphsSettingsGroupBox.Text = "Settings";
            // 
            // _maxNoOfPlotsNumericUpDown
            // 
            this._maxNoOfPlotsNumericUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._maxNoOfPlotsNumericUpDown.Location = new System.Drawing.Point(463, 16);
            this._maxNoOfPlotsNumericUpDown.Maximum = new decimal(new int[] {
            4096,
            0,
            0,
            0});
            this._maxNoOfPlotsNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._maxNoOfPlotsNumericUpDown.Name = "maxNoOfPlotsNumericUpDown";
            this._maxNoOfPlotsNumericUpDown.Size = new System.Drawing.Size(44, 18);
            this._maxNoOfPlotsNumericUpDown.TabIndex = 3;
            this._maxNoOfPlotsNumericUpDown.Value = new decimal(new int[] {
            4096,
            0,
            0,
            0});
            this._maxNoOfPlotsNumericUpDown.ValueChanged += new System.EventHandler(this.GraphsMaxNumberOfPlots_Changed);
            // 
            // _maxNoOfRawTracesNumericUpDown
            // 
            this._maxNoOfRawTracesNumericUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._maxNoOfRawTracesNumericUpDown.Location = new System.Drawing.Point(203, 16);
            this._maxNoOfRawTracesNumericUpDown.Maximum = new decimal(new int[] {
            4096,
            0,
            0,
            0});
            this._maxNoOfRawTracesNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._maxNoOfRawTracesNumericUpDown.Name = "maxNoOfRawTracesNumericUpDown";
            this._maxNoOfRawTracesNumericUpDown.Size = new System.Drawing.Size(44, 18);
            this._maxNoOfRawTracesNumericUpDown.TabIndex = 2;
            this._maxNoOfRawTracesNumericUpDown.Value = new decimal(new int[] {
            4096,
            0,
            0,
            0});
            this._maxNoOfRawTracesNumericUpDown.ValueChanged += new System.EventHandler(this.GraphsMaxNumberOfRawTraces_Changed);
            // 
            // _maxNoOfPlotsLabel
            // 
            this._maxNoOfPlotsLabel.AutoSize = true;
            this._maxNoOfPlotsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._maxNoOfPlotsLabel.Location = new System.Drawing.Point(274, 18);
            this._maxNoOfPlotsLabel.Name = "maxNoOfPlotsLabel";
            this._maxNoOfPlotsLabel.Size = new System.Drawing.Size(102, 13);
            this._maxNoOfPlotsLabel.TabIndex = 1;
            this._maxNoOfPlotsLabel.Text = "Max number of plots";
            // 
            // _maxNoOfRawTracesLabel
            // 
            this._maxNoOfRawTracesLabel.AutoSize = true;
            this._maxNoOfRawTracesLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._maxNoOfRawTracesLabel.Location = new System.Drawing.Point(6, 18);
            this._maxNoOfRawTracesLabel.Name = "maxNoOfRawTracesLabel";
            this._maxNoOfRawTracesLabel.Size = new System.Drawing.Size(128, 13);
            this._maxNoOfRawTracesLabel.TabIndex = 0;
            this._maxNoOfRawTracesLabel.Text = "Max number of raw traces";
            // 
            // _graphsPanel
            // 
            this._graphsPanel.Controls.Add(this._graphsSettingsGroupBox);
            this._graphsPanel.Location = new System.Drawing.Point(959, 248);
            this._graphsPanel.Name = "graphsPanel";
            this._graphsPanel.Size = new System.Drawing.Size(524, 57);
            this._graphsPanel.TabIndex = 7;
            // 
            // _graphsSettingsPanel
            // 
            this._graphsSettingsPanel.AutoSize = true;
            this._graphsSettingsPanel.Controls.Add(this._isiPlotsGroupBox);
            this._graphsSettingsPanel.Controls.Add(this._graphsRasterPlotsGroupBox);
            this._graphsSettingsPanel.Location = new System.Drawing.Point(414, 85);
            this._graphsSettingsPanel.Name = "graphsSettingsPanel";
            this._graphsSettingsPanel.Size = new System.Drawing.Size(524, 174);
            this._graphsSettingsPanel.TabIndex = 9;
            // 
            // _isiPlotsGroupBox
            // 
            this._isiPlotsGroupBox.Controls.Add(this._isiSemiLogNoOfBinsNumericUpDown);
            this._isiPlotsGroupBox.Controls.Add(this.label20);
            this._isiPlotsGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this._isiPlotsGroupBox.Location = new System.Drawing.Point(0, 90);
            this._isiPlotsGroupBox.Name = "isiPlotsGroupBox";
            this._isiPlotsGroupBox.Size = new System.Drawing.Size(524, 52);
            this._isiPlotsGroupBox.TabIndex = 1;
            this._isiPlotsGroupBox.TabStop = false;
            this._isiPlotsGroupBox.Text = "ISI Plots";
            // 
            // _isiSemiLogNoOfBinsNumericUpDown
            // 
            this._isiSemiLogNoOfBinsNumericUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._isiSemiLogNoOfBinsNumericUpDown.Location = new System.Drawing.Point(212, 25);
            this._isiSemiLogNoOfBinsNumericUpDown.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this._isiSemiLogNoOfBinsNumericUpDown.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this._isiSemiLogNoOfBinsNumericUpDown.Name = "isiSemiLogNoOfBinsNumericUpDown";
            this._isiSemiLogNoOfBinsNumericUpDown.Size = new System.Drawing.Size(44, 18);
            this._isiSemiLogNoOfBinsNumericUpDown.TabIndex = 4;
            this._isiSemiLogNoOfBinsNumericUpDown.Value = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this._isiSemiLogNoOfBinsNumericUpDown.ValueChanged += new System.EventHandler(this.ISIPlotsSemiLogNoOfBins_Changed);
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label20.Location = new System.Drawing.Point(6, 27);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(200, 13);
            this.label20.TabIndex = 0;
            this.label20.Text = "Number of bins with semi-logarithmic plots";
            // 
            // _graphsRasterPlotsGroupBox
            // 
            this._graphsRasterPlotsGroupBox.Controls.Add(this._rasBarHeightTrackBar);
            this._graphsRasterPlotsGroupBox.Controls.Add(this._rasBarWidthTrackBar);
            this._graphsRasterPlotsGroupBox.Controls.Add(this.label18);
            this._graphsRasterPlotsGroupBox.Controls.Add(this.label17);
            this._graphsRasterPlotsGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this._graphsRasterPlotsGroupBox.Location = new System.Drawing.Point(0, 0);
            this._graphsRasterPlotsGroupBox.Name = "graphsRasterPlotsGroupBox";
            this._graphsRasterPlotsGroupBox.Size = new System.Drawing.Size(524, 90);
            this._graphsRasterPlotsGroupBox.TabIndex = 0;
            this._graphsRasterPlotsGroupBox.TabStop = false;
            this._graphsRasterPlotsGroupBox.Text = "Raster Plots";
            // 
            // _rasBarHeightTrackBar
            // 
            this._rasBarHeightTrackBar.Location = new System.Drawing.Point(336, 14);
            this._rasBarHeightTrackBar.Minimum = 2;
            this._rasBarHeightTrackBar.Name = "rasBarHeightTrackBar";
            this._rasBarHeightTrackBar.Size = new System.Drawing.Size(104, 45);
            this._rasBarHeightTrackBar.TabIndex = 62;
            this._rasBarHeightTrackBar.TickStyle = System.Windows.Forms.TickStyle.Both;
            this._rasBarHeightTrackBar.Value = 2;
            this._rasBarHeightTrackBar.Scroll += new System.EventHandler(this.RasterPlotsSettings_Changed);
            // 
            // _rasBarWidthTrackBar
            // 
            this._rasBarWidthTrackBar.Location = new System.Drawing.Point(66, 42);
            this._rasBarWidthTrackBar.Maximum = 5;
            this._rasBarWidthTrackBar.Name = "rasBarWidthTrackBar";
            this._rasBarWidthTrackBar.Size = new System.Drawing.Size(104, 45);
            this._rasBarWidthTrackBar.TabIndex = 61;
            this._rasBarWidthTrackBar.TickStyle = System.Windows.Forms.TickStyle.Both;
            this._rasBarWidthTrackBar.Scroll += new System.EventHandler(this.RasterPlotsSettings_Changed);
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label18.Location = new System.Drawing.Point(6, 55);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(51, 13);
            this.label18.TabIndex = 60;
            this.label18.Text = "Bar width";
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label17.Location = new System.Drawing.Point(6, 27);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(327, 13);
            this.label17.TabIndex = 0;
            this.label17.Text = "Bar height increment (applicable when Allow Overlapping is enabled)";
            // 
            // _recPanel
            // 
            this._recPanel.AutoSize = true;
            this._recPanel.Controls.Add(this._recBioCAMGroupBox);
            this._recPanel.Controls.Add(this._recSettingsGroupBox);
            this._recPanel.Location = new System.Drawing.Point(960, 311);
            this._recPanel.Name = "recPanel";
            this._recPanel.Size = new System.Drawing.Size(524, 188);
            this._recPanel.TabIndex = 8;
            // 
            // _recBioCAMGroupBox
            // 
            this._recBioCAMGroupBox.AutoSize = true;
            this._recBioCAMGroupBox.Controls.Add(this._checkForBioCAMUpdatesNumericUpDown);
            this._recBioCAMGroupBox.Controls.Add(this._label24);
            this._recBioCAMGroupBox.Controls.Add(this._closedLoopNBuffersNumericUpDown);
            this._recBioCAMGroupBox.Controls.Add(this._label23);
            this._recBioCAMGroupBox.Controls.Add(this._checkForBioCAMUpdatesCheckBox);
            this._recBioCAMGroupBox.Controls.Add(this._biocamHasLegacyFirmwareCheckBox);
            this._recBioCAMGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this._recBioCAMGroupBox.Location = new System.Drawing.Point(0, 65);
            this._recBioCAMGroupBox.Name = "recBioCAMGroupBox";
            this._recBioCAMGroupBox.Size = new System.Drawing.Size(524, 98);
            this._recBioCAMGroupBox.TabIndex = 2;
            this._recBioCAMGroupBox.TabStop = false;
            this._recBioCAMGroupBox.Text = "BioCAM";
            // 
            // _checkForBioCAMUpdatesNumericUpDown
            // 
            this._checkForBioCAMUpdatesNumericUpDown.Enabled = false;
            this._checkForBioCAMUpdatesNumericUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._checkForBioCAMUpdatesNumericUpDown.Location = new System.Drawing.Point(189, 25);
            this._checkForBioCAMUpdatesNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._checkForBioCAMUpdatesNumericUpDown.Name = "checkForBioCAMUpdatesNumericUpDown";
            this._checkForBioCAMUpdatesNumericUpDown.Size = new System.Drawing.Size(38, 18);
            this._checkForBioCAMUpdatesNumericUpDown.TabIndex = 6;
            this._checkForBioCAMUpdatesNumericUpDown.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // _label24
            // 
            this._label24.AutoSize = true;
            this._label24.Location = new System.Drawing.Point(11, 63);
            this._label24.Name = "label24";
            this._label24.Size = new System.Drawing.Size(151, 13);
            this._label24.TabIndex = 10;
            this._label24.Text = "Closed-Loop number of buffers";
            // 
            // _closedLoopNBuffersNumericUpDown
            // 
            this._closedLoopNBuffersNumericUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._closedLoopNBuffersNumericUpDown.Location = new System.Drawing.Point(189, 61);
            this._closedLoopNBuffersNumericUpDown.Maximum = new decimal(new int[] {
            300,
            0,
            0,
            0});
            this._closedLoopNBuffersNumericUpDown.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this._closedLoopNBuffersNumericUpDown.Name = "closedLoopNBuffersNumericUpDown";
            this._closedLoopNBuffersNumericUpDown.Size = new System.Drawing.Size(38, 18);
            this._closedLoopNBuffersNumericUpDown.TabIndex = 9;
            this._closedLoopNBuffersNumericUpDown.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // _label23
            // 
            this._label23.AutoSize = true;
            this._label23.Location = new System.Drawing.Point(233, 27);
            this._label23.Name = "label23";
            this._label23.Size = new System.Drawing.Size(29, 13);
            this._label23.TabIndex = 8;
            this._label23.Text = "days";
            // 
            // _checkForBioCAMUpdatesCheckBox
            // 
            this._checkForBioCAMUpdatesCheckBox.AutoSize = true;
            this._checkForBioCAMUpdatesCheckBox.Location = new System.Drawing.Point(8, 26);
            this._checkForBioCAMUpdatesCheckBox.Name = "checkForBioCAMUpdatesCheckBox";
            this._checkForBioCAMUpdatesCheckBox.Size = new System.Drawing.Size(183, 17);
            this._checkForBioCAMUpdatesCheckBox.TabIndex = 7;
            this._checkForBioCAMUpdatesCheckBox.Text = "Check for BioCAM updates every";
            this._checkForBioCAMUpdatesCheckBox.UseVisualStyleBackColor = true;
            this._checkForBioCAMUpdatesCheckBox.CheckedChanged += new System.EventHandler(this._checkForBioCAMUpdatesCheckBox_CheckedChanged);
            // 
            // _biocamHasLegacyFirmwareCheckBox
            // 
            this._biocamHasLegacyFirmwareCheckBox.AutoSize = true;
            this._biocamHasLegacyFirmwareCheckBox.Location = new System.Drawing.Point(293, 26);
            this._biocamHasLegacyFirmwareCheckBox.Name = "biocamHasLegacyFirmwareCheckBox";
            this._biocamHasLegacyFirmwareCheckBox.Size = new System.Drawing.Size(224, 17);
            this._biocamHasLegacyFirmwareCheckBox.TabIndex = 5;
            this._biocamHasLegacyFirmwareCheckBox.Text = "Connected BioCAM has a legacy firmware";
            this._biocamHasLegacyFirmwareCheckBox.UseVisualStyleBackColor = true;
            // 
            // _recSettingsGroupBox
            // 
            this._recSettingsGroupBox.AutoSize = true;
            this._recSettingsGroupBox.Controls.Add(this._appendingStringFormatTextBox);
            this._recSettingsGroupBox.Controls.Add(this._label22);
            this._recSettingsGroupBox.Controls.Add(this._baseFileNameTextBox);
            this._recSettingsGroupBox.Controls.Add(this._label21);
            this._recSettingsGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this._recSettingsGroupBox.Location = new System.Drawing.Point(0, 0);
            this._recSettingsGroupBox.Name = "recSettingsGroupBox";
            this._recSettingsGroupBox.Size = new System.Drawing.Size(524, 65);
            this._recSettingsGroupBox.TabIndex = 1;
            this._recSettingsGroupBox.TabStop = false;
            this._recSettingsGroupBox.Text = "Recording Settings";
            // 
            // _appendingStringFormatTextBox
            // 
            this._appendingStringFormatTextBox.Location = new System.Drawing.Point(364, 26);
            this._appendingStringFormatTextBox.Name = "appendingStringFormatTextBox";
            this._appendingStringFormatTextBox.Size = new System.Drawing.Size(48, 20);
            this._appendingStringFormatTextBox.TabIndex = 4;
            this._appendingStringFormatTextBox.TextChanged += new System.EventHandler(this.AppendingStringFormat_TextChanged);
            this._appendingStringFormatTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._appendingStringFormatTextBox_KeyPress);
            // 
            // _label22
            // 
            this._label22.AutoSize = true;
            this._label22.Location = new System.Drawing.Point(240, 29);
            this._label22.Name = "label22";
            this._label22.Size = new System.Drawing.Size(118, 13);
            this._label22.TabIndex = 2;
            this._label22.Text = "Appending string format";
            // 
            // _baseFileNameTextBox
            // 
            this._baseFileNameTextBox.Location = new System.Drawing.Point(88, 26);
            this._baseFileNameTextBox.Name = "baseFileNameTextBox";
            this._baseFileNameTextBox.Size = new System.Drawing.Size(139, 20);
            this._baseFileNameTextBox.TabIndex = 1;
            this._baseFileNameTextBox.TextChanged += new System.EventHandler(this.BaseFileName_TextChanged);
            // 
            // _label21
            // 
            this._label21.AutoSize = true;
            this._label21.Location = new System.Drawing.Point(6, 29);
            this._label21.Name = "label21";
            this._label21.Size = new System.Drawing.Size(76, 13);
            this._label21.TabIndex = 0;
            this._label21.Text = "Base file name";
            // 
            // _deviceImagePanel
            // 
            this._deviceImagePanel.AutoSize = true;
            this._deviceImagePanel.Controls.Add(this._diAppearanceGroupBox);
            this._deviceImagePanel.Location = new System.Drawing.Point(959, 12);
            this._deviceImagePanel.Name = "deviceImagePanel";
            this._deviceImagePanel.Size = new System.Drawing.Size(524, 227);
            this._deviceImagePanel.TabIndex = 9;
            // 
            // _diAppearanceGroupBox
            // 
            this._diAppearanceGroupBox.Controls.Add(this._diChannelsTypeColorGroupBox);
            this._diAppearanceGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this._diAppearanceGroupBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._diAppearanceGroupBox.Location = new System.Drawing.Point(0, 0);
            this._diAppearanceGroupBox.Name = "diAppearanceGroupBox";
            this._diAppearanceGroupBox.Size = new System.Drawing.Size(524, 192);
            this._diAppearanceGroupBox.TabIndex = 3;
            this._diAppearanceGroupBox.TabStop = false;
            this._diAppearanceGroupBox.Text = "Appearance";
            // 
            // _diChannelsTypeColorGroupBox
            // 
            this._diChannelsTypeColorGroupBox.Controls.Add(this._diSelectedChFillColorPictureBox);
            this._diChannelsTypeColorGroupBox.Controls.Add(this._label19);
            this._diChannelsTypeColorGroupBox.Controls.Add(this._diSelectedChEdgeColorPictureBox);
            this._diChannelsTypeColorGroupBox.Controls.Add(this._label16);
            this._diChannelsTypeColorGroupBox.Controls.Add(this._diRecStimChEdgeColorPictureBox);
            this._diChannelsTypeColorGroupBox.Controls.Add(this._label15);
            this._diChannelsTypeColorGroupBox.Controls.Add(this._label14);
            this._diChannelsTypeColorGroupBox.Controls.Add(this._diExistentChEdgeColorPictureBox);
            this._diChannelsTypeColorGroupBox.Controls.Add(this._diRecStimChFillColorPictureBox);
            this._diChannelsTypeColorGroupBox.Controls.Add(this._label13);
            this._diChannelsTypeColorGroupBox.Controls.Add(this._diStimulatedChFillColorPictureBox);
            this._diChannelsTypeColorGroupBox.Controls.Add(this._label12);
            this._diChannelsTypeColorGroupBox.Controls.Add(this._label48);
            this._diChannelsTypeColorGroupBox.Controls.Add(this._diExistentChFillColorPictureBox);
            this._diChannelsTypeColorGroupBox.Controls.Add(this._diRecordedChFillColorPictureBox);
            this._diChannelsTypeColorGroupBox.Controls.Add(this._label49);
            this._diChannelsTypeColorGroupBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._diChannelsTypeColorGroupBox.Location = new System.Drawing.Point(6, 17);
            this._diChannelsTypeColorGroupBox.Name = "diChannelsTypeColorGroupBox";
            this._diChannelsTypeColorGroupBox.Size = new System.Drawing.Size(512, 169);
            this._diChannelsTypeColorGroupBox.TabIndex = 15;
            this._diChannelsTypeColorGroupBox.TabStop = false;
            this._diChannelsTypeColorGroupBox.Text = "Channel Types";
            // 
            // _diSelectedChFillColorPictureBox
            // 
            this._diSelectedChFillColorPictureBox.BackColor = System.Drawing.Color.Blue;
            this._diSelectedChFillColorPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._diSelectedChFillColorPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this._diSelectedChFillColorPictureBox.Location = new System.Drawing.Point(120, 66);
            this._diSelectedChFillColorPictureBox.Name = "diSelectedChFillColorPictureBox";
            this._diSelectedChFillColorPictureBox.Size = new System.Drawing.Size(18, 18);
            this._diSelectedChFillColorPictureBox.TabIndex = 24;
            this._diSelectedChFillColorPictureBox.TabStop = false;
            this._diSelectedChFillColorPictureBox.Click += new System.EventHandler(this.DeviceImageSelectedChFillColor_Clicked);
            // 
            // _label19
            // 
            this._label19.AutoSize = true;
            this._label19.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._label19.Location = new System.Drawing.Point(6, 66);
            this._label19.Name = "label19";
            this._label19.Size = new System.Drawing.Size(87, 13);
            this._label19.TabIndex = 25;
            this._label19.Text = "Selected fill Color";
            // 
            // _diSelectedChEdgeColorPictureBox
            // 
            this._diSelectedChEdgeColorPictureBox.BackColor = System.Drawing.Color.Blue;
            this._diSelectedChEdgeColorPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._diSelectedChEdgeColorPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this._diSelectedChEdgeColorPictureBox.Location = new System.Drawing.Point(120, 133);
            this._diSelectedChEdgeColorPictureBox.Name = "diSelectedChEdgeColorPictureBox";
            this._diSelectedChEdgeColorPictureBox.Size = new System.Drawing.Size(18, 18);
            this._diSelectedChEdgeColorPictureBox.TabIndex = 22;
            this._diSelectedChEdgeColorPictureBox.TabStop = false;
            this._diSelectedChEdgeColorPictureBox.Click += new System.EventHandler(this.DeviceImageSelectedChEdgeColor_Clicked);
            // 
            // _label16
            // 
            this._label16.AutoSize = true;
            this._label16.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._label16.Location = new System.Drawing.Point(6, 136);
            this._label16.Name = "label16";
            this._label16.Size = new System.Drawing.Size(102, 13);
            this._label16.TabIndex = 23;
            this._label16.Text = "Selected edge Color";
            // 
            // _diRecStimChEdgeColorPictureBox
            // 
            this._diRecStimChEdgeColorPictureBox.BackColor = System.Drawing.Color.Blue;
            this._diRecStimChEdgeColorPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._diRecStimChEdgeColorPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this._diRecStimChEdgeColorPictureBox.Location = new System.Drawing.Point(390, 109);
            this._diRecStimChEdgeColorPictureBox.Name = "diRecStimChEdgeColorPictureBox";
            this._diRecStimChEdgeColorPictureBox.Size = new System.Drawing.Size(18, 18);
            this._diRecStimChEdgeColorPictureBox.TabIndex = 20;
            this._diRecStimChEdgeColorPictureBox.TabStop = false;
            this._diRecStimChEdgeColorPictureBox.Click += new System.EventHandler(this.DeviceImageRecStimChEdgeColor_Clicked);
            // 
            // _label15
            // 
            this._label15.AutoSize = true;
            this._label15.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._label15.Location = new System.Drawing.Point(195, 112);
            this._label15.Name = "label15";
            this._label15.Size = new System.Drawing.Size(191, 13);
            this._label15.TabIndex = 21;
            this._label15.Text = "Recorded and/or Stimulated edge Color";
            // 
            // _label14
            // 
            this._label14.AutoSize = true;
            this._label14.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._label14.Location = new System.Drawing.Point(6, 111);
            this._label14.Name = "label14";
            this._label14.Size = new System.Drawing.Size(98, 13);
            this._label14.TabIndex = 19;
            this._label14.Text = "Existent edge Color";
            // 
            // _diExistentChEdgeColorPictureBox
            // 
            this._diExistentChEdgeColorPictureBox.BackColor = System.Drawing.Color.Blue;
            this._diExistentChEdgeColorPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._diExistentChEdgeColorPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this._diExistentChEdgeColorPictureBox.Location = new System.Drawing.Point(120, 109);
            this._diExistentChEdgeColorPictureBox.Name = "diExistentChEdgeColorPictureBox";
            this._diExistentChEdgeColorPictureBox.Size = new System.Drawing.Size(18, 18);
            this._diExistentChEdgeColorPictureBox.TabIndex = 18;
            this._diExistentChEdgeColorPictureBox.TabStop = false;
            this._diExistentChEdgeColorPictureBox.Click += new System.EventHandler(this.DeviceImageExistentChEdgeColor_Clicked);
            // 
            // _diRecStimChFillColorPictureBox
            // 
            this._diRecStimChFillColorPictureBox.BackColor = System.Drawing.Color.Blue;
            this._diRecStimChFillColorPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._diRecStimChFillColorPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this._diRecStimChFillColorPictureBox.Location = new System.Drawing.Point(390, 39);
            this._diRecStimChFillColorPictureBox.Name = "diRecStimChFillColorPictureBox";
            this._diRecStimChFillColorPictureBox.Size = new System.Drawing.Size(18, 18);
            this._diRecStimChFillColorPictureBox.TabIndex = 16;
            this._diRecStimChFillColorPictureBox.TabStop = false;
            this._diRecStimChFillColorPictureBox.Click += new System.EventHandler(this.DeviceImageRecStimChFillColor_Clicked);
            // 
            // _label13
            // 
            this._label13.AutoSize = true;
            this._label13.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._label13.Location = new System.Drawing.Point(195, 42);
            this._label13.Name = "label13";
            this._label13.Size = new System.Drawing.Size(164, 13);
            this._label13.TabIndex = 17;
            this._label13.Text = "Recorded and Stimulated fill Color";
            // 
            // _diStimulatedChFillColorPictureBox
            // 
            this._diStimulatedChFillColorPictureBox.BackColor = System.Drawing.Color.Blue;
            this._diStimulatedChFillColorPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._diStimulatedChFillColorPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this._diStimulatedChFillColorPictureBox.Location = new System.Drawing.Point(120, 42);
            this._diStimulatedChFillColorPictureBox.Name = "diStimulatedChFillColorPictureBox";
            this._diStimulatedChFillColorPictureBox.Size = new System.Drawing.Size(18, 18);
            this._diStimulatedChFillColorPictureBox.TabIndex = 14;
            this._diStimulatedChFillColorPictureBox.TabStop = false;
            this._diStimulatedChFillColorPictureBox.Click += new System.EventHandler(this.DeviceImageStimulatedChFillColor_Clicked);
            // 
            // _label12
            // 
            this._label12.AutoSize = true;
            this._label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._label12.Location = new System.Drawing.Point(6, 42);
            this._label12.Name = "label12";
            this._label12.Size = new System.Drawing.Size(95, 13);
            this._label12.TabIndex = 15;
            this._label12.Text = "Stimulated fill Color";
            // 
            // _label48
            // 
            this._label48.AutoSize = true;
            this._label48.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._label48.Location = new System.Drawing.Point(6, 18);
            this._label48.Name = "label48";
            this._label48.Size = new System.Drawing.Size(83, 13);
            this._label48.TabIndex = 11;
            this._label48.Text = "Existent fill Color";
            // 
            // _diExistentChFillColorPictureBox
            // 
            this._diExistentChFillColorPictureBox.BackColor = System.Drawing.Color.Blue;
            this._diExistentChFillColorPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._diExistentChFillColorPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this._diExistentChFillColorPictureBox.Location = new System.Drawing.Point(120, 18);
            this._diExistentChFillColorPictureBox.Name = "diExistentChFillColorPictureBox";
            this._diExistentChFillColorPictureBox.Size = new System.Drawing.Size(18, 18);
            this._diExistentChFillColorPictureBox.TabIndex = 10;
            this._diExistentChFillColorPictureBox.TabStop = false;
            this._diExistentChFillColorPictureBox.Click += new System.EventHandler(this.DeviceImageExistentChFillColor_Clicked);
            // 
            // _diRecordedChFillColorPictureBox
            // 
            this._diRecordedChFillColorPictureBox.BackColor = System.Drawing.Color.Blue;
            this._diRecordedChFillColorPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._diRecordedChFillColorPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this._diRecordedChFillColorPictureBox.Location = new System.Drawing.Point(390, 15);
            this._diRecordedChFillColorPictureBox.Name = "diRecordedChFillColorPictureBox";
            this._diRecordedChFillColorPictureBox.Size = new System.Drawing.Size(18, 18);
            this._diRecordedChFillColorPictureBox.TabIndex = 12;
            this._diRecordedChFillColorPictureBox.TabStop = false;
            this._diRecordedChFillColorPictureBox.Click += new System.EventHandler(this.DeviceImageRecordedChFillColor_Clicked);
            // 
            // _label49
            // 
            this._label49.AutoSize = true;
            this._label49.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._label49.Location = new System.Drawing.Point(195, 18);
            this._label49.Name = "label49";
            this._label49.Size = new System.Drawing.Size(91, 13);
            this._label49.TabIndex = 13;
            this._label49.Text = "Recorded fill Color";
            // 
            // _panel1
            // 
            this._panel1.Controls.Add(this._netBurstEventsUpperLimitLabel);
            this._panel1.Controls.Add(this._netBurstEventsLowerLimitLabel);
            this._panel1.Controls.Add(this._netBurstEventsLineWidthLabel);
            this._panel1.Controls.Add(this._netBurstEventsLineWidthNumericUpDown);
            this._panel1.Controls.Add(this._netBurstEventsUpperLimitNumericUpDown);
            this._panel1.Controls.Add(this._netBurstEventsLowerLimitNumericUpDown);
            this._panel1.Controls.Add(this.label7);
            this._panel1.Controls.Add(this.label8);
            this._panel1.Controls.Add(this._netBurstEventsLabel);
            this._panel1.Controls.Add(this._burstEventsPositionLabel);
            this._panel1.Controls.Add(this._burstEventsLineWidthLabel);
            this._panel1.Controls.Add(this._burstEventsLineWidthNumericUpDown);
            this._panel1.Controls.Add(this._burstEventsLocationNumericUpDown);
            this._panel1.Controls.Add(this.label10);
            this._panel1.Controls.Add(this.label11);
            this._panel1.Controls.Add(this._burstEventsLabel);
            this._panel1.Controls.Add(this.waveletEventsUpperLimitLabel);
            this._panel1.Controls.Add(this.waveletEventsLowerLimitLabel);
            this._panel1.Controls.Add(this.waveletEventsLineWidthLabel);
            this._panel1.Controls.Add(this._waveletEventsLineWidthNumericUpDown);
            this._panel1.Controls.Add(this._waveletEventsUpperLimitNumericUpDown);
            this._panel1.Controls.Add(this._waveletEventsLowerLimitNumericUpDown);
            this._panel1.Controls.Add(this.label5);
            this._panel1.Controls.Add(this.label6);
            this._panel1.Controls.Add(this.waveletEventsLabel);
            this._panel1.Controls.Add(this._waveletEventsColorPictureBox);
            this._panel1.Controls.Add(this._waveletEventsColorLabel);
            this._panel1.Controls.Add(this._netBurstEventsColorLabel);
            this._panel1.Controls.Add(this._netBurstEventsColorPictureBox);
            this._panel1.Controls.Add(this._burstEventsColorPictureBox);
            this._panel1.Controls.Add(this._burstEventsColorLabel);
            this._panel1.Location = new System.Drawing.Point(968, 473);
            this._panel1.Name = "panel1";
            this._panel1.Size = new System.Drawing.Size(532, 173);
            this._panel1.TabIndex = 10;
            // 
            // _netBurstEventsUpperLimitLabel
            // 
            this._netBurstEventsUpperLimitLabel.AutoSize = true;
            this._netBurstEventsUpperLimitLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._netBurstEventsUpperLimitLabel.Location = new System.Drawing.Point(408, 136);
            this._netBurstEventsUpperLimitLabel.Name = "netBurstEventsUpperLimitLabel";
            this._netBurstEventsUpperLimitLabel.Size = new System.Drawing.Size(59, 13);
            this._netBurstEventsUpperLimitLabel.TabIndex = 89;
            this._netBurstEventsUpperLimitLabel.Text = "Upper limit*";
            // 
            // _netBurstEventsLowerLimitLabel
            // 
            this._netBurstEventsLowerLimitLabel.AutoSize = true;
            this._netBurstEventsLowerLimitLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._netBurstEventsLowerLimitLabel.Location = new System.Drawing.Point(278, 136);
            this._netBurstEventsLowerLimitLabel.Name = "netBurstEventsLowerLimitLabel";
            this._netBurstEventsLowerLimitLabel.Size = new System.Drawing.Size(60, 13);
            this._netBurstEventsLowerLimitLabel.TabIndex = 88;
            this._netBurstEventsLowerLimitLabel.Text = "Lower limit*";
            // 
            // _netBurstEventsLineWidthLabel
            // 
            this._netBurstEventsLineWidthLabel.AutoSize = true;
            this._netBurstEventsLineWidthLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._netBurstEventsLineWidthLabel.Location = new System.Drawing.Point(148, 136);
            this._netBurstEventsLineWidthLabel.Name = "netBurstEventsLineWidthLabel";
            this._netBurstEventsLineWidthLabel.Size = new System.Drawing.Size(55, 13);
            this._netBurstEventsLineWidthLabel.TabIndex = 87;
            this._netBurstEventsLineWidthLabel.Text = "Line width";
            // 
            // _netBurstEventsLineWidthNumericUpDown
            // 
            this._netBurstEventsLineWidthNumericUpDown.DecimalPlaces = 1;
            this._netBurstEventsLineWidthNumericUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._netBurstEventsLineWidthNumericUpDown.Increment = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this._netBurstEventsLineWidthNumericUpDown.Location = new System.Drawing.Point(210, 134);
            this._netBurstEventsLineWidthNumericUpDown.Maximum = new decimal(new int[] {
            9,
            0,
            0,
            0});
            this._netBurstEventsLineWidthNumericUpDown.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this._netBurstEventsLineWidthNumericUpDown.Name = "netBurstEventsLineWidthNumericUpDown";
            this._netBurstEventsLineWidthNumericUpDown.Size = new System.Drawing.Size(41, 18);
            this._netBurstEventsLineWidthNumericUpDown.TabIndex = 85;
            this._netBurstEventsLineWidthNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // _netBurstEventsUpperLimitNumericUpDown
            // 
            this._netBurstEventsUpperLimitNumericUpDown.DecimalPlaces = 2;
            this._netBurstEventsUpperLimitNumericUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._netBurstEventsUpperLimitNumericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this._netBurstEventsUpperLimitNumericUpDown.Location = new System.Drawing.Point(470, 134);
            this._netBurstEventsUpperLimitNumericUpDown.Maximum = new decimal(new int[] {
            11,
            0,
            0,
            65536});
            this._netBurstEventsUpperLimitNumericUpDown.Name = "netBurstEventsUpperLimitNumericUpDown";
            this._netBurstEventsUpperLimitNumericUpDown.Size = new System.Drawing.Size(41, 18);
            this._netBurstEventsUpperLimitNumericUpDown.TabIndex = 86;
            this._netBurstEventsUpperLimitNumericUpDown.Value = new decimal(new int[] {
            5,
            0,
            0,
            131072});
            // 
            // _netBurstEventsLowerLimitNumericUpDown
            // 
            this._netBurstEventsLowerLimitNumericUpDown.DecimalPlaces = 2;
            this._netBurstEventsLowerLimitNumericUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._netBurstEventsLowerLimitNumericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this._netBurstEventsLowerLimitNumericUpDown.Location = new System.Drawing.Point(340, 134);
            this._netBurstEventsLowerLimitNumericUpDown.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._netBurstEventsLowerLimitNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            -2147418112});
            this._netBurstEventsLowerLimitNumericUpDown.Name = "netBurstEventsLowerLimitNumericUpDown";
            this._netBurstEventsLowerLimitNumericUpDown.Size = new System.Drawing.Size(41, 18);
            this._netBurstEventsLowerLimitNumericUpDown.TabIndex = 84;
            this._netBurstEventsLowerLimitNumericUpDown.Value = new decimal(new int[] {
            5,
            0,
            0,
            131072});
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label7.Location = new System.Drawing.Point(320, 112);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(196, 13);
            this.label7.TabIndex = 83;
            this.label7.Text = "-------------------------------------------------------------- ";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label8.Location = new System.Drawing.Point(13, 112);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(196, 13);
            this.label8.TabIndex = 82;
            this.label8.Text = "-------------------------------------------------------------- ";
            // 
            // _netBurstEventsLabel
            // 
            this._netBurstEventsLabel.AutoSize = true;
            this._netBurstEventsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._netBurstEventsLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this._netBurstEventsLabel.Location = new System.Drawing.Point(210, 112);
            this._netBurstEventsLabel.Name = "netBurstEventsLabel";
            this._netBurstEventsLabel.Size = new System.Drawing.Size(107, 13);
            this._netBurstEventsLabel.TabIndex = 81;
            this._netBurstEventsLabel.Text = "Network Burst events";
            // 
            // _burstEventsPositionLabel
            // 
            this._burstEventsPositionLabel.AutoSize = true;
            this._burstEventsPositionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._burstEventsPositionLabel.Location = new System.Drawing.Point(278, 91);
            this._burstEventsPositionLabel.Name = "burstEventsPositionLabel";
            this._burstEventsPositionLabel.Size = new System.Drawing.Size(51, 13);
            this._burstEventsPositionLabel.TabIndex = 80;
            this._burstEventsPositionLabel.Text = "Location*";
            // 
            // _burstEventsLineWidthLabel
            // 
            this._burstEventsLineWidthLabel.AutoSize = true;
            this._burstEventsLineWidthLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._burstEventsLineWidthLabel.Location = new System.Drawing.Point(148, 91);
            this._burstEventsLineWidthLabel.Name = "burstEventsLineWidthLabel";
            this._burstEventsLineWidthLabel.Size = new System.Drawing.Size(55, 13);
            this._burstEventsLineWidthLabel.TabIndex = 79;
            this._burstEventsLineWidthLabel.Text = "Line width";
            // 
            // _burstEventsLineWidthNumericUpDown
            // 
            this._burstEventsLineWidthNumericUpDown.DecimalPlaces = 1;
            this._burstEventsLineWidthNumericUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._burstEventsLineWidthNumericUpDown.Increment = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this._burstEventsLineWidthNumericUpDown.Location = new System.Drawing.Point(210, 89);
            this._burstEventsLineWidthNumericUpDown.Maximum = new decimal(new int[] {
            9,
            0,
            0,
            0});
            this._burstEventsLineWidthNumericUpDown.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this._burstEventsLineWidthNumericUpDown.Name = "burstEventsLineWidthNumericUpDown";
            this._burstEventsLineWidthNumericUpDown.Size = new System.Drawing.Size(41, 18);
            this._burstEventsLineWidthNumericUpDown.TabIndex = 78;
            this._burstEventsLineWidthNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // _burstEventsLocationNumericUpDown
            // 
            this._burstEventsLocationNumericUpDown.DecimalPlaces = 2;
            this._burstEventsLocationNumericUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._burstEventsLocationNumericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this._burstEventsLocationNumericUpDown.Location = new System.Drawing.Point(340, 89);
            this._burstEventsLocationNumericUpDown.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._burstEventsLocationNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            -2147418112});
            this._burstEventsLocationNumericUpDown.Name = "burstEventsLocationNumericUpDown";
            this._burstEventsLocationNumericUpDown.Size = new System.Drawing.Size(41, 18);
            this._burstEventsLocationNumericUpDown.TabIndex = 77;
            this._burstEventsLocationNumericUpDown.Value = new decimal(new int[] {
            5,
            0,
            0,
            131072});
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label10.Location = new System.Drawing.Point(299, 64);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(217, 13);
            this.label10.TabIndex = 76;
            this.label10.Text = "--------------------------------------------------------------------- ";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label11.Location = new System.Drawing.Point(16, 64);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(217, 13);
            this.label11.TabIndex = 75;
            this.label11.Text = "--------------------------------------------------------------------- ";
            // 
            // _burstEventsLabel
            // 
            this._burstEventsLabel.AutoSize = true;
            this._burstEventsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._burstEventsLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this._burstEventsLabel.Location = new System.Drawing.Point(234, 64);
            this._burstEventsLabel.Name = "burstEventsLabel";
            this._burstEventsLabel.Size = new System.Drawing.Size(66, 13);
            this._burstEventsLabel.TabIndex = 74;
            this._burstEventsLabel.Text = "Burst events";
            // 
            // waveletEventsUpperLimitLabel
            // 
            this.waveletEventsUpperLimitLabel.AutoSize = true;
            this.waveletEventsUpperLimitLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.waveletEventsUpperLimitLabel.Location = new System.Drawing.Point(408, 41);
            this.waveletEventsUpperLimitLabel.Name = "waveletEventsUpperLimitLabel";
            this.waveletEventsUpperLimitLabel.Size = new System.Drawing.Size(59, 13);
            this.waveletEventsUpperLimitLabel.TabIndex = 73;
            this.waveletEventsUpperLimitLabel.Text = "Upper limit*";
            // 
            // waveletEventsLowerLimitLabel
            // 
            this.waveletEventsLowerLimitLabel.AutoSize = true;
            this.waveletEventsLowerLimitLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.waveletEventsLowerLimitLabel.Location = new System.Drawing.Point(278, 41);
            this.waveletEventsLowerLimitLabel.Name = "waveletEventsLowerLimitLabel";
            this.waveletEventsLowerLimitLabel.Size = new System.Drawing.Size(60, 13);
            this.waveletEventsLowerLimitLabel.TabIndex = 72;
            this.waveletEventsLowerLimitLabel.Text = "Lower limit*";
            // 
            // waveletEventsLineWidthLabel
            // 
            this.waveletEventsLineWidthLabel.AutoSize = true;
            this.waveletEventsLineWidthLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.waveletEventsLineWidthLabel.Location = new System.Drawing.Point(148, 41);
            this.waveletEventsLineWidthLabel.Name = "waveletEventsLineWidthLabel";
            this.waveletEventsLineWidthLabel.Size = new System.Drawing.Size(55, 13);
            this.waveletEventsLineWidthLabel.TabIndex = 71;
            this.waveletEventsLineWidthLabel.Text = "Line width";
            // 
            // _waveletEventsLineWidthNumericUpDown
            // 
            this._waveletEventsLineWidthNumericUpDown.DecimalPlaces = 1;
            this._waveletEventsLineWidthNumericUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._waveletEventsLineWidthNumericUpDown.Increment = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this._waveletEventsLineWidthNumericUpDown.Location = new System.Drawing.Point(210, 39);
            this._waveletEventsLineWidthNumericUpDown.Maximum = new decimal(new int[] {
            9,
            0,
            0,
            0});
            this._waveletEventsLineWidthNumericUpDown.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this._waveletEventsLineWidthNumericUpDown.Name = "waveletEventsLineWidthNumericUpDown";
            this._waveletEventsLineWidthNumericUpDown.Size = new System.Drawing.Size(41, 18);
            this._waveletEventsLineWidthNumericUpDown.TabIndex = 69;
            this._waveletEventsLineWidthNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // _waveletEventsUpperLimitNumericUpDown
            // 
            this._waveletEventsUpperLimitNumericUpDown.DecimalPlaces = 2;
            this._waveletEventsUpperLimitNumericUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._waveletEventsUpperLimitNumericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this._waveletEventsUpperLimitNumericUpDown.Location = new System.Drawing.Point(470, 39);
            this._waveletEventsUpperLimitNumericUpDown.Maximum = new decimal(new int[] {
            11,
            0,
            0,
            65536});
            this._waveletEventsUpperLimitNumericUpDown.Name = "waveletEventsUpperLimitNumericUpDown";
            this._waveletEventsUpperLimitNumericUpDown.Size = new System.Drawing.Size(41, 18);
            this._waveletEventsUpperLimitNumericUpDown.TabIndex = 70;
            this._waveletEventsUpperLimitNumericUpDown.Value = new decimal(new int[] {
            5,
            0,
            0,
            131072});
            // 
            // _waveletEventsLowerLimitNumericUpDown
            // 
            this._waveletEventsLowerLimitNumericUpDown.DecimalPlaces = 2;
            this._waveletEventsLowerLimitNumericUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._waveletEventsLowerLimitNumericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this._waveletEventsLowerLimitNumericUpDown.Location = new System.Drawing.Point(340, 39);
            this._waveletEventsLowerLimitNumericUpDown.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._waveletEventsLowerLimitNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            -2147418112});
            this._waveletEventsLowerLimitNumericUpDown.Name = "waveletEventsLowerLimitNumericUpDown";
            this._waveletEventsLowerLimitNumericUpDown.Size = new System.Drawing.Size(41, 18);
            this._waveletEventsLowerLimitNumericUpDown.TabIndex = 68;
            this._waveletEventsLowerLimitNumericUpDown.Value = new decimal(new int[] {
            5,
            0,
            0,
            131072});
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label5.Location = new System.Drawing.Point(311, 16);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(208, 13);
            this.label5.TabIndex = 67;
            this.label5.Text = "------------------------------------------------------------------ ";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label6.Location = new System.Drawing.Point(18, 16);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(208, 13);
            this.label6.TabIndex = 66;
            this.label6.Text = "------------------------------------------------------------------ ";
            // 
            // waveletEventsLabel
            // 
            this.waveletEventsLabel.AutoSize = true;
            this.waveletEventsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.waveletEventsLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.waveletEventsLabel.Location = new System.Drawing.Point(229, 16);
            this.waveletEventsLabel.Name = "waveletEventsLabel";
            this.waveletEventsLabel.Size = new System.Drawing.Size(80, 13);
            this.waveletEventsLabel.TabIndex = 65;
            this.waveletEventsLabel.Text = "Wavelet events";
            // 
            // _waveletEventsColorPictureBox
            // 
            this._waveletEventsColorPictureBox.BackColor = System.Drawing.Color.Blue;
            this._waveletEventsColorPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._waveletEventsColorPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this._waveletEventsColorPictureBox.Location = new System.Drawing.Point(103, 39);
            this._waveletEventsColorPictureBox.Name = "waveletEventsColorPictureBox";
            this._waveletEventsColorPictureBox.Size = new System.Drawing.Size(18, 18);
            this._waveletEventsColorPictureBox.TabIndex = 63;
            this._waveletEventsColorPictureBox.TabStop = false;
            // 
            // _waveletEventsColorLabel
            // 
            this._waveletEventsColorLabel.AutoSize = true;
            this._waveletEventsColorLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._waveletEventsColorLabel.Location = new System.Drawing.Point(18, 41);
            this._waveletEventsColorLabel.Name = "waveletEventsColorLabel";
            this._waveletEventsColorLabel.Size = new System.Drawing.Size(31, 13);
            this._waveletEventsColorLabel.TabIndex = 64;
            this._waveletEventsColorLabel.Text = "Color";
            // 
            // _netBurstEventsColorLabel
            // 
            this._netBurstEventsColorLabel.AutoSize = true;
            this._netBurstEventsColorLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._netBurstEventsColorLabel.Location = new System.Drawing.Point(18, 139);
            this._netBurstEventsColorLabel.Name = "netBurstEventsColorLabel";
            this._netBurstEventsColorLabel.Size = new System.Drawing.Size(31, 13);
            this._netBurstEventsColorLabel.TabIndex = 62;
            this._netBurstEventsColorLabel.Text = "Color";
            // 
            // _netBurstEventsColorPictureBox
            // 
            this._netBurstEventsColorPictureBox.BackColor = System.Drawing.Color.Blue;
            this._netBurstEventsColorPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._netBurstEventsColorPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this._netBurstEventsColorPictureBox.Location = new System.Drawing.Point(103, 139);
            this._netBurstEventsColorPictureBox.Name = "netBurstEventsColorPictureBox";
            this._netBurstEventsColorPictureBox.Size = new System.Drawing.Size(18, 18);
            this._netBurstEventsColorPictureBox.TabIndex = 61;
            this._netBurstEventsColorPictureBox.TabStop = false;
            // 
            // _burstEventsColorPictureBox
            // 
            this._burstEventsColorPictureBox.BackColor = System.Drawing.Color.Blue;
            this._burstEventsColorPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._burstEventsColorPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this._burstEventsColorPictureBox.Location = new System.Drawing.Point(103, 89);
            this._burstEventsColorPictureBox.Name = "burstEventsColorPictureBox";
            this._burstEventsColorPictureBox.Size = new System.Drawing.Size(18, 18);
            this._burstEventsColorPictureBox.TabIndex = 59;
            this._burstEventsColorPictureBox.TabStop = false;
            // 
            // _burstEventsColorLabel
            // 
            this._burstEventsColorLabel.AutoSize = true;
            this._burstEventsColorLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._burstEventsColorLabel.Location = new System.Drawing.Point(18, 91);
            this._burstEventsColorLabel.Name = "burstEventsColorLabel";
            this._burstEventsColorLabel.Size = new System.Drawing.Size(31, 13);
            this._burstEventsColorLabel.TabIndex = 60;
            this._burstEventsColorLabel.Text = "Color";
            // 
            // _graphsAppearancePanel
            // 
            this._graphsAppearancePanel.AutoSize = true;
            this._graphsAppearancePanel.Controls.Add(this._graphsAppearanceGroupBox);
            this._graphsAppearancePanel.Location = new System.Drawing.Point(414, 265);
            this._graphsAppearancePanel.Name = "graphsAppearancePanel";
            this._graphsAppearancePanel.Size = new System.Drawing.Size(524, 264);
            this._graphsAppearancePanel.TabIndex = 11;
            // 
            // _generalPanel
            // 
            this._generalPanel.AutoSize = true;
            this._generalPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._generalPanel.Controls.Add(this._generalUserSettingsGroupBox);
            this._generalPanel.Location = new System.Drawing.Point(423, 7);
            this._generalPanel.Name = "generalPanel";
            this._generalPanel.Size = new System.Drawing.Size(521, 79);
            this._generalPanel.TabIndex = 9;
            // 
            // _generalUserSettingsGroupBox
            // 
            this._generalUserSettingsGroupBox.AutoSize = true;
            this._generalUserSettingsGroupBox.Controls.Add(this._generalUserSettingsRestorePromptsButton);
            this._generalUserSettingsGroupBox.Location = new System.Drawing.Point(0, 0);
            this._generalUserSettingsGroupBox.Name = "generalUserSettingsGroupBox";
            this._generalUserSettingsGroupBox.Size = new System.Drawing.Size(518, 76);
            this._generalUserSettingsGroupBox.TabIndex = 1;
            this._generalUserSettingsGroupBox.TabStop = false;
            this._generalUserSettingsGroupBox.Text = "User Settings";
            // 
            // _generalUserSettingsRestorePromptsButton
            // 
            this._generalUserSettingsRestorePromptsButton.AutoSize = true;
            this._generalUserSettingsRestorePromptsButton.Location = new System.Drawing.Point(6, 34);
            this._generalUserSettingsRestorePromptsButton.Name = "generalUserSettingsRestoreUserPromptsButton";
            this._generalUserSettingsRestorePromptsButton.Size = new System.Drawing.Size(120, 23);
            this._generalUserSettingsRestorePromptsButton.TabIndex = 0;
            this._generalUserSettingsRestorePromptsButton.Text = "Restore User Prompts";
            this._generalUserSettingsRestorePromptsButton.UseVisualStyleBackColor = true;
            this._generalUserSettingsRestorePromptsButton.Click += new System.EventHandler(this._generalUserSettingsRestorePromptsButton_Click);
            // 
            // _mainPanel
            // 
            this._mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._mainPanel.Location = new System.Drawing.Point(153, 33);
            this._mainPanel.Name = "mainPanel";
            this._mainPanel.Size = new System.Drawing.Size(252, 434);
            this._mainPanel.TabIndex = 12;
            // 
            // _mainTableLayoutPanel
            // 
            this._mainTableLayoutPanel.ColumnCount = 2;
            this._mainTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 150F));
            this._mainTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._mainTableLayoutPanel.Controls.Add(this._titleTextBox, 1, 0);
            this._mainTableLayoutPanel.Controls.Add(this._buttonsPanel, 1, 2);
            this._mainTableLayoutPanel.Controls.Add(this._mainPanel, 1, 1);
            this._mainTableLayoutPanel.Controls.Add(this._treeView, 0, 0);
            this._mainTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._mainTableLayoutPanel.Name = "mainTableLayoutPanel";
            this._mainTableLayoutPanel.RowCount = 3;
            this._mainTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this._mainTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._mainTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this._mainTableLayoutPanel.Size = new System.Drawing.Size(408, 505);
            this._mainTableLayoutPanel.TabIndex = 13;
            // 
            // _buttonsPanel
            // 
            this._buttonsPanel.Controls.Add(this._okButton);
            this._buttonsPanel.Controls.Add(this._cancelButton);
            this._buttonsPanel.Controls.Add(this._applyButton);
            this._buttonsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._buttonsPanel.Location = new System.Drawing.Point(153, 473);
            this._buttonsPanel.Name = "buttonsPanel";
            this._buttonsPanel.Size = new System.Drawing.Size(252, 29);
            this._buttonsPanel.TabIndex = 14;
            // 
            // PreferencesForm
            // 
            this.AcceptButton = this._okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancelButton;
            this.ClientSize = new System.Drawing.Size(1506, 505);
            this.Controls.Add(this._panel1);
            this.Controls.Add(this._recPanel);
            this.Controls.Add(this._mainTableLayoutPanel);
            this.Controls.Add(this._generalPanel);
            this.Controls.Add(this._graphsSettingsPanel);
            this.Controls.Add(this._graphsAppearancePanel);
            this.Controls.Add(this._deviceImagePanel);
            this.Controls.Add(this._graphsPanel);
            this.Name = "PreferencesForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Preferences";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PropertiesForm_FormClosing);
            this.VisibleChanged += new System.EventHandler(this.PreferencesForm_VisibleChanged);
            this._graphsAppearanceGroupBox.ResumeLayout(false);
            this._graphsAppearanceGroupBox.PerformLayout();
            this._graphsMarkersGroupBox.ResumeLayout(false);
            this._graphsMarkersGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._spikeEventsLineWidthNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._spikeEventsUpperLimitNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._spikeEventsLowerLimitNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._artifactEventsLineWidthNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._artifactEventsUpperLimitNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._artifactEventsLowerLimitNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._artifactEventsColorPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._spikeEventsColorPictureBox)).EndInit();
            this._graphsPlotsGroupBox.ResumeLayout(false);
            this._graphsPlotsGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._plotsLineWidthNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._plotsLineColorPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._plotsFillColorPictureBox)).EndInit();
            this._graphsRawTracesGroupBox.ResumeLayout(false);
            this._graphsRawTracesGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._rawTracesWidthNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._rawTracesColorPictureBox)).EndInit();
            this._graphsSettingsGroupBox.ResumeLayout(false);
            this._graphsSettingsGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._maxNoOfPlotsNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._maxNoOfRawTracesNumericUpDown)).EndInit();
            this._graphsPanel.ResumeLayout(false);
            this._graphsSettingsPanel.ResumeLayout(false);
            this._isiPlotsGroupBox.ResumeLayout(false);
            this._isiPlotsGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._isiSemiLogNoOfBinsNumericUpDown)).EndInit();
            this._graphsRasterPlotsGroupBox.ResumeLayout(false);
            this._graphsRasterPlotsGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._rasBarHeightTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._rasBarWidthTrackBar)).EndInit();
            this._recPanel.ResumeLayout(false);
            this._recPanel.PerformLayout();
            this._recBioCAMGroupBox.ResumeLayout(false);
            this._recBioCAMGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._checkForBioCAMUpdatesNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._closedLoopNBuffersNumericUpDown)).EndInit();
            this._recSettingsGroupBox.ResumeLayout(false);
            this._recSettingsGroupBox.PerformLayout();
            this._deviceImagePanel.ResumeLayout(false);
            this._diAppearanceGroupBox.ResumeLayout(false);
            this._diChannelsTypeColorGroupBox.ResumeLayout(false);
            this._diChannelsTypeColorGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._diSelectedChFillColorPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._diSelectedChEdgeColorPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._diRecStimChEdgeColorPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._diExistentChEdgeColorPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._diRecStimChFillColorPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._diStimulatedChFillColorPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._diExistentChFillColorPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._diRecordedChFillColorPictureBox)).EndInit();
            this._panel1.ResumeLayout(false);
            this._panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._netBurstEventsLineWidthNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._netBurstEventsUpperLimitNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._netBurstEventsLowerLimitNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._burstEventsLineWidthNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._burstEventsLocationNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._waveletEventsLineWidthNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._waveletEventsUpperLimitNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._waveletEventsLowerLimitNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._waveletEventsColorPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._netBurstEventsColorPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._burstEventsColorPictureBox)).EndInit();
            this._graphsAppearancePanel.ResumeLayout(false);
            this._generalPanel.ResumeLayout(false);
            this._generalPanel.PerformLayout();
            this._generalUserSettingsGroupBox.ResumeLayout(false);
            this._generalUserSettingsGroupBox.PerformLayout();
            this._mainTableLayoutPanel.ResumeLayout(false);
            this._mainTableLayoutPanel.PerformLayout();
            this._buttonsPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

    }
    #endregion
    #endregion
    #region Constructors & Destructors

    /// <summary>
    /// Private so that Instance is the only way to obtain the form.
    /// </summary>
    private PreferencesForm()
    {
      // Required for Windows Form Designer support
      InitializeComponent();

      // Replaces the wide design-time client size, which spreads the page panels side by side,
      // with the dialog's working size.
      this.Size = new Size(700, 400);

      // ShowSelectedPanel reads SelectedNode.Text and Tag, so a node must be selected before it
      // runs.
      this._treeView.SelectedNode = this._treeView.Nodes[0];
      
      // Must precede ShowSelectedPanel. Until the panels are tagged and moved into the main panel,
      // there is nothing to show or hide.
      SetNodes();
      // With node 0 selected this shows the General page and puts its node text in the title box.
      ShowSelectedPanel();
      // Loading values raises the ValueChanged, TextChanged and CheckedChanged handlers, and
      // several of these enable Apply.
      SetControls();

      // Done after SetControls so Apply stays off until the user actually edits something.
      this._applyButton.Enabled = false;
    }

    #endregion
    #region Methods

    /// <summary>
    /// Tag each page panel with its tree node and move it into the main panel
    /// </summary>
    private void SetNodes()
    {
      // The node lookups below go by the Name given in InitializeComponent, not by the displayed
      // text. A renamed node makes the indexer return null and the Tag assignment throw.
      this._mainTableLayoutPanel.Dock = DockStyle.Fill;

      // CONFIG PANEL: RECORDING
      this._treeView.Nodes["recNode"].Tag = Node.Rec; // Associate node with control
      // Node and panel must carry the same value, since ShowSelectedPanel matches them by
      // equality.
      this._recPanel.Tag = Node.Rec;
      // Each page fills the whole main panel; ShowSelectedPanel keeps only one of them visible.
      this._recPanel.Dock = DockStyle.Fill;
      // After this pair the panel's parent is _mainPanel, so Dock Fill sizes it to the main panel
      // rather than to the form.
      this.Controls.Remove(this._recPanel);
      this._mainPanel.Controls.Add(this._recPanel);

      // CONFIG PANEL: GRAPHS
      this._treeView.Nodes["graphsNode"].Tag = Node.Graphs; // Associate node with control
      // This page holds only the Settings group box with the two maximum counts.
      this._graphsPanel.Tag = Node.Graphs;
      this._graphsPanel.Dock = DockStyle.Fill;
      this.Controls.Remove(this._graphsPanel);
      this._mainPanel.Controls.Add(this._graphsPanel);

      // CONFIG PANEL: GRAPHS APPEARANCE
      this._treeView.Nodes["graphsNode"].Nodes["graphsAppearanceNode"].Tag = Node.GraphsAppearance; // Associate node with control
      // Child nodes are reached through the parent's collection, because the string indexer only
      // searches one level.
      this._graphsAppearancePanel.Tag = Node.GraphsAppearance;
      // Appearance page: raw trace, plot and spike and artifact marker controls.
      this._graphsAppearancePanel.Dock = DockStyle.Fill;
      this.Controls.Remove(this._graphsAppearancePanel);
      this._mainPanel.Controls.Add(this._graphsAppearancePanel);

      // CONFIG PANEL: GRAPHS SETTINGS
      this._treeView.Nodes["graphsNode"].Nodes["graphsSettingsNode"].Tag = Node.GraphsSettings;
      // Settings page: raster plot track bars and the ISI bin count.
      this._graphsSettingsPanel.Tag = Node.GraphsSettings;
      this._graphsSettingsPanel.Dock = DockStyle.Fill;
      this.Controls.Remove(this._graphsSettingsPanel);
      this._mainPanel.Controls.Add(this._graphsSettingsPanel);

      // CONFIG PANEL: DEVICE IMAGE
      this._treeView.Nodes["deviceImage"].Tag = Node.DeviceImage; // Associate node with control
      // Device image page with the eight channel colour swatches.
      this._deviceImagePanel.Tag = Node.DeviceImage;
      this._deviceImagePanel.Dock = DockStyle.Fill;
      this.Controls.Remove(this._deviceImagePanel);
      this._mainPanel.Controls.Add(this._deviceImagePanel);

      // CONFIG PANEL: GENERAL
      this._treeView.Nodes["generalNode"].Tag = Node.General; // Associate node with control
      // General is node 0, which the constructor selects, so this is the page visible at first.
      this._generalPanel.Tag = Node.General;
      this._generalPanel.Dock = DockStyle.Fill;
      this.Controls.Remove(this._generalPanel);
      this._mainPanel.Controls.Add(this._generalPanel);
    }

    /// <summary>
    /// Show the title and the panel of the selected tree node, hide the others
    /// </summary>
    private void ShowSelectedPanel()
    {
      // Runs from the constructor and from AfterSelect, so a node is always selected by the time
      // this reads it.
      TreeNode node = this._treeView.SelectedNode;

      // Sets the page title from the node's text, such as Recorder or Device Image.
      this._titleTextBox.Text = node.Text;

      // After SetNodes the main panel holds exactly the six tagged pages, so every one is either
      // shown or hidden.
      foreach (Control panel in this._mainPanel.Controls)
      {
        // Only controls tagged with a Node are pages; anything else in the main panel keeps its
        // visibility.
        if (panel.Tag == null) continue;
        // A Tag of another type is skipped too, so the unboxing below meets only Node values on
        // the panel side.
        if (!(panel.Tag is Node)) continue;
        // Unboxing the selected node's Tag throws if that node has no Tag, as soon as a tagged
        // panel is reached.
        panel.Visible = ((Node)panel.Tag == (Node)node.Tag);
      }
    }

    /// <summary>
    /// Set values to each NumericUpDown, TrackBar, ... based on AppPreferences.Instance
    /// </summary>
    private void SetControls()
    {
      // Setting Text raises TextChanged and so enables Apply, which is why callers clear Apply
      // after loading.
      this._baseFileNameTextBox.Text = AppPreferences.Instance.recRepSettings.recordingBaseFileName;
      // Text set here does not go through the KeyPress filter, so the box shows the stored format
      // whatever it holds.
      this._appendingStringFormatTextBox.Text = AppPreferences.Instance.recRepSettings.appendingStringFormat;
      // The checkbox state is written back unchanged by ApplyControls.
      this._biocamHasLegacyFirmwareCheckBox.Checked = AppPreferences.Instance.recRepSettings.biocamHasLegacyFirmware;
      // CheckedChanged fires only when the state changes; on the first load a stored true turns
      // the box on and so enables the days box.
      this._checkForBioCAMUpdatesCheckBox.Checked = AppPreferences.Instance.updates.bioCAMUpdates.automaticCheck;
      // NumericUpDown and TrackBar Value setters throw an ArgumentException outside the control's
      // range, so a stored value outside the ranges noted here stops construction. This box runs 1
      // to 100 and shows whole days only, e.g. 36 hours shows as 1 and 12 hours throws.
      this._checkForBioCAMUpdatesNumericUpDown.Value = AppPreferences.Instance.updates.bioCAMUpdates.checkFrequency.Days;
      // Range 5 to 300.
      this._closedLoopNBuffersNumericUpDown.Value = AppPreferences.Instance.recRepSettings.closedLoopNBuffers;
      // Page: graphsSettings 
      this._maxNoOfRawTracesNumericUpDown.Value = AppPreferences.Instance.graphsSettings.maxNoOfRawTraces;
      // Both counts range 1 to 4096.
      this._maxNoOfPlotsNumericUpDown.Value = AppPreferences.Instance.graphsSettings.maxNoOfPlots;
      // Page: graphsAppearance
      this._rawTracesColorPictureBox.BackColor = AppPreferences.Instance.graphsSettings.rawTracesColor;
      // A float such as 1.5 converts to decimal 1.5; values outside 0.5 to 5 throw here.
      this._rawTracesWidthNumericUpDown.Value = (decimal)AppPreferences.Instance.graphsSettings.rawTracesWidth;
      // plots
      this._plotsLineColorPictureBox.BackColor = AppPreferences.Instance.graphsSettings.plotsLineColor;
      // Colours go straight into the swatches' BackColor, which ApplyControls reads back.
      this._plotsFillColorPictureBox.BackColor = AppPreferences.Instance.graphsSettings.plotsFillColor;
      // Same 0.5 to 5 range as the raw traces width.
      this._plotsLineWidthNumericUpDown.Value = (decimal)AppPreferences.Instance.graphsSettings.plotsLineWidth;
      // markers
      this._artifactEventsColorPictureBox.BackColor = AppPreferences.Instance.graphsSettings.artifactEventsColor;
      // Marker widths must lie in 0.5 to 9.
      this._artifactEventsLineWidthNumericUpDown.Value = (decimal)AppPreferences.Instance.graphsSettings.artifactEventsLineWidth;
      // The controls show a limit as a fraction from the chart's bottom, and the stored value is
      // one minus that: stored 0.95 shows as 0.05, stored 0.5 as 0.5. Lower-limit boxes take -0.1
      // to 1 and upper-limit boxes 0 to 1.1. Stored lower limits must therefore lie in 0 to 1.1
      // and upper limits in -0.1 to 1.
      this._artifactEventsLowerLimitNumericUpDown.Value = (decimal)(1 - AppPreferences.Instance.graphsSettings.artifactEventsLowerLimit);
      // Stored upper limit 0.95 shows as 0.05; a stored value above 1 gives a negative result and
      // throws.
      this._artifactEventsUpperLimitNumericUpDown.Value = (decimal)(1 - AppPreferences.Instance.graphsSettings.artifactEventsUpperLimit);
      //
      this._spikeEventsColorPictureBox.BackColor = AppPreferences.Instance.graphsSettings.spikeEventsColor;
      // Same width range and limit inversion as the artifact row.
      this._spikeEventsLineWidthNumericUpDown.Value = (decimal)AppPreferences.Instance.graphsSettings.spikeEventsLineWidth;
      // Stored spike lower limit 0.5 shows as 0.5.
      this._spikeEventsLowerLimitNumericUpDown.Value = (decimal)(1 - AppPreferences.Instance.graphsSettings.spikeEventsLowerLimit);
      // Stored upper limit 0 shows as 1, still within the 0 to 1.1 box.
      this._spikeEventsUpperLimitNumericUpDown.Value = (decimal)(1 - AppPreferences.Instance.graphsSettings.spikeEventsUpperLimit);
      //
      this._waveletEventsColorPictureBox.BackColor = AppPreferences.Instance.graphsSettings.waveletEventsColor;
      // The wavelet, burst and network-burst rows sit in _panel1 but load and save the same way as
      // the markers above.
      this._waveletEventsLineWidthNumericUpDown.Value = (decimal)AppPreferences.Instance.graphsSettings.waveletEventsLineWidth;
      // Same inversion as the other lower limits.
      this._waveletEventsLowerLimitNumericUpDown.Value = (decimal)(1 - AppPreferences.Instance.graphsSettings.waveletEventsLowerLimit);
      // Same inversion as the other upper limits.
      this._waveletEventsUpperLimitNumericUpDown.Value = (decimal)(1 - AppPreferences.Instance.graphsSettings.waveletEventsUpperLimit);
      //
      this._burstEventsColorPictureBox.BackColor = AppPreferences.Instance.graphsSettings.burstEventsColor;
      // Width range 0.5 to 9.
      this._burstEventsLineWidthNumericUpDown.Value = (decimal)AppPreferences.Instance.graphsSettings.burstEventsLineWidth;
      // Same inversion for the burst location, whose box takes -0.1 to 1.
      this._burstEventsLocationNumericUpDown.Value = (decimal)(1 - AppPreferences.Instance.graphsSettings.burstEventsLocation);
      //
      this._netBurstEventsColorPictureBox.BackColor = AppPreferences.Instance.graphsSettings.netBurstEventsColor;
      // Same range and inversion as the wavelet row.
      this._netBurstEventsLineWidthNumericUpDown.Value = (decimal)AppPreferences.Instance.graphsSettings.netBurstEventsLineWidth;
      // Lower-limit box takes -0.1 to 1.
      this._netBurstEventsLowerLimitNumericUpDown.Value = (decimal)(1 - AppPreferences.Instance.graphsSettings.netBurstEventsLowerLimit);
      // Upper-limit box takes 0 to 1.1.
      this._netBurstEventsUpperLimitNumericUpDown.Value = (decimal)(1 - AppPreferences.Instance.graphsSettings.netBurstEventsUpperLimit);
      // rasterplots
      this._rasBarHeightTrackBar.Value = AppPreferences.Instance.graphsSettings.rasterPlots.barHeightFactor;
      // barWidthFactor must lie in 0 to 5.
      this._rasBarWidthTrackBar.Value = AppPreferences.Instance.graphsSettings.rasterPlots.barWidthFactor;
      // ISI plots
      this._isiSemiLogNoOfBinsNumericUpDown.Value = AppPreferences.Instance.graphsSettings.isiPlots.semiLogNoOfBins;
      // Page: DeviceImage
      this._diExistentChFillColorPictureBox.BackColor = AppPreferences.Instance.deviceImageSettings.existentFillColor;
      // Each of the eight swatches maps to one deviceImageSettings colour, read back one to one in
      // ApplyControls.
      this._diExistentChEdgeColorPictureBox.BackColor = AppPreferences.Instance.deviceImageSettings.existentEdgeColor;
      this._diRecordedChFillColorPictureBox.BackColor = AppPreferences.Instance.deviceImageSettings.recordedFillColor;
      this._diSelectedChFillColorPictureBox.BackColor = AppPreferences.Instance.deviceImageSettings.selectedFillColor;
      this._diStimulatedChFillColorPictureBox.BackColor = AppPreferences.Instance.deviceImageSettings.stimulatedFillColor;
      this._diRecStimChFillColorPictureBox.BackColor = AppPreferences.Instance.deviceImageSettings.recStimFillColor;
      this._diRecStimChEdgeColorPictureBox.BackColor = AppPreferences.Instance.deviceImageSettings.recStimEdgeColor;
      this._diSelectedChEdgeColorPictureBox.BackColor = AppPreferences.Instance.deviceImageSettings.selectedEdgeColor;
    }

    /// <summary>
    /// Save controls values to AppPreferences.Instance.
    /// </summary>
    private void ApplyControls()
    {
      // Page: rec
      AppPreferences.Instance.recRepSettings.recordingBaseFileName = this._baseFileNameTextBox.Text;
      // Written as typed, since the KeyPress filter already limited typing to zeros.
      AppPreferences.Instance.recRepSettings.appendingStringFormat = this._appendingStringFormatTextBox.Text;
      // Written back even though no handler on this checkbox changes Apply.
      AppPreferences.Instance.recRepSettings.biocamHasLegacyFirmware = this._biocamHasLegacyFirmwareCheckBox.Checked;
      // The days box is read and written whether or not this checkbox enables it.
      AppPreferences.Instance.updates.bioCAMUpdates.automaticCheck = this._checkForBioCAMUpdatesCheckBox.Checked;
      // Whole days only: a box value of 7 becomes a TimeSpan of 7 days and 0 hours.
      AppPreferences.Instance.updates.bioCAMUpdates.checkFrequency = new TimeSpan((int)this._checkForBioCAMUpdatesNumericUpDown.Value, 0, 0, 0);
      // The box shows no decimals, so the int cast keeps its whole value; it is written even while
      // the box is disabled.
      AppPreferences.Instance.recRepSettings.closedLoopNBuffers = (int)this._closedLoopNBuffersNumericUpDown.Value;
      // Page: graphsSettings 
      AppPreferences.Instance.graphsSettings.maxNoOfRawTraces = (short)this._maxNoOfRawTracesNumericUpDown.Value;
      // The short casts cannot overflow, since both boxes stop at 4096.
      AppPreferences.Instance.graphsSettings.maxNoOfPlots = (short)this._maxNoOfPlotsNumericUpDown.Value;
      // Page: graphsAppearance
      AppPreferences.Instance.graphsSettings.rawTracesColor = this._rawTracesColorPictureBox.BackColor;
      // Decimal to float; steps of 0.5 convert exactly, for example 2.5 stays 2.5.
      AppPreferences.Instance.graphsSettings.rawTracesWidth = (float)this._rawTracesWidthNumericUpDown.Value;
      // plots
      AppPreferences.Instance.graphsSettings.plotsLineColor = this._plotsLineColorPictureBox.BackColor;
      AppPreferences.Instance.graphsSettings.plotsFillColor = this._plotsFillColorPictureBox.BackColor;
      AppPreferences.Instance.graphsSettings.plotsLineWidth = (float)this._plotsLineWidthNumericUpDown.Value;
      // markers
      AppPreferences.Instance.graphsSettings.artifactEventsColor = this._artifactEventsColorPictureBox.BackColor;
      AppPreferences.Instance.graphsSettings.artifactEventsLineWidth = (float)this._artifactEventsLineWidthNumericUpDown.Value;
      // Inverse of SetControls: a shown 0.05 is stored as 0.95.
      AppPreferences.Instance.graphsSettings.artifactEventsLowerLimit = (1 - (float)this._artifactEventsLowerLimitNumericUpDown.Value);
      // Stored as one minus the shown value, mirroring SetControls.
      AppPreferences.Instance.graphsSettings.artifactEventsUpperLimit = (1 - (float)this._artifactEventsUpperLimitNumericUpDown.Value);
      //
      AppPreferences.Instance.graphsSettings.spikeEventsColor = this._spikeEventsColorPictureBox.BackColor;
      AppPreferences.Instance.graphsSettings.spikeEventsLineWidth = (float)this._spikeEventsLineWidthNumericUpDown.Value;
      // Same inversion for the spike lower limit.
      AppPreferences.Instance.graphsSettings.spikeEventsLowerLimit = (1 - (float)this._spikeEventsLowerLimitNumericUpDown.Value);
      // Same inversion for the spike upper limit.
      AppPreferences.Instance.graphsSettings.spikeEventsUpperLimit = (1 - (float)this._spikeEventsUpperLimitNumericUpDown.Value);
      //
      AppPreferences.Instance.graphsSettings.waveletEventsColor = this._waveletEventsColorPictureBox.BackColor;
      // The wavelet, burst and network-burst rows are written back like the markers above.
      AppPreferences.Instance.graphsSettings.waveletEventsLineWidth = (float)this._waveletEventsLineWidthNumericUpDown.Value;
      // Shown 0.2 is stored as 0.8.
      AppPreferences.Instance.graphsSettings.waveletEventsLowerLimit = (1 - (float)this._waveletEventsLowerLimitNumericUpDown.Value);
      // Same inversion for the wavelet upper limit.
      AppPreferences.Instance.graphsSettings.waveletEventsUpperLimit = (1 - (float)this._waveletEventsUpperLimitNumericUpDown.Value);
      //
      AppPreferences.Instance.graphsSettings.burstEventsColor = this._burstEventsColorPictureBox.BackColor;
      // Widths go back as floats in 0.5 to 9.
      AppPreferences.Instance.graphsSettings.burstEventsLineWidth = (float)this._burstEventsLineWidthNumericUpDown.Value;
      // The burst location uses the same inversion, so shown 0.05 is stored as 0.95.
      AppPreferences.Instance.graphsSettings.burstEventsLocation = (1 - (float)this._burstEventsLocationNumericUpDown.Value);
      //
      AppPreferences.Instance.graphsSettings.netBurstEventsColor = this._netBurstEventsColorPictureBox.BackColor;
      // The network-burst row mirrors the wavelet row.
      AppPreferences.Instance.graphsSettings.netBurstEventsLineWidth = (float)this._netBurstEventsLineWidthNumericUpDown.Value;
      // Same inversion for the network-burst lower limit.
      AppPreferences.Instance.graphsSettings.netBurstEventsLowerLimit = (1 - (float)this._netBurstEventsLowerLimitNumericUpDown.Value);
      // Same inversion for the network-burst upper limit.
      AppPreferences.Instance.graphsSettings.netBurstEventsUpperLimit = (1 - (float)this._netBurstEventsUpperLimitNumericUpDown.Value);
      // rasterplots
      AppPreferences.Instance.graphsSettings.rasterPlots.barHeightFactor = (short)this._rasBarHeightTrackBar.Value;
      // Track bar values of at most 10 fit in short.
      AppPreferences.Instance.graphsSettings.rasterPlots.barWidthFactor = (short)this._rasBarWidthTrackBar.Value;
      // ISI plots
      AppPreferences.Instance.graphsSettings.isiPlots.semiLogNoOfBins = (short)this._isiSemiLogNoOfBinsNumericUpDown.Value;
      // Page: DeviceImage
      AppPreferences.Instance.deviceImageSettings.existentFillColor = this._diExistentChFillColorPictureBox.BackColor;
      // Each swatch colour is copied back to the matching deviceImageSettings field.
      AppPreferences.Instance.deviceImageSettings.existentEdgeColor = this._diExistentChEdgeColorPictureBox.BackColor;
      // Recorded fill colour.
      AppPreferences.Instance.deviceImageSettings.recordedFillColor = this._diRecordedChFillColorPictureBox.BackColor;
      // Stimulated fill colour.
      AppPreferences.Instance.deviceImageSettings.stimulatedFillColor = this._diStimulatedChFillColorPictureBox.BackColor;
      // Colour for channels that are both recorded and stimulated.
      AppPreferences.Instance.deviceImageSettings.recStimFillColor = this._diRecStimChFillColorPictureBox.BackColor;
      // Edge colour for recorded and/or stimulated channels.
      AppPreferences.Instance.deviceImageSettings.recStimEdgeColor = this._diRecStimChEdgeColorPictureBox.BackColor;
      // Selected-channel edge colour.
      AppPreferences.Instance.deviceImageSettings.selectedEdgeColor = this._diSelectedChEdgeColorPictureBox.BackColor;
      // Selected-channel fill colour, the last of the eight.
      AppPreferences.Instance.deviceImageSettings.selectedFillColor = this._diSelectedChFillColorPictureBox.BackColor;
     }

    /// <summary>
    /// The days box starts disabled. When SetControls sets Checked to true, this handler is what
    /// enables the box.
    /// </summary>
    private void _checkForBioCAMUpdatesCheckBox_CheckedChanged(object sender, System.EventArgs e)
    {
      // Also follows the user's own toggles, so the days box is editable only while automatic
      // checking is on.
      this._checkForBioCAMUpdatesNumericUpDown.Enabled = this._checkForBioCAMUpdatesCheckBox.Checked;
    }
    /// <summary>
    /// Apply the control values, save the preferences, notify the change and hide the form
    /// </summary>
    private void OkButton_Clicked(object sender, EventArgs e)
    {
      // Update all
      this.ApplyControls();

      // Values reach AppPreferences through ApplyControls first, so what is written here matches
      // what Save announces next.
      AppPreferences.Instance.Save();
      // The local Save: it redraws the device image if needed and raises PreferencesChanged.
      Save();

      // Hidden, not closed, so Instance stays usable.
      this.Hide();
    }
     /// <summary>
     /// Only hides the form. Values applied earlier stay applied. Unapplied edits are dropped:
     /// the controls take the preferences again when the form is shown.
     /// </summary>
     private void CancelButton_Clicked(object sender, EventArgs e)
    { 
      // Hiding raises VisibleChanged with Visible false, which does nothing; the reload happens at
      // the next showing.
      this.Hide();
    }
    /// <summary>
    /// Applies and notifies listeners but does not write preferences to storage; only OK does that.
    /// </summary>
    private void ApplyButton_Clicked(object sender, EventArgs e)
    {
      // Update all
      this.ApplyControls();

      // Listeners get the event with the new values already in AppPreferences.Instance.
      Save();

      // The next edit enables it again.
      this._applyButton.Enabled = false;
    }

    /// <summary>
    /// Shared by OK and Apply. It redraws the device image only when one of its colours changed,
    /// then raises PreferencesChanged.
    /// </summary>
    private void Save()
    {
      // Set only by the eight device-image colour handlers.
      if (this.changeDeviceImage)
      {
        // The device image is reached through CommandsControl.Instance and is not held by this
        // form.
        DeviceImage di = CommandsControl.Instance.DeviceImage;
        // Requests a repaint so the new channel colours are drawn.
        di.Invalidate(); 
        // Cleared so a later Apply with no colour change skips the redraw.
        this.changeDeviceImage = false;
      }
      // Listeners run synchronously on this thread and already see the new values in
      // AppPreferences.Instance.
      if (this.PreferencesChanged != null)
        this.PreferencesChanged(this, new EventArgs());
    }



    /// <summary>
    /// Runs on every selection change, by mouse or keyboard; SelectedNode already holds the new
    /// node here.
    /// </summary>
    private void TreeView_AfterSelect(object sender, TreeViewEventArgs e)
    {
      // Switches both the title and the visible page.
      ShowSelectedPanel();
    }


    /// <summary>
    /// ValueChanged fires for loads from SetControls too, not only for user edits.
    /// </summary>
    private void GraphsMaxNumberOfRawTraces_Changed(object sender, EventArgs e)
    {
      // Any edit of the count enables Apply.
      this._applyButton.Enabled = true;
    }
    /// <summary>
    /// Same as the raw-traces count.
    /// </summary>
    private void GraphsMaxNumberOfPlots_Changed(object sender, EventArgs e)
    {
      // Enables Apply.
      this._applyButton.Enabled = true;
    }

    /// <summary>
    /// Shows a colour picker for the raw-traces swatch; the swatch itself holds the pending colour
    /// until ApplyControls reads it.
    /// </summary>
    private void GraphsRawTracesColor_Clicked(object sender, EventArgs e)
    {
      // The using block disposes the dialog after each pick.
      using (ColorDialog cDialog = new ColorDialog())
      {
        // Opens the picker on the swatch's current colour.
        cDialog.Color = this._rawTracesColorPictureBox.BackColor;
        // Modal; blocks until the picker closes.
        cDialog.ShowDialog();
        // The ShowDialog result is not checked. A cancelled dialog leaves Color at the value set
        // above, so the comparison finds no change. Color equality also compares names: a named
        // colour such as Blue and the same ARGB returned by the dialog count as different, which
        // enables Apply.
        if (this._rawTracesColorPictureBox.BackColor != cDialog.Color)
        {
          // Only the swatch changes; AppPreferences waits for OK or Apply.
          this._rawTracesColorPictureBox.BackColor = cDialog.Color;
          // Marks an unapplied edit.
          this._applyButton.Enabled = true;
        }
      }
    }
    /// <summary>
    /// Fires for loads and user edits alike.
    /// </summary>
    private void GraphsRawTracesWidth_Changed(object sender, EventArgs e)
    {
      // Enables Apply.
      this._applyButton.Enabled = true;
    }
    /// <summary>
    /// Colour picker for the plots line swatch.
    /// </summary>
    private void GraphsPlotsLineColor_Clicked(object sender, EventArgs e)
    {
      // Disposed after each pick.
      using (ColorDialog cDialog = new ColorDialog())
      {
        // Starts from the current swatch colour.
        cDialog.Color = this._plotsLineColorPictureBox.BackColor;
        // Modal picker.
        cDialog.ShowDialog();
        // Same pattern as the raw-traces colour handler.
        if (this._plotsLineColorPictureBox.BackColor != cDialog.Color)
        {
          // Pending value lives in the swatch.
          this._plotsLineColorPictureBox.BackColor = cDialog.Color;
          // Marks an unapplied edit.
          this._applyButton.Enabled = true;
        }
      }
    }
    /// <summary>
    /// Colour picker for the plots fill swatch.
    /// </summary>
    private void GraphsPlotsFillColor_Clicked(object sender, EventArgs e)
    {
      // Disposed after each pick.
      using (ColorDialog cDialog = new ColorDialog())
      {
        // Starts from the current swatch colour.
        cDialog.Color = this._plotsFillColorPictureBox.BackColor;
        // Modal picker.
        cDialog.ShowDialog();
        // Same pattern as the raw-traces colour handler.
        if (this._plotsFillColorPictureBox.BackColor != cDialog.Color)
        {
          // Pending value lives in the swatch.
          this._plotsFillColorPictureBox.BackColor = cDialog.Color;
          // Marks an unapplied edit.
          this._applyButton.Enabled = true;
        }
      }
    }
    /// <summary>
    /// Plots line width edits enable Apply.
    /// </summary>
    private void GraphsPlotsLineWidth_Changed(object sender, EventArgs e)
    {
      // Enables Apply.
      this._applyButton.Enabled = true;
    }
    /// <summary>
    /// Colour picker for the artifact marker swatch.
    /// </summary>
    private void GraphsMarkerArtifactEventsColor_Clicked(object sender, EventArgs e)
    {
      // Disposed after each pick.
      using (ColorDialog cDialog = new ColorDialog())
      {
        // Starts from the current swatch colour.
        cDialog.Color = this._artifactEventsColorPictureBox.BackColor;
        // Modal picker.
        cDialog.ShowDialog();
        // Same pattern as the raw-traces colour handler.
        if (this._artifactEventsColorPictureBox.BackColor != cDialog.Color)
        {
          // Pending value lives in the swatch.
          this._artifactEventsColorPictureBox.BackColor = cDialog.Color;
          // Marks an unapplied edit.
          this._applyButton.Enabled = true;
        }
      }
    }
    /// <summary>
    /// Shared by the artifact width and both limit boxes.
    /// </summary>
    private void GraphsMarkerArtifactEvents_Changed(object sender, EventArgs e)
    {
      // Enables Apply.
      this._applyButton.Enabled = true;
    }
    /// <summary>
    /// Colour picker for the spike marker swatch.
    /// </summary>
    private void GraphsMarkerSpikeEventsColor_Clicked(object sender, EventArgs e)
    {
      // Disposed after each pick.
      using (ColorDialog cDialog = new ColorDialog())
      {
        // Starts from the current swatch colour.
        cDialog.Color = this._spikeEventsColorPictureBox.BackColor;
        // Modal picker.
        cDialog.ShowDialog();
        // Same pattern as the raw-traces colour handler.
        if (this._spikeEventsColorPictureBox.BackColor != cDialog.Color)
        {
          // Pending value lives in the swatch.
          this._spikeEventsColorPictureBox.BackColor = cDialog.Color;
          // Marks an unapplied edit.
          this._applyButton.Enabled = true;
        }
      }
    }
    /// <summary>
    /// Shared by the spike width and both limit boxes.
    /// </summary>
    private void GraphsMarkerSpikeEvents_Changed(object sender, EventArgs e)
    {
      // Enables Apply.
      this._applyButton.Enabled = true;
    }

    /// <summary>
    /// Fires on every keystroke as well as on loads.
    /// </summary>
    private void BaseFileName_TextChanged(object sender, EventArgs e)
    {
      // Enables Apply.
      this._applyButton.Enabled = true;
    }
    /// <summary>
    /// Fires after each key the KeyPress filter lets through, and also for the Delete key, which
    /// raises no KeyPress.
    /// </summary>
    private void AppendingStringFormat_TextChanged(object sender, EventArgs e)
    {
      // Enables Apply.
      this._applyButton.Enabled = true;
    }
    /// <summary>
    /// The checks use the whole text length and ignore any selection: with "00000" fully selected a
    /// '0' is still refused, and backspace on a fully selected "00" empties the box.
    /// </summary>
    private void _appendingStringFormatTextBox_KeyPress(object sender, KeyPressEventArgs e)
    {
      // Setting Handled drops the key. A key is dropped when it is neither backspace nor '0'. It
      // is also dropped when the box already holds five or more characters and the key is not
      // backspace, or when it is backspace and one character is left. Typing alone thus keeps one
      // to five zeros: "0000" accepts one more '0', "00000" refuses it, and "0" refuses backspace.
      // Contains with a char argument here is the LINQ Enumerable.Contains over the string's
      // characters.
      e.Handled = ((_appendingStringFormatTextBox.Text.Length > 4 && !Backspace.Contains(e.KeyChar)) 
        || !AllowedFormatKeys.Contains(e.KeyChar)
        || (Backspace.Contains(e.KeyChar) && _appendingStringFormatTextBox.Text.Length == 1));

    }

    /// <summary>
    /// Scroll fires only when the user moves a thumb, never when SetControls sets Value.
    /// </summary>
    private void RasterPlotsSettings_Changed(object sender, EventArgs e)
    {
      // Enables Apply.
      this._applyButton.Enabled = true;
    }

    /// <summary>
    /// Fires for loads and user edits alike.
    /// </summary>
    private void ISIPlotsSemiLogNoOfBins_Changed(object sender, EventArgs e)
    {
      // Enables Apply.
      this._applyButton.Enabled = true;
    }

    /// <summary>
    /// Device-image colour picker for existing channels' fill.
    /// </summary>
    private void DeviceImageExistentChFillColor_Clicked(object sender, EventArgs e)
    {
      // Disposed after each pick.
      using (ColorDialog cDialog = new ColorDialog())
      {
        // Starts from the current swatch colour.
        cDialog.Color = this._diExistentChFillColorPictureBox.BackColor;
        // Modal picker.
        cDialog.ShowDialog();
        // Same pattern as the other colour handlers; a change also marks the device image for
        // redraw on the next Save.
        if (this._diExistentChFillColorPictureBox.BackColor != cDialog.Color)
        {
          // The flag is cleared only by Save, so it survives a Cancel and the next OK or Apply
          // redraws once anyway.
          changeDeviceImage = true;
          // Pending value lives in the swatch.
          this._diExistentChFillColorPictureBox.BackColor = cDialog.Color;
          // Marks an unapplied edit.
          this._applyButton.Enabled = true;
        }
      }
    }
    /// <summary>
    /// Device-image colour picker for recorded channels' fill.
    /// </summary>
    private void DeviceImageRecordedChFillColor_Clicked(object sender, EventArgs e)
    {
      // Disposed after each pick.
      using (ColorDialog cDialog = new ColorDialog())
      {
        // Starts from the current swatch colour.
        cDialog.Color = this._diRecordedChFillColorPictureBox.BackColor;
        // Modal picker.
        cDialog.ShowDialog();
        // As above, the change also marks the device image for redraw.
        if (this._diRecordedChFillColorPictureBox.BackColor != cDialog.Color)
        {
          // Marks the device image for redraw on the next Save.
          changeDeviceImage = true;
          // Pending value lives in the swatch.
          this._diRecordedChFillColorPictureBox.BackColor = cDialog.Color;
          // Marks an unapplied edit.
          this._applyButton.Enabled = true;
        }
      }
    }
    /// <summary>
    /// Device-image colour picker for stimulated channels' fill.
    /// </summary>
    private void DeviceImageStimulatedChFillColor_Clicked(object sender, EventArgs e)
    {
      // Disposed after each pick.
      using (ColorDialog cDialog = new ColorDialog())
      {
        // Starts from the current swatch colour.
        cDialog.Color = this._diStimulatedChFillColorPictureBox.BackColor;
        // Modal picker.
        cDialog.ShowDialog();
        // As above, the change also marks the device image for redraw.
        if (this._diStimulatedChFillColorPictureBox.BackColor != cDialog.Color)
        {

          // Pending value lives in the swatch.
          this._diStimulatedChFillColorPictureBox.BackColor = cDialog.Color;
          // Marks an unapplied edit.
          this._applyButton.Enabled = true;
          // Nothing reads the flag before Save, so setting it last is equivalent to setting it
          // first.
          changeDeviceImage = true;
        }
      }
    }
    /// <summary>
    /// Picker for the fill of channels both recorded and stimulated.
    /// </summary>
    private void DeviceImageRecStimChFillColor_Clicked(object sender, EventArgs e)
    {
      // Disposed after each pick.
      using (ColorDialog cDialog = new ColorDialog())
      {
        // Starts from the current swatch colour.
        cDialog.Color = this._diRecStimChFillColorPictureBox.BackColor;
        // Modal picker.
        cDialog.ShowDialog();
        // As above, the change also marks the device image for redraw.
        if (this._diRecStimChFillColorPictureBox.BackColor != cDialog.Color)
        {

          // Pending value lives in the swatch.
          this._diRecStimChFillColorPictureBox.BackColor = cDialog.Color;
          // Marks an unapplied edit.
          this._applyButton.Enabled = true;
          // Marks the device image for redraw.
          changeDeviceImage = true;
        }
      }
    }
    /// <summary>
    /// Picker for existing channels' edge colour.
    /// </summary>
    private void DeviceImageExistentChEdgeColor_Clicked(object sender, EventArgs e)
    {
      // Disposed after each pick.
      using (ColorDialog cDialog = new ColorDialog())
      {
        // Starts from the current swatch colour.
        cDialog.Color = this._diExistentChEdgeColorPictureBox.BackColor;
        // Modal picker.
        cDialog.ShowDialog();
        // As above, the change also marks the device image for redraw.
        if (this._diExistentChEdgeColorPictureBox.BackColor != cDialog.Color)
        {

          // Pending value lives in the swatch.
          this._diExistentChEdgeColorPictureBox.BackColor = cDialog.Color;
          // Marks an unapplied edit.
          this._applyButton.Enabled = true;
          // Marks the device image for redraw.
          changeDeviceImage = true;
        }
      }
    }
    /// <summary>
    /// Picker for the edge of recorded and/or stimulated channels.
    /// </summary>
    private void DeviceImageRecStimChEdgeColor_Clicked(object sender, EventArgs e)
    {
      // Disposed after each pick.
      using (ColorDialog cDialog = new ColorDialog())
      {
        // Starts from the current swatch colour.
        cDialog.Color = this._diRecStimChEdgeColorPictureBox.BackColor;
        // Modal picker.
        cDialog.ShowDialog();
        // As above, the change also marks the device image for redraw.
        if (this._diRecStimChEdgeColorPictureBox.BackColor != cDialog.Color)
        {

          // Pending value lives in the swatch.
          this._diRecStimChEdgeColorPictureBox.BackColor = cDialog.Color;
          // Marks an unapplied edit.
          this._applyButton.Enabled = true;
          // Marks the device image for redraw.
          changeDeviceImage = true;
        }
      }
    }
    /// <summary>
    /// Picker for selected channels' edge colour.
    /// </summary>
    private void DeviceImageSelectedChEdgeColor_Clicked(object sender, EventArgs e)
    {
      // Disposed after each pick.
      using (ColorDialog cDialog = new ColorDialog())
      {
        // Starts from the current swatch colour.
        cDialog.Color = this._diSelectedChEdgeColorPictureBox.BackColor;
        // Modal picker.
        cDialog.ShowDialog();
        // As above, the change also marks the device image for redraw.
        if (this._diSelectedChEdgeColorPictureBox.BackColor != cDialog.Color)
        {

          // Pending value lives in the swatch.
          this._diSelectedChEdgeColorPictureBox.BackColor = cDialog.Color;
          // Marks an unapplied edit.
          this._applyButton.Enabled = true;
          // Marks the device image for redraw.
          changeDeviceImage = true;
        }
      }
    }
    /// <summary>
    /// Picker for selected channels' fill colour.
    /// </summary>
    private void DeviceImageSelectedChFillColor_Clicked(object sender, EventArgs e)
    {
      // Disposed after each pick.
      using (ColorDialog cDialog = new ColorDialog())
      {
        // Starts from the current swatch colour.
        cDialog.Color = this._diSelectedChFillColorPictureBox.BackColor;
        // Modal picker.
        cDialog.ShowDialog();
        // As above, the change also marks the device image for redraw.
        if (this._diSelectedChFillColorPictureBox.BackColor != cDialog.Color)
        {
          // Pending value lives in the swatch.
          this._diSelectedChFillColorPictureBox.BackColor = cDialog.Color;
          // Marks an unapplied edit.
          this._applyButton.Enabled = true;
          // Marks the device image for redraw.
          changeDeviceImage = true;
        }
      }
    }

    /// <summary>
    /// Cancel cannot undo this, since no control holds the state that SetControls would restore.
    /// </summary>
    private void _generalUserSettingsRestorePromptsButton_Click(object sender, EventArgs e)
    {
      // Takes effect at once, without OK or Apply.
      AppPreferences.Instance.warningPrompts.RestoreAll();

      // Nothing in this form enables the button again, and the same form instance is reused.
      _generalUserSettingsRestorePromptsButton.Enabled = false;
    }

    /// <summary>
    /// Wired to FormClosing in InitializeComponent.
    /// </summary>
    private void PropertiesForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      // An exit, a shutdown or the owner closing goes on.
      if (e.CloseReason != CloseReason.UserClosing)
        return;
      // Hiding first raises VisibleChanged with Visible false, which does nothing, before the
      // close is cancelled.
      Hide();
      // A close by the user becomes a hide, keeping the single instance alive for Instance.
      e.Cancel = true;
    }

    #endregion

    /// <summary>
    /// Also runs at the first Show after construction, so SetControls runs a second time then.
    /// </summary>
    private void PreferencesForm_VisibleChanged(object sender, EventArgs e)
    {
      // Rechecked each time the form is shown: the buffer count cannot be edited while a closed
      // loop is mounted. Hiding leaves the last state in place until the next showing, when the
      // controls take the preferences again (an edit cancelled or closed is dropped).
      if (this.Visible)
      {
        // AcqController comes from the Acquisition namespace and is read fresh at each showing.
        this._closedLoopNBuffersNumericUpDown.Enabled = !AcqController.IsClosedLoopMounted;
        // Reloading raises the change handlers again and drops any edit made since the last Apply
        // or OK.
        SetControls();
        // Cleared after the reload, because the reload itself enables Apply.
        this._applyButton.Enabled = false;
      }
    }
  }
}
