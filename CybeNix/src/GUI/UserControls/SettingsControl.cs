using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using TD.SandDock;
using CybeNix.Common;
using CybeNix.Configurations;
using System.Drawing;
using System.Linq;

namespace CybeNix.GUI.UserControls
{
    public partial class SettingsControl : System.Windows.Forms.UserControl
    {
        #region Events

        [Category("Action")]
        [Description("Occurs whenever some settings have been changed and the update of the linked tab page is required.")]
        [Browsable(true)]        
        public event SettingsChangedEventHandler SettingsChanged;
        public delegate void SettingsChangedEventHandler(object sender, SettingsChangedEventArgs e);

        /// <summary>
        /// EventArgs class contain the new settings.
        /// </summary>
        public class SettingsChangedEventArgs
        {
            private AnalysisSettingsBase analysisSettingsBase;
            public AnalysisSettingsBase AnalysisSettingsBase
            {
                get { return analysisSettingsBase; }
            }

            public SettingsChangedEventArgs(AnalysisSettingsBase analysisSettingsBase)
            {
                this.analysisSettingsBase = analysisSettingsBase;
            }
        }
        /// <summary>
        /// Occurs whenever general settings have changed.
        /// </summary>
        [Description("Occurs whenever general settings have changed.")]
        [Category("Action")]
        [Browsable(true)]
        public event GeneralSettingsChangedEventHandler GeneralSettingsChanged;
        public delegate void GeneralSettingsChangedEventHandler(object sender, GeneralSettingsChangedEventArgs e);

        public class GeneralSettingsChangedEventArgs
        {
            private GenAnalysisSettings genAnalysisSettings;
            public GenAnalysisSettings GenAnalysisSettings
            {
                get { return genAnalysisSettings; }
            }

            public GeneralSettingsChangedEventArgs(GenAnalysisSettings genAnalysisSettings)
            {
                this.genAnalysisSettings = genAnalysisSettings;
            }
        }
        /// <summary>
        /// Occurs whenever some action has been requested and it do not require the complete update of a tab page.
        /// </summary>
        [Category("Action")]
        [Browsable(true)]
        [Description("Occurs whenever some action has been requested and it do not require the complete update of a tab page.")]
        public event ActionRequiredEventHandler ActionRequired;
        public delegate void ActionRequiredEventHandler(object sender, ActionRequiredEventArgs e);

        public enum Actions
        {            
            psaStoreReferenceArtifacts,
            psaClearReferenceArtifacts,
            changeYAxisMaxValue,
            generateNetBurstStatisticsGraphs
        }

        /// <summary>
        /// EventArgs class contain the window, the requested action, the analysis page and its parameters.
        /// </summary>
        public class ActionRequiredEventArgs
        {
            #region Fields

            private AnalysisPage analysisPage;
            private WindowTypes windowType;
            private Actions action;
            private object[] parameters;

            #endregion

            #region Properties

            internal WindowTypes WindowType
            {
                get { return windowType; }
                private set { windowType = value; }
            }

            internal Actions Action
            {
                get { return action; }
                private set { action = value; }
            }

            /// <summary>
            /// With the two-argument constructor, analysisPage keeps the enum's default value.
            /// </summary>
            internal bool HasAnalysisPage
            {
                get { return analysisPage != AnalysisPage.None; }
            }

            internal AnalysisPage AnalysisPage
            {
                get { return analysisPage; }
            }

            internal object[] Parameters
            {
                get { return parameters; }
                private set { parameters = value;}
            }
 
            #endregion

            internal ActionRequiredEventArgs(WindowTypes window, Actions action)
            {
                this.WindowType = window;
                this.Action = action;
            }

             internal ActionRequiredEventArgs(WindowTypes window, Actions action, AnalysisPage analysisPage)
                : this(window, action)
            {
                this.analysisPage = analysisPage;
            }

             internal ActionRequiredEventArgs(WindowTypes window, Actions action, AnalysisPage analysisPage, object[] parameters)
                 : this(window, action)
             {
                 this.analysisPage = analysisPage;
                 Parameters = parameters;
             }
        }

        #endregion

        /// <summary>
        /// Singleton instance.
        /// </summary>
        protected static SettingsControl singleInstance = null;

        /// <summary>
        /// The panel currently visible.
        /// </summary>
        private UserControl currentPanel;

        /// <summary>
        /// Instance of the singleton pattern.
        /// </summary>
        public static SettingsControl Instance
        {
            get
            {
                // The instance is created lazily on first access and reused from then on.
                if (singleInstance == null)                
                    singleInstance = new SettingsControl();
                
                return singleInstance;
            }
        }

        /// <summary>
        /// The selected plot type. If no tab is created return the default value.
        /// </summary>
        public PlotType PlotType
        {
            get 
            {
                // The combo box reads as disabled whenever its tool strip is disabled, which is
                // the case at start-up and on any page not listed for UpperToolStrip. The cast
                // relies on item i being (PlotType)i, as LoadPlotTypes builds them.
                if(!plotTypeToolStripComboBox.Enabled)
                    return PlotType.none;
                else
                    return (PlotType)plotTypeToolStripComboBox.SelectedIndex;
            }           
        }

        /// <summary>
        /// True if the settings are linked amons all experiments.
        /// </summary>
        public bool LinkSettings { get { return linkSettingsToolStripButton.Checked; } }

        /// <summary>
        /// The first page in each list is the one FindAnalysisPage reports. The lists also decide
        /// which pages show or enable each component.
        /// </summary>
        [SettingsControlComponents(new AnalysisPage[] { AnalysisPage.RasterTabPage, AnalysisPage.AfrTabPage, AnalysisPage.IsiTabPage }) ]
        public ToolStrip UpperToolStrip { get { return upperToolStrip; } }
        [SettingsControlComponents(new AnalysisPage[] { AnalysisPage.RecorderPage, AnalysisPage.ReplayViewRawTabPage })]
        public RrdPanel RrdPanel { get { return rrdPanel; } }
        [SettingsControlComponents(new AnalysisPage[] { AnalysisPage.SpikeStatisticsTabPage })]
        public SstPanel SstPanel { get { return sstPanel; } }
        [SettingsControlComponents(new AnalysisPage[] { AnalysisPage.RasterTabPage })]
        public RasPanel RasPanel { get { return rasPanel; } }
        [SettingsControlComponents(new AnalysisPage[] { AnalysisPage.AfrTabPage })]
        public AfrPanel FraPanel { get { return fraPanel; } }
        [SettingsControlComponents(new AnalysisPage[] { AnalysisPage.IsiTabPage })]
        public IsiPanel IsiPanel { get { return isiPanel; } }

        private SettingsControl()
        {
            InitializeComponent();
            // This is assigned before loading, so any access to Instance during loading returns
            // this object instead of constructing a second one.
            singleInstance = this;

            if (!DesignMode)
                LoadUserSettings();
        }

        /// <summary>
        /// Load the user settings regarding all the tab pages.
        /// </summary>
        private void LoadUserSettings()
        {
            // Any failure while loading resets the user settings to their defaults and loads once
            // more. A second failure propagates out of the constructor.
            try
            {
                LoadSettings();
            }
            catch (System.Exception)
            {
                UserSettings.Instance.LoadDefault();

                LoadSettings();
            }
        }
 
        /// <summary>
        /// Load the settings on the components.
        /// </summary>
        private void LoadSettings()
        {
            LoadPlotTypes();
            rrdPanel.Initialize();
            sstPanel.Initialize();
            rasPanel.Initialize();
            fraPanel.Initialize();
            isiPanel.Initialize();                
        }

        /// <summary>
        /// Raises the event for the changed general settings.
        /// </summary>
        private void OnGeneralSettingsChanged()
        {
            if (GeneralSettingsChanged != null)
                GeneralSettingsChanged(this, new GeneralSettingsChangedEventArgs(UserSettings.Instance.genAnalysisSettings));
        }

        /// <summary>
        /// Raises the check on page settings and raise an event if a new parameter value has been set.
        /// </summary>
        public void OnSettingsChanged(object sender, AnalysisSettingsBase analysisSettingsBase)
        {            
            // This is raised only when at least one handler is attached.
            if (SettingsChanged != null)
                SettingsChanged(this, new SettingsChangedEventArgs(analysisSettingsBase));
        }

        /// <summary>
        /// Given the sender of an event returns the relative analysis page.
        /// </summary>
        internal AnalysisPage FindAnalysisPage(object e)
        {
            string name = "";

            if (e is Control)
                name = ((Control)e).Parent.Name;
            else if (e is ToolStripControlHost)
                name = ((ToolStripControlHost)e).Owner.Name;
 
            // The sender's parent (or, for a hosted tool strip item, its owning ToolStrip) must be
            // named after a property of this class once its first letter is upper-cased, and that
            // property must carry SettingsControlComponentsAttribute. Otherwise prop or the
            // attribute is null and the next lines throw. For example, "upperToolStrip" resolves
            // to UpperToolStrip.
            var prop = this.GetType().GetProperty(Common.Utilities.FirstCharToUpper(name));
            var attributes = (SettingsControlComponentsAttribute)Attribute.GetCustomAttribute(prop, typeof(SettingsControlComponentsAttribute));
            // Only the first listed page is returned, so a sender in upperToolStrip always maps to
            // RasterTabPage, even while the Afr or Isi page is active.
            return attributes.AnalysesPages[0];            
        }

        /// <summary>
        /// Return the current settings visible.
        /// </summary>
        private AnalysisSettingsBase GetCurrentSettings()
        {
            // This returns null when no panel has been shown yet, and listeners then receive null
            // settings.
            RrdPanel rrdPanel = (currentPanel as RrdPanel);
            if (rrdPanel != null) return ((RrdPanel)currentPanel).RrdSettings;

            SstPanel sstPanel = (currentPanel as SstPanel);
            if (sstPanel != null) return ((SstPanel)currentPanel).SstSettings;

            if (currentPanel is RasPanel) return ((RasPanel)currentPanel).RasSettings;
            if (currentPanel is AfrPanel) return ((AfrPanel)currentPanel).FraSettings;
            if (currentPanel is IsiPanel) return ((IsiPanel)currentPanel).IsiSettings;

            return null;
        }

        /// <summary>
        /// Reads the user settings under the selected window and set them visible.
        /// </summary>
        public void ChangeSettings(AnalysisPage analysisTabPage, AnalysisSettingsBase analysisSettingsBase)
        {
            // Panels are switched first so the target panel is already visible. A null
            // analysisSettingsBase only switches panels.
            ChangeSettings(analysisTabPage);

            if (analysisSettingsBase == null)
                return;

            // RecorderPage has no case, so its panel is shown without loading values. A settings
            // object of the wrong type for the page throws InvalidCastException.
            switch (analysisTabPage)
            {
                case AnalysisPage.ReplayViewRawTabPage:
                    rrdPanel.LoadValues((RrdSettings)analysisSettingsBase);
                    break;
                case AnalysisPage.SpikeStatisticsTabPage:
                    sstPanel.LoadValues((SstSettings)analysisSettingsBase);
                    break;
                case AnalysisPage.RasterTabPage:
                    rasPanel.LoadValues((RasSettings)analysisSettingsBase);
                    break;
                case AnalysisPage.AfrTabPage:
                    fraPanel.LoadValues((FraSettings)analysisSettingsBase);
                    break;
                case AnalysisPage.IsiTabPage:
                    isiPanel.LoadValues((IsiSettings)analysisSettingsBase);
                    break;
            }            
        }

        /// <summary>
        /// Shows only the page relative to the current active window.
        /// </summary>
        public void ChangeSettings(AnalysisPage analysisTabPage)
        {
            //Cambia le impostazioni visibili.
            Control[] subWindows = new Control[Controls.Count];
            this.Controls.CopyTo(subWindows, 0);
            foreach (Control crt in subWindows)
            {
                // Child controls are paired with their properties by name, so renaming a designer
                // field without renaming its property silently drops it from switching.
                // lowerToolStrip has no matching property, so it is never touched and the link
                // button stays usable on every page.
                PropertyInfo property = this.GetType().GetProperty(Common.Utilities.FirstCharToUpper(crt.Name));

                if (property != null)
                {
                    var attributes = (SettingsControlComponentsAttribute)Attribute.GetCustomAttribute(property, typeof(SettingsControlComponentsAttribute));
                    if (crt is ToolStrip)
                    {
                        // Tool strips are enabled or disabled rather than hidden, so the layout
                        // under them does not shift.
                        crt.Enabled = attributes.AnalysesPages.Contains(analysisTabPage);
                    }
                    else if (crt is UserControl)
                    {
                        crt.Visible = attributes.AnalysesPages.Contains(analysisTabPage);
                        
                        // If no panel lists the page, currentPanel keeps the previously shown
                        // panel.
                        if(crt.Visible)
                            currentPanel = (UserControl)crt;

                        // Every panel is moved under the upper tool strip and stretched to the
                        // control's width, hidden or not. With the designer layout its Bottom is
                        // 25, so panels start at y = 25.
                        crt.Location = new Point(0, upperToolStrip.Bottom);
                        crt.Size = new Size(this.Width, crt.Height);
                        if (attributes.AnalysesPages.Contains(analysisTabPage))
                            this.Height = crt.Height + 26;
                    }
                }
            }

            //Se il collegamento delle impostazioni è attivo esegue l'update per tutte le schede.
            if (linkSettingsToolStripButton.Checked)            
                OnSettingsChanged(linkSettingsToolStripButton, GetCurrentSettings());
        }

        /// <summary>
        /// Enable/Disable the components of the settings control.
        /// </summary>               
        public void SetEnableStateForComponents(string[] componentsName, bool[] enabled)
        {
            int length = componentsName.Length;
            int length2 = enabled.Length;

            // The arrays are paired by index, and a length mismatch throws before any component
            // changes.
            if (length != length2)
                throw new ArgumentException("array dimension must agree.");

            for (int i = 0; i < componentsName.Length; ++i)            
                SetEnableStateForComponent(componentsName[i], enabled[i]);                        
        }

        /// <summary>
        /// Enable/Disable the components of the settings control.
        /// </summary>
        /// <param name="componentName">Name of the component to enable/disable.</param>        
        public void SetEnableStateForComponent(string componentName, bool enabled)
        {
            //It is recursive.
            SearchControlAndSetState(this, componentName, enabled);
        }

        /// <summary>
        /// It searches a control recursively and change its state.
        /// </summary>        
        private void SearchControlAndSetState(Control mainControl, string searchedControlName, bool enabled)
        {
            foreach (Control crt in mainControl.Controls)
            {                
                //Check if it is a ToolStrip.
                if (crt is ToolStrip)
                {
                    ToolStrip ts = (ToolStrip)crt;
                    // Only a tool strip's top-level items are matched by name. The ToolStrip
                    // itself is never matched.
                    for (int k = 0; k < ts.Items.Count; ++k)
                    {
                        if (ts.Items[k].Name == searchedControlName)
                        {
                            //Change the component state.
                            ts.Items[k].Enabled = enabled;

                            // This leaves only the item loop; the other children of mainControl
                            // are still scanned.
                            break;
                        }                       
                    }
                }
                else if (crt.Controls != null && crt.Controls.Count > 0)
                {   
                    //If not, it is a control that contains other controls, so it searches recursively
                    //in all the contained controls.
                    SearchControlAndSetState(crt, searchedControlName, enabled);
                }
                else                   
                {
                    //Check if it is the searched control.
                    if (crt.Name == searchedControlName)
                    {
                        //In this case, change the state and exit from the recursion.
                        crt.Enabled = enabled;
                        // This ends the scan at this level only, and enclosing levels continue
                        // with their remaining children. An unknown name changes nothing.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the context menu of the visible panel.
        /// </summary>
        internal void ShowContextMenu(DockControl parent, Point position)
        {
            // No menu is shown for the Rrd panel or for the Ras, Afr and Isi panels. The Sst panel
            // must have a ContextMenuStrip assigned.
            if (rrdPanel.Visible)
                return;
            else if (sstPanel.Visible)
                sstPanel.ContextMenuStrip.Show(parent, position);
        }

        /// <summary>
        /// Fills the plot type combobox with values and call the SelectedIndexChanged method.        
        /// </summary>
        private void LoadPlotTypes()
        {
            if (plotTypeToolStripComboBox.Items.Count == 0)
            {
                // This adds one item per enum value below none, so none must stay last and
                // the values must run contiguously from 0. The Count guard keeps the retry in
                // LoadUserSettings from adding the items twice.
                for (int i = 0; i < (int)PlotType.none; i++)                            
                    plotTypeToolStripComboBox.Items.Add(InfoAttribute.GetText((PlotType)i));

                // Setting SelectedIndex raises SelectedIndexChanged, which writes plotType back
                // and raises GeneralSettingsChanged. A stored value outside the item range throws,
                // and LoadUserSettings catches that.
                plotTypeToolStripComboBox.SelectedIndex = (int)UserSettings.Instance.genAnalysisSettings.plotType;
            }
        }

        private void plotTypeToolStripComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            UserSettings.Instance.genAnalysisSettings.plotType = (PlotType)plotTypeToolStripComboBox.SelectedIndex;
            OnGeneralSettingsChanged();
        }

        private void linkSettingsToolStripButton_CheckedChanged(object sender, EventArgs e)
        {
            if (linkSettingsToolStripButton.Checked)
            {
                // Only checking the button pushes the current settings. Unchecking raises nothing.
                OnSettingsChanged(sender, GetCurrentSettings());
            }
        }

        private void SettingsControl_SizeChanged(object sender, EventArgs e)
        {
            // Only the Rrd and Sst panels follow width changes. The others are re-stretched on the
            // next ChangeSettings.
            if (rrdPanel.Visible)
                rrdPanel.Size = new Size(this.Width, rrdPanel.Height);

            if (sstPanel.Visible)
                sstPanel.Size = new Size(this.Width, sstPanel.Height);
        }
    }
}
