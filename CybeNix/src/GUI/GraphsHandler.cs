using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using CybeNix.Diagnostic;
using ZedGraph;
using CybeNix.Common;
using static CybeNix.Common.Utilities;
using CybeNix.DataStorage;
using CybeNix.Configurations;
using CybeNix.DataProcessing;

namespace CybeNix.GUI
{
    /// <summary>
    /// The GraphsHnadler  
    /// </summary>
    public class GraphsHandler
    {
        /// <summary>
        /// One GraphData is kept per parent control, each tied to one analysis page. _control is
        /// the current one, used by every overload that takes no page or control.
        /// </summary>
        private Control _control;
        private Dictionary<Control, GraphData> _graphsData;
        private double _samplingRate = 0;
        private MeaResults _meaResults;
        private AxisConfiguration _axesConfig;
        /// <summary>
        /// Holds the selected tab as an AnalysisPage. It decides the Y label conversion and which
        /// markers follow zoom.
        /// </summary>
        private AnalysisPage _tabPageIndex;
        private GraphsArrangements _graphsArrangement;
        private bool _hideAdornments;
        private ChLabelingConventions _chLabelingConvention;
        private MeaFamily _meaFamily;
        private double _conversionFactor;

        private bool _recRepMode = false;

        /// <summary>
        /// Returns true if the graphs handler is initialized using the parameterised constructor
        /// </summary>
        public bool IsInitialized
        {
            // True once BuildGraphs or AddGraphs has targeted a control whose graphs still exist.
            // False after switching to a tab without graphs, or after that control's graphs are
            // all removed.
            get { return _control != null && _graphsData.ContainsKey(_control); }
        }

        /// <summary>
        /// Set the sampling rate of the loaded temporal file
        /// </summary>
        public double SamplingRate
        {
            // The frame-to-unit factor depends on both the sampling rate and the X unit, so both
            // setters recompute it. The axis configuration must already be set, since its unit is
            // read here.
            set
            {
                _samplingRate = value;
                _conversionFactor = Converters.GetConversionFactor(TimeUnitMeasures.Frames, _axesConfig.XAxisUnitMeasure, _samplingRate);
            }
        }

        /// <summary>
        /// Set the MeaResults object which is generated after the complete analysis of the respective .bwr is run.
        /// </summary>
        public MeaResults MeaResults
        {
            set
            {
                _meaResults = value;
            }
        }

        /// <summary>
        /// Set the graphs axes configuration
        /// </summary>
        public AxisConfiguration AxisConfiguration
        {
            set
            {
                _axesConfig = value;
                _conversionFactor = Converters.GetConversionFactor(TimeUnitMeasures.Frames, _axesConfig.XAxisUnitMeasure, _samplingRate);
            }
        }

        /// <summary>
        /// Within this class, only PlotSpikeEvents reads it.
        /// </summary>
        public bool RecRepMode
        {
            get { return _recRepMode; }
            set { _recRepMode = value; }
        }


        /// <summary>
        /// Gets the ZedGraphControl associated with the specified 'linkedObj' parameter.
        /// </summary>
        /// <param name="linkedObj">Linked object associated with the graph</param>
        public ZedGraphControl this[object linkedObj]
        {
            // Looks only in the current page, and throws if the current control is null or has no
            // graphs.
            get { return _graphsData[_control][linkedObj]; }
        }

        /// <summary>
        /// Gets the linked object associated with the specified ZedGraphControl.
        /// </summary>
        /// <param name="zgc">ZedGraphControl of the graph the user is interested in</param>
        public object this[ZedGraphControl zgc]
        {
            get { return _graphsData[_control][zgc]; }
        }

        /// <summary>
        /// The parameterised and, in effect, the only constructor of this class.
        /// </summary>
        /// <param name="meaResults">MeaResult object generated after the analysis of temporal file</param>
        /// <param name="axisConfig">AxisConfiguration structure determining the unity measure of the X and Y axes of the graphs</param>
        /// <param name="samplingRate">Sampling rate of the temporal file being analysed</param>
        /// <param name="analysisPage">Current Analysis Page of Cybenix</param>
        /// <param name="graphsArrangement">Structure defining the arrangement of the graphs inside the analysis page</param>
        /// <param name="hideAdornments">Specifies if the graphs adornments should be shown</param>
        /// <param name="channelLabelingConvention">The channel labeling convention (e.g. 0,1,2, 11,12,13)</param>
        public GraphsHandler(MeaResults meaResults, AxisConfiguration axisConfig, double samplingRate,
                             AnalysisPage analysisPage, GraphsArrangements graphsArrangement, bool hideAdornments,
                             ChLabelingConventions channelLabelingConvention, MeaFamily meaFamily)
        {
            // The constructor creates no graphs, so _control stays null and IsInitialized false
            // until BuildGraphs runs.
            _graphsData = new Dictionary<Control, GraphData>();
            _samplingRate = samplingRate;
            _meaResults = meaResults;
            _axesConfig = axisConfig;
            _tabPageIndex = analysisPage;
            _conversionFactor = Converters.GetConversionFactor(TimeUnitMeasures.Frames, axisConfig.XAxisUnitMeasure, samplingRate);
            _graphsArrangement = graphsArrangement;
            _hideAdornments = hideAdornments;
            _chLabelingConvention = channelLabelingConvention;
            _meaFamily = meaFamily;
        }

        #region Methods - Add Graphs, Remove Graphs and Dispose All

        /// <summary>
        /// Add Graph(s) to the specified control. All graphs previously created will be removed.
        /// The graphs assets must be in the same order as the linked objects.
        /// As a caveat, all graph assets must use the 'LoadDefaultParams()' method.
        /// </summary>
        /// <param name="control">Control(Panel) where the ZedGraphs will be parented</param>
        /// <param name="analysisPage">Analysis Page Corresponding to the control</param>
        /// <param name="noOfGraphs">Number of ZedGraphs to create</param>
        /// <param name="linkedObjs">Object linked to the graph (e.g. artifacts, bursts, spike events) </param>
        /// <param name="graphAssets">Desired Graph Assets of each Graph</param>
        public void BuildGraphs(Control control, AnalysisPage analysisPage, int noOfGraphs, object[] linkedObjs, params GraphAssets[] graphAssets)
        {
            // _control is switched first, so after this call the parameterless overloads and the
            // indexers refer to this control.
            _control = control;
            if (_graphsData.ContainsKey(control))
            {
                // The old graphs are disposed, and every child of the control is removed, not only
                // the graphs.
                _graphsData[control].DisposeAll();
                control.Controls.Clear();
            }

            GraphData graphData = new GraphData(_meaFamily, _chLabelingConvention, analysisPage, noOfGraphs, linkedObjs, graphAssets);
            // Each control maps to exactly one GraphData, so a second BuildGraphs replaces the
            // first.
            _graphsData[control] = graphData;

            control.Controls.AddRange(graphData.Graphs);
            HandleGraphsVisibility(control);
        }

        /// <summary>
        /// Add Graph(s) to the specified control. The new graphs will be associated with the new
        /// linked objects and are created after the initially created graphs. 
        /// The graphs assets must be in the same order as the linked objects.
        /// As a caveat, all graph assets must use the 'LoadDefaultParams()' method.
        /// </summary>
        /// <param name="control">Control(Panel) where the ZedGraphs will be parented</param>
        /// <param name="noOfGraphs">Number of ZedGraphs to be created</param>
        /// <param name="newLinkedObjs">Objects linked to the new graphs (e.g. artifacts, spike events) </param>
        /// <param name="graphAssets">Desired Graph Assets of each new Graph</param>
        public void AddGraphs(Control control, int noOfGraphs, object[] newLinkedObjs, params GraphAssets[] graphAssets)
        {
            // AddGraphs only extends an existing set, so BuildGraphs must have run for this
            // control.
            if (!_graphsData.ContainsKey(control)) 
                throw new ArgumentException("No graphs are already owned by the specified control.");

            GraphData graphData = _graphsData[control];

            _control = control;
            graphData.AddGraphsData(noOfGraphs, newLinkedObjs, graphAssets);

            // The loop runs over newLinkedObjs, not noOfGraphs, and finds each new graph through
            // its linked object. The two counts must therefore match.
            for (int i = 0; i < newLinkedObjs.Length; i++)
                control.Controls.Add(graphData[newLinkedObjs[i]]);

            HandleGraphsVisibility(control);
        }

        /// <summary>
        /// Remove Graph(s) from the specified control and also dispose them. Can be ussed to remove single or multiple graphs.
        /// </summary>
        /// <param name="control">Control(Panel) where the ZedGraph are parented</param>
        /// <param name="linkedObjs">Objects that are associated with the graphs that will be destroyed</param>
        public void RemoveGraphs(Control control, object[] linkedObjs)
        {
            if (_graphsData.ContainsKey(control))
            {
                GraphData graphData = _graphsData[control];

                _control = control;

                // Graphs are found through their linked objects, so they are detached from the
                // control while graphData still maps them. RemoveGraphsData runs only afterwards.
                for (int i = 0; i < linkedObjs.Length; i++)
                    control.Controls.Remove(graphData[linkedObjs[i]]);

                graphData.RemoveGraphsData(linkedObjs);

                // this means that all graphs for the specified control were removed
                if (graphData.IsEmpty)
                    _graphsData.Remove(control);
                else
                    HandleGraphsVisibility(control);
            }
        }

        /// <summary>
        /// Dispose all ZedGraphs associated with the specified control.
        /// </summary>
        /// <param name="control"></param>
        public void DisposeAll(Control control)
        {
            if (_graphsData.ContainsKey(control))
            {
                GraphData graphData = _graphsData[control];

                _control = control;

                // Graphs are detached from the parent before they are disposed.
                for (int i = 0; i < graphData.Graphs.Length; i++)
                    control.Controls.Remove(graphData.Graphs[i]);

                graphData.DisposeAll();

                _graphsData.Remove(control);
            }
        }

        /// <summary>
        /// Dispose all ZedGraphs on all controls. Used when exiting CybeNix.
        /// </summary>
        public void DisposeAll()
        {
            // The keys are copied first because DisposeAll(control) removes entries, and a
            // Dictionary cannot be changed while it is being enumerated.
            Control[] controlsToDispose = _graphsData.Keys.ToArray();

            for (int i = 0; i < controlsToDispose.Length; i++)
                DisposeAll(controlsToDispose[i]);
        }

        #endregion

        #region Method - Get Number of Graphs, Graphs and Linked Objects

        private int ReturnNGraphs(Control control)
        {
            // A page without graphs gives 0 here, whereas GetGraphs throws for it.
            if (control == null || !_graphsData.ContainsKey(control)) return 0;
            return _graphsData[control].NGraphs;
        }

        /// <summary>
        /// Get number of ZedGraphControls that the GraphsHandler object knows about in the specified analysis page.
        /// </summary>
        public int NumberOfGraphs(AnalysisPage analysisPage)
        {
            return ReturnNGraphs(GetControl(analysisPage));
        }

        /// <summary>
        /// Get number of ZedGraphControls that the GraphsHandler object knows about in the current analysis page.
        /// </summary>
        public int NumberOfGraphs()
        {
            return ReturnNGraphs(_control);
        }

        /// <summary>
        /// There is no guard here: a control without graphs throws KeyNotFoundException, and a null
        /// one throws ArgumentNullException.
        /// </summary>
        private ZedGraphControl[] ReturnGraphs(Control control)
        {
            return _graphsData[control].Graphs;
        }

        /// <summary>
        /// Get an array of all the ZedGraphControls that the GraphsHandler object knows about in the specified analysis page.
        /// </summary>
        public ZedGraphControl[] GetGraphs(AnalysisPage analysisPage)
        {
            return ReturnGraphs(GetControl(analysisPage));
        }

        /// <summary>
        /// Get an array of all the ZedGraphControls that the GraphsHandler object knows about in the current analysis page.
        /// </summary>
        public ZedGraphControl[] GetGraphs()
        {
            return ReturnGraphs(_control);
        }

        private object[] ReturnLinkedObjs(Control control)
        {
            // A null control or a page without graphs gives an empty array, never null.
            if (control == null || !_graphsData.ContainsKey(control))
                return new object[] { };
            return _graphsData[control].LinkedObjs;
        }

        /// <summary>
        /// Returns an array of the objects linked to the ZedGraphControls in the specified analysis page.
        /// </summary>
        public object[] GetLinkedObjs(AnalysisPage analysisPage)
        {

            return ReturnLinkedObjs(GetControl(analysisPage));
        }

        /// <summary>
        /// Returns an array of the objects linked to the ZedGraphControls in the current analysis page.
        /// </summary>
        public object[] GetLinkedObjs()
        {
            return ReturnLinkedObjs(_control);
        }

        #endregion

        #region Method - Add, Get/Set Filter Lists and GraphAssets

        /// <summary>
        /// Adds a filter list to the specified ZedGraphContrlol located in the specified analysis page.
        /// </summary>
        /// <param name="analysisPage">Analysis Page that holds the specified ZedGraphControl</param>
        /// <param name="filtList">Filtered point list object with the line points</param>
        /// <param name="zgc">ZedGraphControl to hold the filter list (line) points</param>
        public void AddFiltLists(AnalysisPage analysisPage, FilteredPeakDetectedPointList[] filtList, ZedGraphControl[] zgc)
        {
            // The arrays are paired by index, so filtList[i] goes to zgc[i].
            if (filtList.Length != zgc.Length)
                throw new ArgumentException("The array length missmatch.");

            for (int i = 0; i < zgc.Length; i++)
                AddFiltList(GetControl(analysisPage), filtList[i], zgc[i]);
        }

        /// <summary>
        /// Adds a filter list to the specified ZedGraphContrlol located in the specified analysis page.
        /// </summary>
        /// <param name="filtList">Filtered point list object with the line points</param>
        /// <param name="zgc">ZedGraphControl to hold the filter list (line) points</param>
        public void AddFiltLists(FilteredPeakDetectedPointList[] filtList, ZedGraphControl[] zgc)
        {
            if (filtList.Length != zgc.Length)
                throw new ArgumentException("The array length missmatch.");

            for (int i = 0; i < zgc.Length; i++)
                AddFiltList(_control, filtList[i], zgc[i]);
        }

        /// <summary>
        /// Adds a filter list to the specified ZedGraphContrlol located in the specified analysis page.
        /// </summary>
        /// <param name="analisysPage">Analysis Page that holds the specified ZedGraphControl</param>
        /// <param name="filtList">Filtered point list object with the line points</param>
        /// <param name="zgc">ZedGraphControl to hold the filter list (line) points</param>
        public void AddFiltList(AnalysisPage analisysPage, FilteredPeakDetectedPointList filtList, ZedGraphControl zgc)
        {
            AddFiltList(GetControl(analisysPage), filtList, zgc);
        }

        /// <summary>
        /// Adds a filter list to the specified ZedGraphContrlol located in the current analysis page.
        /// </summary>
        /// <param name="filtList">Filtered point list object with the line points</param>
        /// <param name="zgc">ZedGraphControl to hold the filter list (line) points</param>
        public void AddFiltList(FilteredPeakDetectedPointList filtList, ZedGraphControl zgc)
        {
            AddFiltList(_control, filtList, zgc);
        }

        /// <summary>
        /// A graph that is not on the control, or a control without graphs, is ignored without
        /// error. A list already set for the graph is replaced.
        /// </summary>
        private void AddFiltList(Control control, FilteredPeakDetectedPointList filtList, ZedGraphControl zgc)
        {
            if (_graphsData.ContainsKey(control))
            {
                GraphData graphsData = _graphsData[control];
                int index = graphsData.IndexOf(zgc);

                if (index != -1)
                    graphsData.FiltList[index] = filtList;
            }
        }

        /// <summary>
        /// Retrieves to filter list object of the specified ZedGraphControlol located in the specified analysis page.
        /// </summary>
        /// <param name="analysisPage">Analysis Page that holds the specified ZedGraphControl</param>
        /// <param name="zgc">ZedGraphControl that holds the filter list will be returned</param>
        /// <returns>FilteredPeakDetectedPointList if found. Null otherwise.</returns>
        public FilteredPeakDetectedPointList GetFiltList(AnalysisPage analysisPage, ZedGraphControl zgc)
        {
            return GetFiltList(GetControl(analysisPage), zgc);
        }

        /// <summary>
        /// Retrieves to filter list object of the specified ZedGraphControlol located in the current analysis page.
        /// </summary>
        /// <param name="zgc">ZedGraphControl that holds the filter list will be returned</param>
        /// <returns>FilteredPeakDetectedPointList if found. Null otherwise.</returns>
        public FilteredPeakDetectedPointList GetFiltList(ZedGraphControl zgc)
        {
            return GetFiltList(_control, zgc);
        }

        private FilteredPeakDetectedPointList GetFiltList(Control control, ZedGraphControl zgc)
        {
            if (_graphsData.ContainsKey(control))
            {
                GraphData graphData = _graphsData[control];
                int index = graphData.IndexOf(zgc);

                if (index != -1)
                    return graphData.FiltList[index];
            }
            return null;
        }


        /// <summary>
        /// Adds an array of graph assets to their respective ZedGraphControl located in the specified analysis page.
        /// </summary>
        /// <param name="analysisPage">Analysis Page that holds the specified ZedGraphControl</param>
        /// <param name="graphAssets">Array of graph assets to add</param>
        /// <param name="zgc">Array of ZedGraphControls that will hold the graph assets</param>
        public void AddGraphAssets(AnalysisPage analysisPage, GraphAssets[] graphAssets, ZedGraphControl[] zgc)
        {
            // The arrays are paired by index, so graphAssets[i] goes to zgc[i].
            if (graphAssets.Length != zgc.Length)
                throw new ArgumentException("The array length missmatch.");

            for (int i = 0; i < zgc.Length; i++)
                AddGraphAssets(GetControl(analysisPage), graphAssets[i], zgc[i]);
        }

        /// <summary>
        /// Adds an array of graph assets to their respective ZedGraphControl located in the current analysis page.
        /// </summary>
        /// <param name="graphAssets">Array of graph assets to add</param>
        /// <param name="zgc">Array of ZedGraphControls that will hold the graph assets</param>
        public void AddGraphAssets(GraphAssets[] graphAssets, ZedGraphControl[] zgc)
        {
            if (graphAssets.Length != zgc.Length)
                throw new ArgumentException("The array length missmatch.");

            for (int i = 0; i < zgc.Length; i++)
                AddGraphAssets(_control, graphAssets[i], zgc[i]);
        }

        /// <summary>
        /// Adds a graph assets object to the specified ZedGraphControlol located in the specified analysis page.
        /// </summary>
        /// <param name="analysisPage">Analysis Page that holds the specified ZedGraphControl</param>
        /// <param name="graphAssets">Graph assets to add</param>
        /// <param name="zgc">ZedGraphControl to hold the graph assets</param>
        public void AddGraphAssets(AnalysisPage analysisPage, GraphAssets graphAssets, ZedGraphControl zgc)
        {
            AddGraphAssets(GetControl(analysisPage), graphAssets, zgc);
        }

        /// <summary>
        /// Adds a graph assets object to the specified ZedGraphControlol located in the current analysis page.
        /// </summary>
        /// <param name="graphAssets">Graph assets to add</param>
        /// <param name="zgc">ZedGraphControl to hold the graph assets</param>
        public void AddGraphAssets(GraphAssets graphAssets, ZedGraphControl zgc)
        {
            AddGraphAssets(_control, graphAssets, zgc);
        }

        /// <summary>
        /// As with filter lists, an unknown graph is ignored and earlier assets are replaced.
        /// </summary>
        private void AddGraphAssets(Control control, GraphAssets graphAssets, ZedGraphControl zgc)
        {
            if (_graphsData.ContainsKey(control))
            {
                GraphData graphData = _graphsData[control];
                int index = graphData.IndexOf(zgc);

                if (index != -1)
                    graphData.GraphAssets[index] = graphAssets;
            }
        }

        /// <summary>
        /// Retrieves to graph assets object of the specified ZedGraphControlol located in the specified analysis page.
        /// </summary>
        /// <param name="analysisPage">Analysis Page that holds the specified ZedGraphControl</param>
        /// <param name="zgc">ZedGraphControl that holds the graph assets will be returned</param>
        /// <returns>GraphAssets if found. Null otherwise.</returns>
        public GraphAssets GetGraphAssets(AnalysisPage analysisPage, ZedGraphControl zgc)
        {
            return GetGraphAssets(GetControl(analysisPage), zgc);
        }

        /// <summary>
        /// Retrieves to graph assets object of the specified ZedGraphControlol located in the current analysis page.
        /// </summary>
        /// <param name="zgc">ZedGraphControl that holds the graph assets will be returned</param>
        /// <returns>GraphAssets if found. Null otherwise.</returns>
        public GraphAssets GetGraphAssets(ZedGraphControl zgc)
        {
            return GetGraphAssets(_control, zgc);
        }

        private GraphAssets GetGraphAssets(Control control, ZedGraphControl zgc)
        {
            if (_graphsData.ContainsKey(control))
            {
                GraphData graphData = _graphsData[control];
                int index = graphData.IndexOf(zgc);

                if (index != -1)
                    return graphData.GraphAssets[index];
            }
            return null;
        }

        #endregion 

        #region Method - GetControl(AnalysisPage e)

        /// <summary>
        /// Returns the first control whose GraphData belongs to the page, or null when none does.
        /// Most callers pass the result straight on.
        /// </summary>
        private Control GetControl(AnalysisPage e)
        {
            Control cObj = null;
            foreach (Control keys in _graphsData.Keys)
            {
                if (_graphsData[keys].AnalysisPage == e)
                {
                    cObj = keys;
                    break;
                }
            }
            return cObj;
        }

        #endregion

        #region Methods - HandleGraphsItems(AnalysisPage analysisPage, bool showxEvents)

        /// <summary>
        /// Enables/disables the plotting of the spike events on the specified analysis page
        /// </summary>
        /// <param name="analysisPage">Analysis Page owning the graphs</param>
        /// <param name="showSpikeEvents">Specifies if the spike events should be plotted</param>
        public void HandleSpikeGraphItems(AnalysisPage analysisPage, bool showSpikeEvents)
        {
            HandleSpikeGraphItems(GetControl(analysisPage), showSpikeEvents);
        }

        /// <summary>
        /// Enables/disables the plotting of the spike events on all analysis page
        /// </summary>
        /// <param name="showSpikeEvents">Specifies if the spike events should be plotted</param>
        public void HandleSpikeGraphItemsAllPages(bool showSpikeEvents)
        {
            // Enumerating the keys is fine here, since these handlers add and remove no entries.
            foreach (Control e in _graphsData.Keys)
                HandleSpikeGraphItems(e, showSpikeEvents);
        }

        private void HandleSpikeGraphItems(Control control, bool showSpikeEvents)
        {
            // Exceptions are reported and not rethrown, so one failing page does not stop the
            // all-pages loops.
            try
            {
                if (_graphsData.ContainsKey(control))
                {
                    GraphData graphData = _graphsData[control];

                    // Pages whose GraphData does not allow spike markers are left untouched.
                    if (!graphData.IsGraphItemAllowed(GraphItemTypes.SpikeEvents)) return;

                    if (_meaResults.ExistResultsOn(AnalysesType.SpikeDetection))
                    {
                        // Every linked object is cast to ChCoord below. Only graphs whose channel
                        // has a spike train are changed and redrawn.
                        if (graphData.IsLinkedObjectOfType(typeof(ChCoord)))
                        {
                            for (int i = 0; i < graphData.Graphs.Length; i++)
                            {
                                ChCoord chCoord = (ChCoord)graphData.LinkedObjs[i];
                                if (_meaResults.SpikeTrains.ContainsKey(chCoord))
                                {
                                    // Plotting appends markers and leaves existing ones in place.
                                    // Hiding removes every spike marker on the graph.
                                    if (showSpikeEvents)
                                        PlotSpikeEvents(chCoord, graphData.Graphs[i]);
                                    else
                                        graphData.Graphs[i].GraphPane.GraphObjList.RemoveAll(GraphItemFinding.IsSpikeEventsItem);

                                    graphData.Graphs[i].Invalidate();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AppMessagesManager.Instance.AddException(e);
            }
        }

        /// <summary>
        /// Enables/disables the plotting of the burst events on the specified analysis page
        /// </summary>
        /// <param name="analysisPage">Analysis Page owning the graphs</param>
        /// <param name="showBurstEvents">Specifies if the burst events should be plotted</param>
        public void HandleBurstGraphItems(AnalysisPage analysisPage, bool showBurstEvents)
        {
            HandleBurstGraphItems(GetControl(analysisPage), showBurstEvents);
        }

        /// <summary>
        /// Enables/disables the plotting of the spike events on all analysis page
        /// </summary>
        /// <param name="showBurstEvents">Specifies if the spike events should be plotted</param>
        public void HandleBurstGraphItemsAllPages(bool showBurstEvents)
        {
            foreach (Control e in _graphsData.Keys)
                HandleBurstGraphItems(e, showBurstEvents);
        }

        private void HandleBurstGraphItems(Control control, bool showBurstEvents)
        {
            try
            {
                if (_graphsData.ContainsKey(control))
                {
                    GraphData graphData = _graphsData[control];

                    if (!graphData.IsGraphItemAllowed(GraphItemTypes.BurstEvents)) return;

                    if (_meaResults.ExistResultsOn(AnalysesType.BurstDetection))
                    {
                        if (graphData.IsLinkedObjectOfType(typeof(ChCoord)))
                        {
                            for (int i = 0; i < graphData.Graphs.Length; i++)
                            {
                                ChCoord chCoord = (ChCoord)graphData.LinkedObjs[i];
                                if (_meaResults.BurstTrains.ContainsKey(chCoord))
                                {
                                    if (showBurstEvents)
                                        PlotBurstEvents(chCoord, graphData.Graphs[i]);
                                    else
                                        graphData.Graphs[i].GraphPane.GraphObjList.RemoveAll(GraphItemFinding.IsBurstEventsItem);

                                    graphData.Graphs[i].Invalidate();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AppMessagesManager.Instance.AddException(e);
            }
        }

        /// <summary>
        /// Enables/disables the plotting of the artifact events on the specified analysis page
        /// </summary>
        /// <param name="analysisPage">Analysis Page owning the graphs</param>
        /// <param name="showArtifactEvents">Specifies if the artifact events should be plotted</param>
        public void HandleArtifactGraphItems(AnalysisPage analysisPage, bool showArtifactEvents)
        {
            HandleArtifactGraphItems(GetControl(analysisPage), showArtifactEvents);
        }

        /// <summary>
        /// Enables/disables the plotting of the artifact events on all analysis page
        /// </summary>
        /// <param name="showArtifactEvents">Specifies if the artifact events should be plotted</param>
        public void HandleArtifactGraphItemsAllPages(bool showArtifactEvents)
        {
            foreach (Control e in _graphsData.Keys)
                HandleArtifactGraphItems(e, showArtifactEvents);
        }

        private void HandleArtifactGraphItems(Control control, bool showArtifactEvents)
        {
            try
            {
                if (_graphsData.ContainsKey(control))
                {
                    GraphData graphData = _graphsData[control];

                    if (!graphData.IsGraphItemAllowed(GraphItemTypes.ArtifactEvents)) return;

                    if (_meaResults.ExistResultsOn(AnalysesType.ArtifactDetection))
                    {
                        // removed the check for the linked object type, cause now the first graph is not always
                        // linked to a channel (e.g. noise level graph)
                        for (int i = 0; i < graphData.Graphs.Length; i++)
                        {
                            // Artifact and network-burst markers are not per channel, so every
                            // graph on the page gets them, including one that is not linked to a
                            // channel.
                            if (showArtifactEvents)
                                PlotArtifactEvents(graphData.Graphs[i]);
                            else
                                graphData.Graphs[i].GraphPane.GraphObjList.RemoveAll(GraphItemFinding.IsArtifactEventsItem);
                            
                            graphData.Graphs[i].Invalidate();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AppMessagesManager.Instance.AddException(e);
            }
        }

        /// <summary>
        /// Enables/disables the plotting of the net burst events on the specified analysis page
        /// </summary>
        /// <param name="analysisPage">Analysis Page owning the graphs</param>
        /// <param name="showNetBurstEvents">Specifies if the net burst events should be plotted</param>
        public void HandleNetBurstGraphItems(AnalysisPage analysisPage, bool showNetBurstEvents)
        {
            HandleNetBurstGraphItems(GetControl(analysisPage), showNetBurstEvents);
        }

        /// <summary>
        /// Enables/disables the plotting of the burst events on all analysis page
        /// </summary>
        /// <param name="showNetBurstEvents">Specifies if the burst events should be plotted</param>
        public void HandleNetBurstGraphItemsAllPages(bool showNetBurstEvents)
        {
            foreach (Control e in _graphsData.Keys)
                HandleNetBurstGraphItems(e, showNetBurstEvents);
        }

        private void HandleNetBurstGraphItems(Control control, bool showNetBurstEvents)
        {
            try
            {
                if (_graphsData.ContainsKey(control))
                {
                    GraphData graphData = _graphsData[control];

                    if (!graphData.IsGraphItemAllowed(GraphItemTypes.NetBurstEvents)) return;

                    if (_meaResults.ExistResultsOn(AnalysesType.NetBurstDetection))
                    {
                        for (int i = 0; i < graphData.Graphs.Length; i++)
                        {
                            if (showNetBurstEvents)
                                PlotNetBurstEvents(graphData.Graphs[i]);
                            else
                                graphData.Graphs[i].GraphPane.GraphObjList.RemoveAll(GraphItemFinding.IsNetBurstEventsItem);

                            graphData.Graphs[i].Invalidate();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AppMessagesManager.Instance.AddException(e);
            }
        }

        /// <summary>
        /// Plots all events marks on the graph.
        /// </summary>
        /// <param name="chCoord">ChCoord of the graph's channel</param>
        /// <param name="zgc">ZedGraphControl to plot the graph into</param>
        public void PlotAllEvents(ChCoord chCoord, ZedGraphControl zgc)
        {
            PlotSpikeEvents(chCoord, zgc);
            PlotBurstEvents(chCoord, zgc);
            PlotNetBurstEvents(zgc);
            PlotArtifactEvents(zgc);
        }

        /// <summary>
        /// Plots all artifact events on the artifact ruler graph.
        /// </summary>
        /// <param name="zgc">ZedGraphControl that owns the artifact ruler graph</param>
        public void PlotArtifactEvents(ZedGraphControl zgc)
        {
            // Artifacts of every channel are drawn on each graph passed in, not only those of one
            // channel. Each artifact gets a vertical line at Actual and a translucent box from
            // Start to End. X is in scale units, so markers follow pan and zoom. Y is a fraction
            // of the chart height, so marker height does not depend on the voltage scale.
            try
            {
                if (!GraphicsToolStripManager.Instance.GetButtonCheckedState(GraphicsToolStripManager.Buttons.showArtifactEvents)) return;
                if (!_meaResults.ExistResultsOn(AnalysesType.ArtifactDetection)) return;

                GraphPane pane = zgc.GraphPane;
                ChCoord[] chCoords = _meaResults.ArtifactTrains.Keys.ToArray();
                ChCoord chCoord;

                for (int e = 0; e < chCoords.Length; e++)
                {
                    chCoord = chCoords[e];

                    Artifact[] artifacts = _meaResults.ArtifactTrains[chCoord];
                    if (artifacts.Length > 0)
                    {
                        LineObj[] lineObjs = new LineObj[artifacts.Length];
                        BoxObj[] boxObjs = new BoxObj[artifacts.Length];

                        double yLower = AppPreferences.Instance.graphsSettings.artifactEventsUpperLimit - 0.02;
                        double yUpper = AppPreferences.Instance.graphsSettings.artifactEventsUpperLimit;
                        double yBottom = AppPreferences.Instance.graphsSettings.artifactEventsLowerLimit;

                        for (int e1 = 0; e1 < artifacts.Length; e1++)
                        {
                            // Reference artifacts get a line starting 0.02 of the chart height off
                            // the upper limit, which sets them apart from the others.
                            if (!artifacts[e1].IsReference)
                                lineObjs[e1] = new LineObj(AppPreferences.Instance.graphsSettings.artifactEventsColor,
                                                    artifacts[e1].Actual, yUpper, artifacts[e1].Actual, yBottom);
                            else
                                lineObjs[e1] = new LineObj(AppPreferences.Instance.graphsSettings.artifactEventsColor,
                                                    artifacts[e1].Actual, yLower, artifacts[e1].Actual, yBottom);

                            lineObjs[e1].Location.CoordinateFrame = CoordType.XScaleYChartFraction;
                            lineObjs[e1].Line.Width = AppPreferences.Instance.graphsSettings.artifactEventsLineWidth;
                            lineObjs[e1].Tag = new object[] { GraphItemTypes.ArtifactEvents };

                            boxObjs[e1] = new BoxObj(artifacts[e1].Start, yUpper, artifacts[e1].End - artifacts[e1].Start, 1,
                                                Color.Transparent, Color.FromArgb((int)AppPreferences.Instance.graphsSettings.artifactRegionAlpha, AppPreferences.Instance.graphsSettings.artifactEventsColor));
                            boxObjs[e1].Location.CoordinateFrame = CoordType.XScaleYChartFraction;
                            // Only the box keeps its Artifact, in the second slot of its tag.
                            // HandleGraphItemZoomState reads it back to clip the box.
                            boxObjs[e1].Tag = new object[] { GraphItemTypes.ArtifactEvents, artifacts[e1] };
                        }
                        pane.GraphObjList.AddRange(lineObjs);
                        pane.GraphObjList.AddRange(boxObjs);
                    }

                    // New markers are created visible. If the pane is already zoomed, those
                    // outside the current range are hidden at once.
                    if (zgc.GraphPane.IsZoomed)
                        HandleGraphItemZoomState(pane, GraphItemTypes.ArtifactEvents);
                }
            }
            catch (Exception e)
            {
                AppMessagesManager.Instance.AddException(e);
            }
        }

        /// <summary>
        /// Plots all spike events on the specified ZedGraphControl.
        /// </summary>
        /// <param name="chCoord">ChCoord of the graph's channel</param>
        /// <param name="zgc">ZedGraphControl to plot the graph into</param>
        public void PlotSpikeEvents(ChCoord chCoord, ZedGraphControl zgc)
        {
            try
            {
                if (!GraphicsToolStripManager.Instance.GetButtonCheckedState(GraphicsToolStripManager.Buttons.showSpikeEvents))
                    return;
                if (!_meaResults.ExistResultsOn(AnalysesType.SpikeDetection, chCoord)) return;

                GraphPane pane = zgc.GraphPane;
                double[] timeStamps;
                // When _recRepMode is set, only timestamps between the current X scale Min and Max
                // are fetched. Otherwise all of the channel's spikes are fetched.
                if (_recRepMode)
                {
                    timeStamps = _meaResults.GetSpikesTimeStampsAsDouble(chCoord, pane.XAxis.Scale.Min, pane.XAxis.Scale.Max);
                }
                else
                {
                    timeStamps = _meaResults.GetSpikesTimeStampsAsDouble(chCoord);
                }
                // One vertical line per spike, between the lower and upper limits given as
                // fractions of the chart height.
                LineObj[] lineObjs = new LineObj[timeStamps.Length];
                double yLower = AppPreferences.Instance.graphsSettings.spikeEventsLowerLimit;
                double yUpper = AppPreferences.Instance.graphsSettings.spikeEventsUpperLimit;

                for (int e = 0; e < timeStamps.Length; e++)
                {
                    lineObjs[e] = new LineObj(AppPreferences.Instance.graphsSettings.spikeEventsColor,
                                            timeStamps[e], yLower, timeStamps[e], yUpper);
                    lineObjs[e].Location.CoordinateFrame = CoordType.XScaleYChartFraction;
                    lineObjs[e].Line.Width = AppPreferences.Instance.graphsSettings.spikeEventsLineWidth;
                    lineObjs[e].Tag = new object[] { GraphItemTypes.SpikeEvents };
                }
                pane.GraphObjList.AddRange(lineObjs);

                // Same as for artifacts: on a zoomed pane the new markers outside the view are
                // hidden right away.
                if (zgc.GraphPane.IsZoomed)
                    HandleGraphItemZoomState(pane, GraphItemTypes.SpikeEvents);
            }
            catch (Exception e)
            {
                AppMessagesManager.Instance.AddException(e);
            }
        }

        /// <summary>
        /// Plots all burst events on the specified ZedGraphControl.
        /// </summary>
        /// <param name="chCoord">ChCoord of the graph's channel</param>
        /// <param name="zgc">ZedGraphControl to plot the graph into</param>
        public void PlotBurstEvents(ChCoord chCoord, ZedGraphControl zgc)
        {
            try
            {
                if (!GraphicsToolStripManager.Instance.GetButtonCheckedState(GraphicsToolStripManager.Buttons.showBurstEvents))
                    return;
                if (!_meaResults.ExistResultsOn(AnalysesType.BurstDetection, chCoord)) return;

                GraphPane pane = zgc.GraphPane;
                Burst[] bursts = _meaResults.BurstTrains[chCoord];
                // A null or empty burst train draws nothing.
                if (bursts == null || bursts.Length == 0) return;

                LineObj[] lineObjs = new LineObj[bursts.Length];
                double y = AppPreferences.Instance.graphsSettings.burstEventsLocation;

                for (int e = 0; e < bursts.Length; e++)
                {
                    // Each burst line is widened by one scale unit on both sides, so a burst with
                    // Start == End still spans 2 units.
                    lineObjs[e] = new LineObj(AppPreferences.Instance.graphsSettings.burstEventsColor,
                                    bursts[e].Start - 1, y, bursts[e].End + 1, y);
                    lineObjs[e].Location.CoordinateFrame = CoordType.XScaleYChartFraction;
                    lineObjs[e].Line.Width = AppPreferences.Instance.graphsSettings.burstEventsLineWidth;
                    lineObjs[e].Tag = new object[] { GraphItemTypes.BurstEvents };
                }
                pane.GraphObjList.AddRange(lineObjs);

                if (zgc.GraphPane.IsZoomed)
                    HandleGraphItemZoomState(pane, GraphItemTypes.BurstEvents);
            }
            catch (Exception e)
            {
                AppMessagesManager.Instance.AddException(e);
            }
        }

        /// <summary>
        /// Plots all net burst events on the net net burst ruler graph.
        /// </summary>
        /// <param name="zgc">ZedGraphControl that owns the net burst ruler graph</param>
        public void PlotNetBurstEvents(ZedGraphControl zgc)
        {
            try
            {
                if (!GraphicsToolStripManager.Instance.GetButtonCheckedState(GraphicsToolStripManager.Buttons.showNetBurstEvents))
                    return;
                if (!_meaResults.ExistResultsOn(AnalysesType.NetBurstDetection)) return;

                GraphPane pane = zgc.GraphPane;
                NetBurst[] netBursts = _meaResults.NetBursts;
                // An empty array draws nothing. A null one throws and is reported by the catch.
                if (netBursts.Length == 0) return;

                // Four lines outline each network burst as a rectangle: start and end verticals,
                // then the top and bottom edges. Three bursts give 12 lines. The same outlines go
                // on every graph passed in, since network bursts are not per channel.
                LineObj[] lineObjs = new LineObj[netBursts.Length * 4];
                double yUpper = AppPreferences.Instance.graphsSettings.netBurstEventsUpperLimit;
                double yLower = AppPreferences.Instance.graphsSettings.netBurstEventsLowerLimit;
                int j = 0;
                int i;

                for (i = 0; i < netBursts.Length; i++)
                {
                    lineObjs[j++] = new LineObj(AppPreferences.Instance.graphsSettings.netBurstEventsColor,
                                    netBursts[i].Start, yUpper, netBursts[i].Start, yLower);
                    lineObjs[j++] = new LineObj(AppPreferences.Instance.graphsSettings.netBurstEventsColor,
                                    netBursts[i].End, yUpper, netBursts[i].End, yLower);
                    lineObjs[j++] = new LineObj(AppPreferences.Instance.graphsSettings.netBurstEventsColor,
                                    netBursts[i].Start, yUpper, netBursts[i].End, yUpper);
                    lineObjs[j++] = new LineObj(AppPreferences.Instance.graphsSettings.netBurstEventsColor,
                                    netBursts[i].Start, yLower, netBursts[i].End, yLower);
                }
                for (i = 0; i < lineObjs.Length; i++)
                {
                    lineObjs[i].Location.CoordinateFrame = CoordType.XScaleYChartFraction;
                    lineObjs[i].Line.Width = AppPreferences.Instance.graphsSettings.netBurstEventsLineWidth;
                    lineObjs[i].Tag = new object[] { GraphItemTypes.NetBurstEvents };
                }
                pane.GraphObjList.AddRange(lineObjs);

                if (zgc.GraphPane.IsZoomed)
                    HandleGraphItemZoomState(pane, GraphItemTypes.NetBurstEvents);
            }
            catch (Exception e)
            {
                AppMessagesManager.Instance.AddException(e);
            }
        }

        private void HandleGraphItemZoomState(GraphPane pane, GraphItemTypes graphItem)
        {
            try
            {
                List<GraphObj> goList;
                switch (graphItem)
                {
                    case GraphItemTypes.ArtifactEvents:
                        int i;
                        goList = pane.GraphObjList.FindAll(GraphItemFinding.IsArtifactEventsItem);
                        for (i = 0; i < goList.Count; i++)
                        {
                            LineObj lineObj = goList[i] as LineObj;
                            if (lineObj != null)
                                lineObj.IsVisible = (lineObj.Location.X1 > pane.XAxis.Scale.Min &&
                                                     lineObj.Location.X2 < pane.XAxis.Scale.Max);
                            else
                            {
                                BoxObj boxObj = goList[i] as BoxObj;
                                if (boxObj != null)
                                {
                                    Artifact artifact = (Artifact)((object[])boxObj.Tag)[1];

                                    // A box wholly outside the view is hidden instead of clipped.
                                    if (artifact.Start > pane.XAxis.Scale.Max || artifact.End < pane.XAxis.Scale.Min)
                                        boxObj.IsVisible = false;
                                    else
                                    {
                                        boxObj.IsVisible = true;
                                        // The box is clipped to the visible range using the
                                        // Artifact stored in its tag. Example: artifact 400..800
                                        // in view 300..1000 keeps X 400 and width 400. Artifact
                                        // 100..1500 in the same view gets X 300 and width 1000 -
                                        // 300 = 700.
                                        boxObj.Location.X = artifact.Start >= pane.XAxis.Scale.Min ? artifact.Start : pane.XAxis.Scale.Min;
                                        boxObj.Location.Width = artifact.End <= pane.XAxis.Scale.Max ?
                                                                artifact.End - Math.Max(artifact.Start, pane.XAxis.Scale.Min) :
                                                                pane.XAxis.Scale.Max - Math.Max(artifact.Start, pane.XAxis.Scale.Min);
                                    }
                                }
                            }
                        }
                        break;

                    case GraphItemTypes.SpikeEvents:
                        goList = pane.GraphObjList.FindAll(GraphItemFinding.IsSpikeEventsItem);
                        for (i = 0; i < goList.Count; i++)
                        {
                            LineObj lineObj = goList[i] as LineObj;
                            if (lineObj != null)
                                lineObj.IsVisible = (lineObj.Location.X1 > pane.XAxis.Scale.Min &&
                                                     lineObj.Location.X2 < pane.XAxis.Scale.Max);
                        }
                        break;

                    case GraphItemTypes.BurstEvents:
                        goList = pane.GraphObjList.FindAll(GraphItemFinding.IsBurstEventsItem);
                        for (i = 0; i < goList.Count; i++)
                        {
                            LineObj lineObj = goList[i] as LineObj;
                            if (lineObj != null)
                                lineObj.IsVisible = (lineObj.Location.X1 > pane.XAxis.Scale.Min &&
                                                     lineObj.Location.X2 < pane.XAxis.Scale.Max);
                        }
                        break;

                    case GraphItemTypes.NetBurstEvents:
                        goList = pane.GraphObjList.FindAll(GraphItemFinding.IsNetBurstEventsItem);
                        for (i = 0; i < goList.Count; i++)
                        {
                            LineObj lineObj = goList[i] as LineObj;
                            if (lineObj != null)
                                lineObj.IsVisible = !(lineObj.Location.X1 == lineObj.Location.X2 &&
                                                     (lineObj.Location.X1 <= pane.XAxis.Scale.Min || lineObj.Location.X2 >= pane.XAxis.Scale.Max));
                        }
                        break;

                    default:
                        // This throw is inside the try, so an unsupported item type is reported
                        // instead of propagated.
                        throw new ArgumentOutOfRangeException("graphItem");
                }

            }
            catch (Exception e)
            {
                AppMessagesManager.Instance.AddException(e);
            }
        }

        internal static class GraphItemFinding
        {
            /// <summary>
            /// These four predicates require Tag to be an object[] whose first element is a
            /// GraphItemTypes, as the Plot methods set it. A GraphObj with any other tag makes the
            /// cast throw. They are passed to RemoveAll and FindAll over a pane's GraphObjList.
            /// </summary>
            public static bool IsArtifactEventsItem(GraphObj graphObj)
            {
                if ((GraphItemTypes)((object[])graphObj.Tag)[0] != GraphItemTypes.ArtifactEvents) return false;
                return true;
            }

            public static bool IsSpikeEventsItem(GraphObj graphObj)
            {
                if ((GraphItemTypes)((object[])graphObj.Tag)[0] != GraphItemTypes.SpikeEvents) return false;
                return true;
            }

            public static bool IsBurstEventsItem(GraphObj graphObj)
            {
                if ((GraphItemTypes)((object[])graphObj.Tag)[0] != GraphItemTypes.BurstEvents) return false;
                return true;
            }

            public static bool IsNetBurstEventsItem(GraphObj graphObj)
            {
                if ((GraphItemTypes)((object[])graphObj.Tag)[0] != GraphItemTypes.NetBurstEvents) return false;
                return true;
            }

            public static bool IsRasterChLabel(GraphObj graphObj)
            {
                // Raster labels and tics carry a bare GraphItemTypes as their tag, not an
                // object[]. A null tag or any other kind of tag gives false.
                if (graphObj.Tag == null || !(graphObj.Tag is GraphItemTypes))
                    return false;
                if ((GraphItemTypes)graphObj.Tag != GraphItemTypes.RasterChLabel)
                    return false;
                return true;
            }

            public static bool IsRasterTic(GraphObj graphObj)
            {
                if (graphObj.Tag == null || !(graphObj.Tag is GraphItemTypes))
                    return false;
                if ((GraphItemTypes)graphObj.Tag != GraphItemTypes.RasterTics)
                    return false;
                return true;
            }

            public static bool IsRecordedStimulationSite(GraphObj graphObj)
            {
                // Only a TextObj or a LineObj can match, and its Tag must unbox to GraphItemTypes.
                if (graphObj is TextObj)
                {
                    if ((GraphItemTypes)((TextObj)graphObj).Tag != GraphItemTypes.StimulationSignPointer)
                    return false;
                }
                else if (graphObj is LineObj)
                {
                    if ((GraphItemTypes)((LineObj)graphObj).Tag != GraphItemTypes.StimulationSignPointer)
                        return false;
                }
                else
                    return false;

                return true;
            }

            public static bool IsBarItem(CurveItem curveItem)
            {
                if (!curveItem.IsBar) return false;
                return true;
            }

            public static bool IsLineItem(CurveItem curveItem)
            {
                if (!curveItem.IsLine) return false;
                return true;
            }
        }

        internal static class Action
        {
            public static void SetItemVisible(GraphObj graphObj)
            {
                graphObj.IsVisible = true;
            }

            public static void SetItemInvisible(GraphObj graphObj)
            {
                graphObj.IsVisible = false;
            }
        }

        #endregion

        #region Method - HanldeGraphs(GraphsArrangements graphsArrangement,
        //                              bool showAdornments)

        /// <summary>
        /// Handle the graphs (e.g., arrange them according to the specified graph arrangement and show adornments)
        /// </summary>
        /// <param name="graphsArrangement">Specifies how the graph should be arranged</param>
        /// <param name="hideAdornments">Specifies if the graphs should show axis, channel labels, etc.</param>
        public void UpdateGraphs(GraphsArrangements graphsArrangement, bool hideAdornments)
        {
            // Both fields are stored before the updates, because the size code reads
            // _graphsArrangement and SetGraphProperties reads _hideAdornments.
            _graphsArrangement = graphsArrangement;
            _hideAdornments = hideAdornments;
            UpdateGraphsSize();
            UpdateGraphsProperties(hideAdornments);
        }

        public void UpdateGraphs(AnalysisPage analysisPage, GraphsArrangements graphsArrangement, bool hideAdornments)
        {
            _hideAdornments = hideAdornments;
            Control control = GetControl(analysisPage);
            _graphsArrangement = graphsArrangement;
            UpdateGraphsSize(control);
            UpdateGraphsProperties(control, hideAdornments);
        }

        public void UpdateGraphsAllPages(GraphsArrangements graphsArrangement, bool hideAdornments)
        {
            _graphsArrangement = graphsArrangement;
            _hideAdornments = hideAdornments;
            // The arrangement is also stored for later calls that read the field, such as
            // HandleGraphsVisibility.
            UpdateGraphsSizeAllPages(graphsArrangement);
            UpdateGraphsPropertiesAllPages(hideAdornments);
        }

        #endregion

        #region Method - HandleGraphsSize(GraphsArrangements graphsArrangement)

        public void UpdateGraphsSize()
        {
            if (_control != null)
                UpdateGraphsSize(_control);
        }

        public void UpdateGraphsSize(AnalysisPage analysisPage)
        {
            UpdateGraphsSize(GetControl(analysisPage));
        }

        private void UpdateGraphsSize(Control control)
        {
            Size size;

            // Indexing throws if the control has no graphs, and UpdateGraphsSize() guards only
            // against a null current control.
            if (_graphsData[control].IsEmpty) return;

            GraphData graphData = _graphsData[control];

            // A single graph fills the control and ignores the arrangement. With several graphs,
            // the first one is undocked, since it may still be docked from an earlier single-graph
            // layout and a docked control ignores Size and Location.
            if (graphData.IsSingleGraph)
            {
                graphData.Graphs[0].Dock = DockStyle.Fill;
                return;
            }

            // If not the single graph
            graphData.Graphs[0].Dock = DockStyle.None;
            ChCoord[] chs = null;
            object[] linkObjs = graphData.LinkedObjs;

            // Channels are passed to the layout only when the first linked object is a ChCoord.
            // All of them must then be ChCoord, or ConvertAll throws.
            if (linkObjs != null && linkObjs.Length > 0 && linkObjs[0] is ChCoord)
                chs = Array.ConvertAll(graphData.LinkedObjs, obj => (ChCoord)obj);

            // All graphs get one common size, and each gets its own location in graph order.
            Point[] locations = GuiUtilities.GetGraphLocationsAndSize(_graphsArrangement, control.ClientRectangle.Size,
                                                         graphData.NGraphs, chs, out size);

            for (int i = 0; i < graphData.Graphs.Length; i++)
            {
                // Example: an 800-pixel-wide graph bounds its filter list with 1600.
                graphData.Graphs[i].Size = size;
                graphData.Graphs[i].Location = locations[i];

                // Set the boundary for the filter list
                // Might shrink the witdth a bit
                if (graphData.FiltList[i] != null)
                    graphData.FiltList[i].SetBounds(graphData.Graphs[i].GraphPane.XAxis.Scale.Min,
                                            graphData.Graphs[i].GraphPane.XAxis.Scale.Max,
                                            graphData.Graphs[i].Width * 2);
            }
        }

        public void UpdateGraphsSize(GraphsArrangements graphsArrangement)
        {
            _graphsArrangement = graphsArrangement;
            UpdateGraphsSize();
        }

        public void UpdateGraphsSize(AnalysisPage analysisPage, GraphsArrangements graphsArrangement)
        {
            _graphsArrangement = graphsArrangement;
            UpdateGraphsSize(GetControl(analysisPage));
        }

        public void UpdateGraphsSizeAllPages(GraphsArrangements graphsArrangement)
        {
            _graphsArrangement = graphsArrangement;
            foreach (Control control in _graphsData.Keys)
                UpdateGraphsSize(control);
        }

        #endregion

        #region Method - HandleGraphsProperties(bool graphsViewStandard, bool hideAdornments)

        public void UpdateGraphsProperties(AnalysisPage analysisPage, bool hideAdornments)
        {
            UpdateGraphsProperties(GetControl(analysisPage), hideAdornments);
        }

        private void UpdateGraphsProperties(Control control, bool hideAdornments)
        {
            // A null control, from a page without graphs, is skipped. A control absent from the
            // dictionary throws.
            if (control != null)
            {
                _hideAdornments = hideAdornments;
                if (_graphsData[control].IsEmpty) return;
                GraphData graphData = _graphsData[control];

                for (int i = 0; i < graphData.Graphs.Length; i++)
                {
                    // With assets, axis titles come from them and are written only while
                    // adornments are shown. Without assets, GraphData supplies the title.
                    if (graphData.GraphAssets[i] != null)
                    {
                        // the title is not set at the GraphData constructor
                        // because the number of graphs for each ZedGraphControl
                        // can change, and, as the title displays the current channel,
                        // that can also change.
                        SetGraphProperties(graphData.Graphs[i], graphData.GraphAssets[i].Title);
                        if (!hideAdornments)
                        {
                            graphData.Graphs[i].GraphPane.XAxis.Title.Text = graphData.GraphAssets[i].XAxisTitle;
                            graphData.Graphs[i].GraphPane.YAxis.Title.Text = graphData.GraphAssets[i].YAxisTitle;
                        }
                    }
                    else
                        SetGraphProperties(graphData.Graphs[i], graphData.GetGraphTitle(graphData.Graphs[i]));
                }
            }
        }

        public void UpdateGraphsProperties(bool hideAdornments)
        {
            if (_control != null) UpdateGraphsProperties(_control, hideAdornments);
        }

        private void UpdateGraphsPropertiesAllPages(bool hideAdornments)
        {
            _hideAdornments = hideAdornments;
            foreach (Control control in _graphsData.Keys)
                UpdateGraphsProperties(control, hideAdornments);
        }

        private void SetGraphProperties(ZedGraphControl zgc, string title)
        {
            // The legend is always hidden.
            Legend legend = zgc.GraphPane.Legend;
            bool legendVisible = false;
            legend.IsVisible = legendVisible;

            if (!_hideAdornments)
            {
                zgc.GraphPane.XAxis.IsVisible = true;
                zgc.GraphPane.YAxis.IsVisible = true;
                zgc.GraphPane.Title.Text = title;
                zgc.GraphPane.Margin.All = 6;
            }
            else
            {
                // With adornments hidden there are no axes, no title, no margins and no chart
                // border. The control's own single border separates neighbouring tiles.
                XAxis xAxis = zgc.GraphPane.XAxis;
                bool xAxisVisible = false;

                xAxis.IsVisible = xAxisVisible;
                zgc.GraphPane.YAxis.IsVisible = false;

                zgc.GraphPane.Title.Text = "";

                zgc.GraphPane.Margin.All = 0;
                zgc.GraphPane.TitleGap = 0;
                zgc.GraphPane.Chart.Border.IsVisible = false;
                zgc.BorderStyle = BorderStyle.FixedSingle;
                // This return skips the borderless setting below, which applies only when
                // adornments are shown.
                return;
            }

            zgc.BorderStyle = BorderStyle.None;
        }

        #endregion

        #region Methods - Update Graphs GraphPane

        /// <summary>
        /// Update the X axis scale of the graphs owned by the specified analysis page.
        /// </summary>
        /// <param name="analysisPage">Analysis page who wants its graphs' X axis scale updated.</param>
        /// <param name="axisConfig">Axis Configuration object containing relevant informations to properly recalibrate the graphs' X axis.</param>
        public void UpdateGraphsUnitMeasure(AnalysisPage analysisPage, AxisConfiguration axisConfig)
        {
            _axesConfig = axisConfig;
            UpdateGraphsUnitMeasure(GetControl(analysisPage), axisConfig);
        }

        private void UpdateGraphsUnitMeasure(Control control, AxisConfiguration axisConfig)
        {
            try
            {
                // A control without graphs throws KeyNotFoundException. Because this is inside the
                // try, it is reported to AppMessagesManager and not rethrown.
                if (_graphsData[control].IsEmpty) return;

                // The property setter is used here, not the field, so _conversionFactor is
                // recomputed for the new X unit before the tick steps below are derived from it.
                AxisConfiguration = axisConfig;

                GraphData graphData = _graphsData[control];
                for (int i = 0; i < graphData.Graphs.Length; i++)
                {
                    DefineXAxisMajorMinorSteps(graphData.Graphs[i].GraphPane.XAxis.Scale);
                    graphData.Graphs[i].Invalidate();
                }
            }
            catch (Exception e)
            {
                AppMessagesManager.Instance.AddException(e);
            }
        }

        public void UpdateGraphsUnitMeasure()
        {
            UpdateGraphsUnitMeasure(_control, _axesConfig);
        }

        /// <summary>
        /// Define the X axis scale major and minor steps.
        /// </summary>
        public void DefineXAxisMajorMinorSteps(Scale scale)
        {
            DefineXAxisMajorStep(scale);
            // Five minor ticks per major step, e.g. a major step of 5000 frames gives a minor step
            // of 1000.
            scale.MinorStep = scale.MajorStep / 5;
        }

        /// <summary>
        /// Picks a round tick spacing in the display unit, then converts it back to frames, because
        /// the scale itself holds frame values. The visible span is first expressed in the display
        /// unit through _conversionFactor. The spacing then follows from the span's leading digit
        /// and its power of ten.
        /// </summary>
        private void DefineXAxisMajorStep(Scale scale)
        {
            try
            {
                double axisHighVal = (scale.Max - scale.Min) * _conversionFactor;
                double logVal = axisHighVal;
                double majorStep = 0;
                double roundedMajorStep;

                double posNegOrder;
                int firstDigit;
                double firstNonZero;
                char leadingDigit;
                const double zero = 0d;

                // A zero span has no leading digit, so MajorStep is left as it was.
                if (zero != logVal)
                {

                    posNegOrder = Math.Truncate(logVal);
                    string positiveOrder = posNegOrder.ToString();
                    double fractionalPart = logVal % 1;
                    string decimalPartOfFractionalPart = fractionalPart.ToString("F").Substring(2);

                    firstDigit = decimalPartOfFractionalPart.IndexOfAny(new char[] { '1', '2', '3', '4', '5', '6', '7', '8', '9' });

                    double positiveZero;

                    if (firstDigit == -1 && positiveOrder.Equals("0"))
                    {
                        positiveZero = logVal % 1;
                        positiveOrder = positiveZero.ToString("F").Substring(0, 1);
                    }

                    // firstNonZero is the power of ten of the span's leading digit. For spans of 1
                    // or more it is the number of integer digits minus one, so "450" gives 2.
                    // Below 1 it is minus the position of the first non-zero decimal, minus one,
                    // so 0.05 gives -2.
                    if (positiveOrder != "0")
                    {
                        firstNonZero = positiveOrder.Length - 1;
                        leadingDigit = positiveOrder[0];
                    }
                    else
                    {
                        firstNonZero = -firstDigit - 1;
                        leadingDigit = decimalPartOfFractionalPart[firstDigit];
                    }

                    switch (leadingDigit)
                    {
                        // Leading digit 1: the span is rounded up to a whole multiple of its power
                        // of ten, and a tenth of that is the step. Example: span 1500, power 3,
                        // ceiling(1.5) = 2, times 0.1 times 1000 gives 200, so about 7 to 8 ticks.
                        case '1':
                            roundedMajorStep = Math.Ceiling(logVal / Math.Pow(10, firstNonZero)) * 0.1 * Math.Pow(10, firstNonZero);
                            break;
                        case '2':
                        case '3':
                            // Leading digit 2 or 3: half a power of ten, e.g. span 2.0 gives 0.5
                            // and span 350 gives 50.
                            roundedMajorStep = 0.5 * Math.Pow(10, firstNonZero);
                            break;
                        default:
                            // Leading digit 4 to 9: one whole power of ten, e.g. span 450 gives
                            // 100, so about 4 to 5 ticks, and span 0.05 gives 0.01.
                            roundedMajorStep = 1 * Math.Pow(10, firstNonZero);
                            break;
                    }

                    // roundedMajorStep is in the display unit, but MajorStep must be in frames.
                    // Example at 10000 Hz: 0.5 s gives 5000 frames, 0.5 ms gives 5 frames and 0.5
                    // min gives 300000 frames.
                    switch (_axesConfig.XAxisUnitMeasure)
                    {
                        case TimeUnitMeasures.Frames:
                            majorStep = roundedMajorStep;
                            break;
                        case TimeUnitMeasures.Milliseconds:
                            majorStep = roundedMajorStep / (double)1000 * _samplingRate;
                            break;
                        case TimeUnitMeasures.Seconds:
                            majorStep = roundedMajorStep * _samplingRate;
                            break;
                        case TimeUnitMeasures.Minutes:
                            majorStep = roundedMajorStep * _samplingRate * 60;
                            break;
                    }

                    scale.MajorStep = majorStep;
                }

            }
            catch (Exception e)
            {
                AppMessagesManager.Instance.AddException(e);
            }
        }

        private void HandleGraphsVisibility(Control control)
        {
            UpdateGraphsSize(control);
            UpdateGraphsProperties(control, _hideAdornments);
        }

        private void UpdateGraphsZoomState(AnalysisPage analysisPage, AxisConfiguration axisConfig, bool storeZoomState, bool clearZoomStack)
        {
            UpdateGraphsZoomState(GetControl(analysisPage), axisConfig, storeZoomState, clearZoomStack);
        }

        /// <summary>
        /// On the recorder page only the Y scale changes. The replay view sets X and Y and skips
        /// null graphs. Raster, AFR and ISI pages set X only. Other pages are left unchanged.
        /// </summary>
        private void UpdateGraphsZoomState(Control control, AxisConfiguration axisConfig, bool storeZoomState, bool clearZoomStack)
        {
            try
            {
                // The field is set directly, so _conversionFactor keeps the X unit from the last
                // setter call.
                _axesConfig = axisConfig;
                GraphData graphData = _graphsData[control];

                for (int i = 0; i < graphData.NGraphs; i++)
                {
                    ZedGraphControl zgc = graphData.Graphs[i];
                    GraphPane pane = zgc != null ? zgc.GraphPane : null;

                    switch (graphData.AnalysisPage)
                    {
                        case AnalysisPage.RecorderPage :
                            // Update y-axis scale
                            pane.YAxis.Scale.Min = axisConfig.YAxisLowVal;
                            pane.YAxis.Scale.Max = axisConfig.YAxisHighVal;

                            zgc.AxisChange();
                            zgc.Invalidate();
                            break;

                        case AnalysisPage.ReplayViewRawTabPage:
                            // Update x-axis scale
                            if (zgc != null)
                            {
                                // Clearing takes precedence over storing. A stored state is pushed
                                // before the scale changes, so unzooming returns to the previous
                                // range.
                                if (clearZoomStack) pane.ZoomStack.Clear();
                                else if (storeZoomState)
                                {
                                    ZoomState zoomState = new ZoomState(pane, ZoomState.StateType.Zoom);
                                    pane.ZoomStack.Add(zoomState);
                                }

                                pane.XAxis.Scale.Min = axisConfig.XAxisLowVal;
                                pane.XAxis.Scale.Max = axisConfig.XAxisHighVal;
                                pane.XAxis.Title.Text = axisConfig.GetXAxisUnitMeasureString();

                                //Update Y Axis scale
                                pane.YAxis.Scale.Min = axisConfig.YAxisLowVal;
                                pane.YAxis.Scale.Max = axisConfig.YAxisHighVal;

                                // Steps are derived only after Min and Max are set, because they
                                // depend on the span.
                                DefineXAxisMajorMinorSteps(pane.XAxis.Scale);

                                // Update graphs filter list
                                if (graphData.FiltList[i] != null)
                                    graphData.FiltList[i].SetBounds(pane.XAxis.Scale.Min,
                                                            pane.XAxis.Scale.Max, zgc.Width * 2);

                                // The marker kinds to re-clip are chosen from _tabPageIndex, the
                                // selected tab, not from graphData.AnalysisPage.
                                HandleGraphItemsZoomState(_tabPageIndex, zgc);
                                // AxisChange recomputes the layout for the new scale before the
                                // redraw.
                                zgc.AxisChange();
                                zgc.Invalidate();
                            }
                            break;

                        case AnalysisPage.RasterTabPage:
                        case AnalysisPage.AfrTabPage:
                        case AnalysisPage.IsiTabPage:
                            // Update time scale
                            if (clearZoomStack) pane.ZoomStack.Clear();
                            else if (storeZoomState)
                            {
                                ZoomState zoomState = new ZoomState(pane, ZoomState.StateType.Zoom);
                                pane.ZoomStack.Add(zoomState);
                            }

                            pane.XAxis.Scale.Min = axisConfig.XAxisLowVal;
                            pane.XAxis.Scale.Max = axisConfig.XAxisHighVal;
                            pane.XAxis.Title.Text = axisConfig.GetXAxisUnitMeasureString();

                            DefineXAxisMajorMinorSteps(pane.XAxis.Scale);
                            HandleGraphItemsZoomState(_tabPageIndex, zgc);
                            zgc.AxisChange();
                            zgc.Invalidate();
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                AppMessagesManager.Instance.AddException(e);
            }
        }

        /// <summary>
        /// This method updates the graphs if there changes occuring either on the axis configuration
        /// or on the storing/clearing of the zoom states.
        /// </summary>
        /// <param name="axisConfig">Axis configuration</param>
        /// <param name="storeZoomState">Indicates if the zoom state parameters should be stored in the ZoomStack.</param>
        /// <param name="clearZoomStack">Indicates that the zoom stack should be cleared.</param>
        public void UpdateGraphsZoomState(AxisConfiguration axisConfig, bool storeZoomState, bool clearZoomStack)
        {
            UpdateGraphsZoomState(_control, axisConfig, storeZoomState, clearZoomStack);
        }

        /// <summary>
        /// The replay view re-clips all four marker kinds, the raster page artifacts and network
        /// bursts, and the AFR page network bursts only. A kind is handled only when its toolbar
        /// button is checked and its analysis was performed.
        /// </summary>
        private void HandleGraphItemsZoomState(AnalysisPage e, ZedGraphControl zgc)
        {
            try
            {
                GraphPane pane = zgc.GraphPane;

                switch (e)
                {
                    case AnalysisPage.ReplayViewRawTabPage:
                        if (GraphicsToolStripManager.Instance.GetButtonCheckedState(GraphicsToolStripManager.Buttons.showSpikeEvents))
                        {
                            if (_meaResults.IsAnalysisPerformed(AnalysesType.SpikeDetection))
                                HandleGraphItemZoomState(pane, GraphItemTypes.SpikeEvents);
                        }
                        if (GraphicsToolStripManager.Instance.GetButtonCheckedState(GraphicsToolStripManager.Buttons.showBurstEvents))
                        {
                            if (_meaResults.IsAnalysisPerformed(AnalysesType.BurstDetection))
                                HandleGraphItemZoomState(pane, GraphItemTypes.BurstEvents);
                        }
                        if (GraphicsToolStripManager.Instance.GetButtonCheckedState(GraphicsToolStripManager.Buttons.showNetBurstEvents))
                        {
                            if (_meaResults.IsAnalysisPerformed(AnalysesType.NetBurstDetection))
                                HandleGraphItemZoomState(pane, GraphItemTypes.NetBurstEvents);
                        }
                        if (GraphicsToolStripManager.Instance.GetButtonCheckedState(GraphicsToolStripManager.Buttons.showArtifactEvents))
                        {
                            if (_meaResults.IsAnalysisPerformed(AnalysesType.ArtifactDetection))
                                HandleGraphItemZoomState(pane, GraphItemTypes.ArtifactEvents);
                        }
                        break;

                    case AnalysisPage.RasterTabPage :
                        if (GraphicsToolStripManager.Instance.GetButtonCheckedState(GraphicsToolStripManager.Buttons.showArtifactEvents))
                        {
                            if (_meaResults.IsAnalysisPerformed(AnalysesType.ArtifactDetection))
                                HandleGraphItemZoomState(pane, GraphItemTypes.ArtifactEvents);
                        }
                        if (GraphicsToolStripManager.Instance.GetButtonCheckedState(GraphicsToolStripManager.Buttons.showNetBurstEvents))
                        {
                            if (_meaResults.IsAnalysisPerformed(AnalysesType.NetBurstDetection))
                                HandleGraphItemZoomState(pane, GraphItemTypes.NetBurstEvents);
                        }
                        break;

                    case AnalysisPage.AfrTabPage :
                        if (GraphicsToolStripManager.Instance.GetButtonCheckedState(GraphicsToolStripManager.Buttons.showNetBurstEvents))
                        {
                            if (!_meaResults.IsAnalysisPerformed(AnalysesType.NetBurstDetection)) return;
                            HandleGraphItemZoomState(pane, GraphItemTypes.NetBurstEvents);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                AppMessagesManager.Instance.AddException(ex);
            }
        }

        #endregion

        #region Methods - Axis Scale Events

        /// <summary>
        /// The signature matches ZedGraph's scale title event. The power-of-ten band is chosen from
        /// XAxisHighVal converted to the unit, not from the current zoom. XAxis_ScaleFormatEvent
        /// applies the same thresholds so tick labels agree with the title. Example at 10000 Hz
        /// with XAxisHighVal 600000 frames: 60000 ms is above 10^3, giving "ms (10^3)".
        /// </summary>
        public string XAxis_ScaleTitleEvent(Axis axis)
        {
            string rval = "";
            const double e0 = 1.0E+006;
            const double e1 = 1.0E+003;

            try
            {
                double val;

                switch (_axesConfig.XAxisUnitMeasure)
                {
                    case TimeUnitMeasures.Frames:
                        val = _axesConfig.XAxisHighVal;
                        if (val > e0) rval = "frames (10^6)";
                        else if (val > e1) rval = "frames (10^3)";
                        else rval = "frames";
                        break;
                    case TimeUnitMeasures.Milliseconds:
                        val = ((double)_axesConfig.XAxisHighVal / (double)_samplingRate) * 1000;
                        if (val > e0) rval = "ms (10^6)";
                        else if (val > e1) rval = "ms (10^3)";
                        else rval = "ms";
                        break;
                    case TimeUnitMeasures.Seconds:
                        val = (double)_axesConfig.XAxisHighVal / (double)_samplingRate;
                        // Seconds have no 10^6 band, and minutes add a 10^-3 band below 0.001.
                        if (val > e1) rval = "sec (10^3)";
                        else rval = "sec";
                        break;
                    case TimeUnitMeasures.Minutes:
                        val = ((double)_axesConfig.XAxisHighVal / (double)_samplingRate) / 60;
                        if (val > e1) rval = "min (10^3)";
                        else if (val < 0.001) rval = "min (10^-3)";
                        else rval = "min";
                        break;
                }
            }
            catch (Exception e)
            {
                AppMessagesManager.Instance.AddException(e);
            }
            return rval;
        }

        /// <summary>
        /// The tick value val is in frames. It is converted to the X unit and then divided by the
        /// band factor. Example at 10000 Hz, unit ms, XAxisHighVal 600000: a tick at 300000 frames
        /// is 30000 ms and is shown as 30 under "ms (10^3)". If an exception is caught, the label
        /// is "0".
        /// </summary>
        public string XAxis_ScaleFormatEvent(GraphPane pane, Axis axis, double val, int index)
        {
            double rval = 0;
            const double e0 = 1.0E+006;
            const double e1 = 1.0E+003;
            const double e2 = 1.0E-003;

            try
            {
                double temp;

                switch (_axesConfig.XAxisUnitMeasure)
                {
                    case TimeUnitMeasures.Frames:
                        temp = _axesConfig.XAxisHighVal;
                        if (temp > e0) rval = val / e0;
                        else if (temp > e1) rval = val / e1;
                        else rval = val;
                        break;
                    case TimeUnitMeasures.Milliseconds:
                        temp = ((double)_axesConfig.XAxisHighVal / (double)_samplingRate) * e1;
                        if (temp > e0) rval = ((val / (double)_samplingRate) * e1) / e0;
                        else if (temp > e1) rval = ((val / (double)_samplingRate) * e1) / e1;
                        else rval = (val / (double)_samplingRate) * e1;
                        break;
                    case TimeUnitMeasures.Seconds:
                        temp = (double)_axesConfig.XAxisHighVal / (double)_samplingRate;
                        if (temp > e1) rval = (val / (double)_samplingRate) / e1;
                        else rval = (val / (double)_samplingRate);
                        break;
                    case TimeUnitMeasures.Minutes:
                        temp = ((double)_axesConfig.XAxisHighVal / (double)_samplingRate) / 60;
                        if (temp > e1) rval = ((val / (double)_samplingRate) / 60) / e1;
                        else if (temp > e2) rval = ((val / (double)_samplingRate) / 60);
                        else rval = ((val / (double)_samplingRate) / 60) * e0;
                        break;
                }
            }
            catch (Exception e)
            {
                AppMessagesManager.Instance.AddException(e);
            }
            return rval.ToString();
        }

        public string XAxis_PsaScaleTitleEvent(Axis axis)
        {
            return "Time reltive to stimulus [" + XAxis_ScaleTitleEvent(axis) + "]";
        }

        /// <summary>
        /// Y values are held in microvolts, so for millivolts the high value is divided by 10^3
        /// before the band is chosen. Example: a high value of 2500 uV gives 2.5 and "mVolt".
        /// </summary>
        public string YAxis_ScaleTitleEvent(Axis axis)
        {
            string rval = "";
            const double e0 = 1.0E+006;
            const double e1 = 1.0E+003;


            try
            {
                double val;

                switch (_axesConfig.YAxisUnitMeasure)
                {
                    case VoltageUnitMeasures.MicroVolt:
                        val = _axesConfig.YAxisHighVal;
                        if (val > e0) rval = "uVolt (10^6)";
                        else if (val > e1) rval = "uVolt (10^3)";
                        else rval = "uVolt";
                        break;
                    case VoltageUnitMeasures.MilliVolt:
                        val = _axesConfig.YAxisHighVal / e1;
                        if (val > e0) rval = "mVolt (10^6)";
                        else if (val > e1) rval = "mVolt (10^3)";
                        else rval = "mVolt";
                        break;
                }
            }
            catch (Exception e)
            {
                AppMessagesManager.Instance.AddException(e);
            }
            return rval;
        }

        public string YAxis_ScaleFormatEvent(GraphPane pane, Axis axis, double val, int index)
        {
            double rval = 0;
            const double e0 = 1.0E+006;
            const double e1 = 1.0E+003;


            try
            {
                // The page is taken from _tabPageIndex, the selected tab, and values are converted
                // only on the recorder and replay-view pages.
                switch (_tabPageIndex)
                {
                    case AnalysisPage.RecorderPage:
                    case AnalysisPage.ReplayViewRawTabPage:
                        double temp;

                        switch (_axesConfig.YAxisUnitMeasure)
                        {
                            case VoltageUnitMeasures.MicroVolt:
                                temp = _axesConfig.YAxisHighVal;
                                if (temp > e0) rval = val / e0;
                                else if (temp > e1) rval = val / e1;
                                else rval = val;
                                break;
                            case VoltageUnitMeasures.MilliVolt:
                                temp = _axesConfig.YAxisHighVal / e1;
                                // Example: with a high value of 2500 uV in millivolts, a tick at
                                // 1200 is shown as 1.2.
                                if (temp > e0) rval = val / (e0 * e1);
                                else if (temp > e1) rval = val / e0;
                                else rval = val / e1;
                                break;
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                AppMessagesManager.Instance.AddException(e);
            }
            return rval.ToString();
        }

        #endregion

        /// <summary>
        /// SelectedIndex is cast to AnalysisPage, so tab order must match the enum values. _control
        /// becomes null when the new page has no graphs.
        /// </summary>
        public void analysisTabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            _tabPageIndex = (AnalysisPage)((TabControl) sender).SelectedIndex;
            _control = GetControl(_tabPageIndex);
        }
    }
}
