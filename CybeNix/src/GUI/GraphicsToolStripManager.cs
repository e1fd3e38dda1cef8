/*
 * Builds and owns the graph tool strip of the main window. It holds an arrangement selector, a
 * hide-adornments toggle and event-display toggles, each wired to a handler that records its
 * checked state and asks MainForm to refresh its documents or graph items. The single instance is
 * created on first access, and its constructor needs MainForm.Instance and
 * SettingsControl.Instance to exist already. Two dictionaries keyed by the Buttons enum are shared
 * by the methods: one maps each key to its ToolStripButton, the other remembers a checked state
 * that survives while a button is disabled. The arrangement combo box refuses the device layout
 * while the cumulative plot type is active, whether the user picks it or the settings change.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CybeNix.GUI.Forms;
using CybeNix.Common;
using CybeNix.GUI.UserControls;
using CybeNix.Configurations;
using System.Drawing;

namespace CybeNix.GUI
{
    public class GraphicsToolStripManager
    {
        #region Singleton

        /// <summary>
        /// Holds the single instance; it stays null until Instance is first read.
        /// </summary>
        private static GraphicsToolStripManager _instance;

        /// <summary>
        /// Creation is deferred to the first read, and that is the moment the constructor reads
        /// MainForm.Instance.GraphToolStrip.
        /// </summary>
        public static GraphicsToolStripManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GraphicsToolStripManager();
                }
                return _instance;
            }

        }

        private GraphicsToolStripManager()
        {
            _toolStrip = MainForm.Instance.GraphToolStrip;

            // The strip must be built first, because the tooltip update below reads the
            // hide-adornments button that _InitializeToolStrip creates. That update also gives the
            // button its first text, since initialization sets none.
            _InitializeToolStrip();
            hideAdornmentsToolStripButton_ChangeToolTipText();
            // Keeps the selected arrangement valid when the plot type changes from the settings
            // control; see Instance_GeneralSettingsChanged.
            SettingsControl.Instance.GeneralSettingsChanged += new SettingsControl.GeneralSettingsChangedEventHandler(Instance_GeneralSettingsChanged);
        }
        #endregion

        #region Fields

        private ToolStrip _toolStrip;
        /// <summary>
        /// Keys for the two dictionaries below; hideAdornments and each of the four event keys map
        /// to one toggle button.
        /// </summary>
        public enum Buttons
        {
            hideAdornments,
            showSpikeEvents,
            showBurstEvents,
            showNetBurstEvents,
            showArtifactEvents
        };

        /// <summary>
        /// Checked state remembered per button. While a button is disabled it holds the state to
        /// restore on re-enable, because the button itself is forced unchecked.
        /// </summary>
        private Dictionary<Buttons, bool> _buttonsCheckedState;
        /// <summary>
        /// Maps each key to its ToolStripButton so the public methods can address buttons by enum
        /// value.
        /// </summary>
        private Dictionary<Buttons, ToolStripButton> _buttons;
        /// <summary>
        /// Last combo index that was not the device layout; it is the target when a disallowed
        /// selection is reverted.
        /// </summary>
        private int _previousSelectedIndex = 0;

        #endregion

        #region ToolStrip items definition
        private ToolStripButton hideAdornmentsToolStripButton;
        private ToolStripLabel grphsArrangementToolstripLabel;
        private ToolStripComboBox graphsArrangementToolStripComboBox;
        private ToolStripSeparator topToolStripSeparator1;
        private ToolStripButton showSpikeEventsToolStripButton;
        private ToolStripButton showBurstEventsToolStripButton;
        private ToolStripButton showNetBurstEventsToolStripButton;
        private ToolStripButton showArtifactEventsToolStripButton;
        #endregion

        internal void Refresh()
        {
        }

        private void _InitializeToolStrip()
        {
            this._toolStrip.Visible = true;

            //
            // hideAdornmentsToolStripButton
            //
            this.hideAdornmentsToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.hideAdornmentsToolStripButton.CheckOnClick = true;
            this.hideAdornmentsToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.hideAdornmentsToolStripButton.Image = global::CybeNix.Properties.Resources.HideAdorn;
            this.hideAdornmentsToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.hideAdornmentsToolStripButton.Name = "hideAdornmentsToolStripButton";
            this.hideAdornmentsToolStripButton.Size = new System.Drawing.Size(23, 22);
            //
            // grphsArrangementToolstripLabel
            //
            this.grphsArrangementToolstripLabel = new System.Windows.Forms.ToolStripLabel();
            this.grphsArrangementToolstripLabel.Name = "grphsArrangementToolstripLabel";
            this.grphsArrangementToolstripLabel.Text = "Arrange Graphs:";
            this.grphsArrangementToolstripLabel.Font = new System.Drawing.Font("Tahoma", 6.25f);
            //
            // graphsArrangementToolStripComboBox
            //
            this.graphsArrangementToolStripComboBox = new System.Windows.Forms.ToolStripComboBox();
            this.graphsArrangementToolStripComboBox.Name = "graphsArrangementToolStripComboBox";
            this.graphsArrangementToolStripComboBox.Font = new System.Drawing.Font("Tahoma", 7.25f);
            this.graphsArrangementToolStripComboBox.ToolTipText = "Display Signals Mode";
            this.graphsArrangementToolStripComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.graphsArrangementToolStripComboBox.Size = new System.Drawing.Size(95, 25);
            // Items are added in enum order for values 0 to 2, so a combo index equals the
            // GraphsArrangements value, and GetGraphArrangement relies on this.
            for (int i = 0; i != 3; ++i) this.graphsArrangementToolStripComboBox.Items.Add(CybeNix.Common.InfoAttribute.GetText((GraphsArrangements)i));
            // Set before the SelectedIndexChanged handler is attached further down, so this
            // initial choice resets no documents.
            this.graphsArrangementToolStripComboBox.SelectedIndex = 1;
            _previousSelectedIndex = 0;
            //
            // topToolStripSeparator1
            //
            this.topToolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.topToolStripSeparator1.Name = "topToolStripSeparator1";
            this.topToolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            //
            // showSpikeEventsToolStripButton
            //
            this.showSpikeEventsToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.showSpikeEventsToolStripButton.CheckOnClick = true;
            this.showSpikeEventsToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.showSpikeEventsToolStripButton.Image = global::CybeNix.Properties.Resources.EvPE;
            this.showSpikeEventsToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.showSpikeEventsToolStripButton.Name = "showSpikeEventsToolStripButton";
            this.showSpikeEventsToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.showSpikeEventsToolStripButton.Text = "Show Spike Events";
            //
            // showBurstEventsToolStripButton
            //
            this.showBurstEventsToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.showBurstEventsToolStripButton.CheckOnClick = true;
            this.showBurstEventsToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.showBurstEventsToolStripButton.Image = global::CybeNix.Properties.Resources.EvPB;
            this.showBurstEventsToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.showBurstEventsToolStripButton.Name = "showBurstEventsToolStripButton";
            this.showBurstEventsToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.showBurstEventsToolStripButton.Text = "Show Burst Events";
            //
            // showNetBurstEventsToolStripButton
            //
            this.showNetBurstEventsToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.showNetBurstEventsToolStripButton.CheckOnClick = true;
            this.showNetBurstEventsToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.showNetBurstEventsToolStripButton.Image = global::CybeNix.Properties.Resources.EvPNB;
            this.showNetBurstEventsToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.showNetBurstEventsToolStripButton.Name = "showNetBurstEventsToolStripButton";
            this.showNetBurstEventsToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.showNetBurstEventsToolStripButton.Text = "Show Network Burst Events";
            //
            // showArtifactEventsToolStripButton
            //
            this.showArtifactEventsToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.showArtifactEventsToolStripButton.CheckOnClick = true;
            this.showArtifactEventsToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.showArtifactEventsToolStripButton.Image = global::CybeNix.Properties.Resources.EvPA;
            this.showArtifactEventsToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.showArtifactEventsToolStripButton.Name = "showArtifactEventsToolStripButton";
            this.showArtifactEventsToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.showArtifactEventsToolStripButton.Text = "Show Artifact Events";

            // Items appear left to right in this order. Six items are placed on the strip here,
            // while all five toggles are registered in the dictionaries below.
            this._toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                grphsArrangementToolstripLabel,
                graphsArrangementToolStripComboBox,
                hideAdornmentsToolStripButton,
                topToolStripSeparator1,                
                showArtifactEventsToolStripButton,
                showSpikeEventsToolStripButton
            });

            // Every toggle starts unchecked, matching the Checked value of the newly created
            // buttons.
            this._buttonsCheckedState = new Dictionary<Buttons, bool>();
            this._buttonsCheckedState[Buttons.hideAdornments] = false;
            this._buttonsCheckedState[Buttons.showSpikeEvents] = false;
            this._buttonsCheckedState[Buttons.showBurstEvents] = false;
            this._buttonsCheckedState[Buttons.showNetBurstEvents] = false;
            this._buttonsCheckedState[Buttons.showArtifactEvents] = false;

            this._buttons = new Dictionary<Buttons, ToolStripButton>();
            this._buttons[Buttons.hideAdornments] = hideAdornmentsToolStripButton;
            this._buttons[Buttons.showSpikeEvents] = showSpikeEventsToolStripButton;
            this._buttons[Buttons.showBurstEvents] = showBurstEventsToolStripButton;
            this._buttons[Buttons.showNetBurstEvents] = showNetBurstEventsToolStripButton;
            this._buttons[Buttons.showArtifactEvents] = showArtifactEventsToolStripButton;

            // Handlers are attached last, so the SelectedIndex assignment above raises no handler
            // during setup.
            this.hideAdornmentsToolStripButton.CheckedChanged += new System.EventHandler(hideAdornmentsToolStripButton_CheckedChanged);
            this.graphsArrangementToolStripComboBox.SelectedIndexChanged += new System.EventHandler(graphsArrangementToolStripComboBox_SelectedIndexChanged);
            this.showSpikeEventsToolStripButton.CheckedChanged += new System.EventHandler(showSpikeEventsToolStripButton_CheckedChanged);
            this.showBurstEventsToolStripButton.CheckedChanged += new System.EventHandler(showBurstEventsToolStripButton_CheckedChanged);
            this.showNetBurstEventsToolStripButton.CheckedChanged += new System.EventHandler(showNetBurstEventsToolStripButton_CheckedChanged);
            this.showArtifactEventsToolStripButton.CheckedChanged += new System.EventHandler(showArtifactEventsToolStripButton_CheckedChanged);
        }

        /// <summary>
        /// Applies each entry through SetButtonEnabledState; buttons not named in the dictionary
        /// keep their current state.
        /// </summary>
        public void SetButtonsEnabledState(Dictionary<Buttons, bool> buttonsEnabledState)
        {
            foreach (Buttons button in buttonsEnabledState.Keys) SetButtonEnabledState(button, buttonsEnabledState[button]);
        }

        /// <summary>
        /// Disabling a button unchecks it but remembers its prior checked state, and enabling it
        /// restores that state. Calls that do not change Enabled return early, so the remembered
        /// state is not overwritten.
        /// </summary>
        public void SetButtonEnabledState(Buttons button, bool enabled)
        {
            bool buttonWasEnabled = this._buttons[button].Enabled;

            if (enabled)
            {
                if (buttonWasEnabled) return;

                this._buttons[button].Enabled = true;
                // When the saved value is true, restoring Checked raises CheckedChanged. The
                // handler then stores it again and tells MainForm to show those graph items.
                this._buttons[button].Checked = this._buttonsCheckedState[button];

                return;
            }

            if (!buttonWasEnabled) return;
            this._buttons[button].Enabled = false;
            // Captured before unchecking, because setting Checked to false raises the
            // CheckedChanged handler, which writes false into _buttonsCheckedState and hides the
            // graph items. The assignment after it puts the captured value back. Example: a
            // checked spike button is disabled; the handler stores false, then true is restored,
            // and a later enable sets Checked to true again.
            bool buttonWasChecked = this._buttons[button].Checked;
            this._buttons[button].Checked = false;
            this._buttonsCheckedState[button] = buttonWasChecked;
        }

        /// <summary>
        /// Returns one entry per requested button. A repeated argument just overwrites the same
        /// key, and no arguments give an empty dictionary.
        /// </summary>
        public Dictionary<Buttons, bool> GetButtonsCheckedState(params Buttons[] buttons)
        {
            Dictionary<Buttons, bool> _buttonState = new Dictionary<Buttons, bool>();

            for (int i = 0; i < buttons.Length; i++)
                _buttonState[buttons[i]] = GetButtonCheckedState(buttons[i]);

            return _buttonState;
        }

        /// <summary>
        /// A disabled button reports false even if a checked state is remembered for it, so callers
        /// see only toggles that are currently in effect.
        /// </summary>
        public bool GetButtonCheckedState(Buttons button)
        {
            if (this._buttons[button].Enabled == false)
                return false;

            return this._buttonsCheckedState[button];
        }

        /// <summary>
        /// The cast is valid because the combo items were added in enum order starting at 0.
        /// </summary>
        public GraphsArrangements GetGraphArrangement()
        {
            return (GraphsArrangements)this.graphsArrangementToolStripComboBox.SelectedIndex;
        }

        /// <summary>
        /// Records the new state, updates the text shown as the tooltip, and has MainForm reset its
        /// documents as it does for a stop.
        /// </summary>
        private void hideAdornmentsToolStripButton_CheckedChanged(object sender, EventArgs e)
        {
            this._buttonsCheckedState[Buttons.hideAdornments] = this.hideAdornmentsToolStripButton.Checked;
            hideAdornmentsToolStripButton_ChangeToolTipText();
            MainForm.Instance.ResetDocumentsForStop();
        }

        /// <summary>
        /// The text names the action a click would take: checked means adornments are hidden, so
        /// the text offers to show them.
        /// </summary>
        private void hideAdornmentsToolStripButton_ChangeToolTipText()
        {
            if (hideAdornmentsToolStripButton.Checked)
                hideAdornmentsToolStripButton.Text = "Show Graphs Adornments";
            else hideAdornmentsToolStripButton.Text = "Hide Graphs Adornments";
        }

        /// <summary>
        /// Reverts a device-layout choice while the plot type is cumulative, and otherwise has
        /// MainForm reset its documents as for a pause. Example: index 0 is selected, the user
        /// picks the device layout under a cumulative plot, and the index goes back to 0.
        /// </summary>
        private void graphsArrangementToolStripComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only indexes that are allowed in every plot type are remembered, so a revert always
            // has a valid target.
            if (graphsArrangementToolStripComboBox.SelectedIndex != (int)GraphsArrangements.DeviceLayout)
                _previousSelectedIndex = graphsArrangementToolStripComboBox.SelectedIndex;

            //CASE SPECIAL : You cannot select the grid Arrangment if the cumulative plot is selected
            if (graphsArrangementToolStripComboBox.SelectedIndex == (int)GraphsArrangements.DeviceLayout && SettingsControl.Instance.PlotType == PlotType.Cumulative)
            {
                // Setting the index raises this handler again with the previous index, and that
                // nested call does the document reset; returning here avoids a second reset.
                graphsArrangementToolStripComboBox.SelectedIndex = _previousSelectedIndex;
                return;
            }

            MainForm.Instance.ResetDocumentsForPause();
        }

        /// <summary>
        /// Each event toggle mirrors its Checked value into _buttonsCheckedState and forwards it to
        /// MainForm for the matching graph item type; the three handlers below follow the same
        /// pattern.
        /// </summary>
        private void showSpikeEventsToolStripButton_CheckedChanged(object sender, EventArgs e)
        {
            this._buttonsCheckedState[Buttons.showSpikeEvents] = this.showSpikeEventsToolStripButton.Checked;
            MainForm.Instance.SetGraphItemsChecked(GraphItemTypes.SpikeEvents, this.showSpikeEventsToolStripButton.Checked);
        }

        private void showBurstEventsToolStripButton_CheckedChanged(object sender, EventArgs e)
        {
            this._buttonsCheckedState[Buttons.showBurstEvents] = this.showBurstEventsToolStripButton.Checked;
            MainForm.Instance.SetGraphItemsChecked(GraphItemTypes.BurstEvents, this.showBurstEventsToolStripButton.Checked);
        }

        private void showNetBurstEventsToolStripButton_CheckedChanged(object sender, EventArgs e)
        {
            this._buttonsCheckedState[Buttons.showNetBurstEvents] = this.showNetBurstEventsToolStripButton.Checked;
            MainForm.Instance.SetGraphItemsChecked(GraphItemTypes.NetBurstEvents, this.showNetBurstEventsToolStripButton.Checked);
        }

        private void showArtifactEventsToolStripButton_CheckedChanged(object sender, EventArgs e)
        {
            this._buttonsCheckedState[Buttons.showArtifactEvents] = this.showArtifactEventsToolStripButton.Checked;
            MainForm.Instance.SetGraphItemsChecked(GraphItemTypes.ArtifactEvents, this.showArtifactEventsToolStripButton.Checked);
        }

        /// <summary>
        /// Runs when the general settings change. If the new plot type is cumulative while the
        /// device layout is selected, the selection moves to index 0, which raises the selection
        /// handler and resets the documents.
        /// </summary>
        private void Instance_GeneralSettingsChanged(object sender, SettingsControl.GeneralSettingsChangedEventArgs args)
        {
            PlotType plotType = args.GenAnalysisSettings.plotType;
            while (plotType == PlotType.Cumulative && graphsArrangementToolStripComboBox.SelectedIndex == (int)GraphsArrangements.DeviceLayout)
                graphsArrangementToolStripComboBox.SelectedIndex = 0;
        }
    }
}
