using System;
using System.ComponentModel;
using System.Windows.Forms;

using ZedGraph;
using System.Reflection;
using System.Linq;
using CybeNix.Common;
using static CybeNix.Common.Utilities;
using CybeNix.Devices;

namespace CybeNix.GUI
{
    /// <summary>
    /// Defines a new type: GraphData, which includes all the data that distinguish the active graph(s) at a specific time in 
    /// the current <see cref="AnalysisPage"/>. GraphData can handle one or more graphs, each one with its own
    /// linked object data, and method to associated specific user operations among the graph's context menu MenuItems.
    /// </summary>
    public class GraphData
    {
        private MeaFamily family;
        private ChLabelingConventions labelingConvention;
        private AnalysisPage page;
        /// <summary>
        /// A Collection containing the hosting page's ZedGraphControl. A Collection is defined within the GraphData class
        /// to allow for the management of one ore more graphs associated with a specific type of data in the page 
        /// (e.g. a GraphData instance containing a single graph for a waveform, of multiple graphs to display
        /// the trend chart of the respective channels).
        /// </summary>
        private ZedGraphControl[] graphs;
        /// <summary>
        /// An array of objects associated with each graph. These objects are used to differentiate the graph context menus 
        /// (i.e. Waveform<see cref="ChCoord"/> (electrode) menu has some options that are not shared with a generic
        /// graph), according to the type of data within the graph.
        /// </summary>
        private object[] linkedObjects;

        private GraphAssets[] assets;

        private FilteredPeakDetectedPointList[] filteredLists;

        private ToolTip toolTip;

        public AnalysisPage AnalysisPage
        {
            get { return page; }
        }

        public int NGraphs
        {
            get { return graphs.Length; }
        }

        public ZedGraphControl[] Graphs
        {
            get { return graphs; }
        }
        public object[] LinkedObjs
        {
            get { return linkedObjects; }
        }
        public GraphAssets[] GraphAssets
        {
            get { return assets; }
        }
        public FilteredPeakDetectedPointList[] FiltList
        {
            get { return filteredLists; }
        }

        public bool IsEmpty
        {
            get { return (graphs.Length == 0); }
        }

        public bool IsSingleGraph
        {
            get { return (graphs.Length == 1); }
        }

        /// <summary>
        /// An object that is not linked gives index -1, and the array access then throws.
        /// </summary>
        public ZedGraphControl this[object linkedObj]
        {
            get { return graphs[IndexOf(linkedObj)]; }
        }

        public object this[ZedGraphControl zgcTmp]
        {
            get { return linkedObjects[IndexOf(zgcTmp)]; }
        }

        public GraphData(MeaFamily meaFamily, ChLabelingConventions channelLabelingConvention, AnalysisPage analysisPage,
            int noOfGraphs, object[] linkedObjs, params GraphAssets[] graphAssets)
        {

            // A null or empty linkedObjs or graphAssets means none were given, and a null-filled
            // array of noOfGraphs is used instead. A given array is kept as passed, not copied.
            if (linkedObjs != null && linkedObjs.Length != 0)
            {
                if (linkedObjs.Length != noOfGraphs)
                    throw new ArgumentException("When specified, the number of objects linked to a graph must equals the number of graphs.");
            }
            if (graphAssets != null && graphAssets.Length != 0)
            {
                if (graphAssets.Length != noOfGraphs)
                    throw new ArgumentException("When specified, the number of GraphAssets linked to a graph must equals the number of graphs.");
            }

            family = meaFamily;
            labelingConvention = channelLabelingConvention;
            page = analysisPage;

            graphs = new ZedGraphControl[noOfGraphs];
            for (int graphID = 0; graphID < noOfGraphs; graphID++)
                graphs[graphID] = new ZedGraphControl();

            linkedObjects = linkedObjs != null && linkedObjs.Length != 0 ? linkedObjs : new object[noOfGraphs];
            assets = graphAssets != null && graphAssets.Length != 0 ? graphAssets : new GraphAssets[noOfGraphs];

            filteredLists = new FilteredPeakDetectedPointList[noOfGraphs];
            toolTip = new ToolTip();
            // Delays are in milliseconds: the title shows after half a second and stays for one
            // second.
            toolTip.InitialDelay = 500;
            toolTip.ReshowDelay = 500;
            toolTip.AutoPopDelay = 1000;

            // Runs after graphs and linkedObjects are set, because GetGraphTitle finds each
            // control in graphs and reads its linked object.
            for (int i = 0; i < noOfGraphs; i++)
                toolTip.SetToolTip(graphs[i], GetGraphTitle(graphs[i]));
        }
        /// <summary>
        /// Adds one or more new graph(s) and a link to one or more new object(s) to the GraphData object for newly re-launched <see cref="AnalysisPage"/>s.
        /// </summary>
        /// <param name="noOfNewGraphs">parallel new graphs</param>
        /// <param name="newLinkedObjs">parallel new objects</param>
        /// <param name="newGraphAssets">parallel new assets</param>
        public void AddGraphsData(int noOfNewGraphs, object[] newLinkedObjs, params GraphAssets[] newGraphAssets)
        {

            if (newLinkedObjs != null && newLinkedObjs.Length != 0)
            {
                if (newLinkedObjs.Length != noOfNewGraphs)
                    throw new ArgumentException("When specified, the number of objects linked to a graph must equals the number of graphs.");
            }
            if (newGraphAssets != null && newGraphAssets.Length != 0)
            {
                if (newGraphAssets.Length != noOfNewGraphs)
                    throw new ArgumentException("When specified, the number of GraphAssets linked to a graph must equals the number of graphs.");
            }

            ZedGraphControl[] newGraphs = new ZedGraphControl[noOfNewGraphs];
            for (int graphID = 0; graphID < noOfNewGraphs; graphID++)
                newGraphs[graphID] = new ZedGraphControl();

            FilteredPeakDetectedPointList[] newFiltLists = new FilteredPeakDetectedPointList[noOfNewGraphs];

            // Without linked objects the new graphs are appended at the end, with null linked
            // objects and, if no assets are given, null assets.
            if (newLinkedObjs == null || newLinkedObjs.Length == 0)
            {
                graphs = ManageArrays.CombineArrays(graphs, newGraphs) as ZedGraphControl[];
                linkedObjects = ManageArrays.CombineArrays(linkedObjects, new object[noOfNewGraphs]) as object[];
                filteredLists = ManageArrays.CombineArrays(filteredLists, newFiltLists) as FilteredPeakDetectedPointList[];
                assets = newGraphAssets != null && newGraphAssets.Length != 0 ?
                    ManageArrays.CombineArrays(assets, newGraphAssets) as GraphAssets[] :
                    ManageArrays.CombineArrays(assets, new GraphAssets[noOfNewGraphs]) as GraphAssets[];
            }
            else
            {
                int[] positions, oldpositions;

                linkedObjects = MergeArrays(linkedObjects, newLinkedObjs, out positions, out oldpositions) as object[];
                graphs = ManageArrays.CombineArrays(graphs, newGraphs, positions, oldpositions) as ZedGraphControl[];
                filteredLists = ManageArrays.CombineArrays(filteredLists, newFiltLists, positions, oldpositions) as FilteredPeakDetectedPointList[];
                assets = newGraphAssets != null && newGraphAssets.Length != 0 ?
                    ManageArrays.CombineArrays(assets, newGraphAssets, positions, oldpositions) as GraphAssets[] :
                    ManageArrays.CombineArrays(assets, new GraphAssets[noOfNewGraphs], positions, oldpositions) as GraphAssets[];
            }

            // Runs after the arrays are merged: GetGraphTitle throws for a control that is not yet
            // in graphs.
            for (int i = 0; i < noOfNewGraphs; i++)
                toolTip.SetToolTip(newGraphs[i], GetGraphTitle(newGraphs[i]));
        }
        /// <summary>
        /// Removes one or more graph(s) from the GraphData object, subsequently deleting them from the <see cref="AnalysisPage"/>
        /// This method has a single parameter, i.e., array of the linkedObjs (of a certain type e.g. ChCoord, UserCluster...) associated with the
        /// graphs to be removed.
        /// </summary>
        /// <param name="linkedObjs"></param>
        public void RemoveGraphsData(object[] linkedObjs)
        {
            // All indices are found and the controls disposed before any array shrinks, so every
            // index refers to the unchanged arrays. The four arrays are then cut at the same
            // positions to keep them parallel.
            int[] positions = new int[linkedObjs.Length];
            for (int i = 0; i < linkedObjs.Length; i++)
            {
                int position = IndexOf(linkedObjs[i]);
                // An unknown object throws, but graphs found earlier in the loop are already
                // disposed by then.
                if (position == -1)
                    throw new ArgumentException("No such object linked to a graph has been found.");
                positions[i] = position;
                ((Component)graphs[positions[i]]).Dispose();
            }
            graphs = ManageArrays.RemoveItems(graphs, positions) as ZedGraphControl[];
            linkedObjects = ManageArrays.RemoveItems(linkedObjects, positions) as object[];
            filteredLists = ManageArrays.RemoveItems(filteredLists, positions) as FilteredPeakDetectedPointList[];
            assets = ManageArrays.RemoveItems(assets, positions) as GraphAssets[];
        }
        /// <summary>
        /// Removes all the graph(s) from the GraphData object.
        /// </summary>
        public void RemoveAll()
        {
            DisposeAll();
        }

        /// <summary>
        /// Builds the merged linked-object order and two index maps that CombineArrays uses to move
        /// graphs, filtered lists and assets the same way. The kind of merge is chosen from
        /// newArray[0] alone, so newArray must not be empty. In the ChCoord branch every existing
        /// entry must also cast to ChCoord, or ConvertAll throws.
        /// </summary>
        private object[] MergeArrays(object[] oldArray, object[] newArray, out int[] positions, out int[] oldpositions)
        {
            bool isChCoordArray = newArray[0].GetType() == typeof(ChCoord);

            ChCoord[] oldChCoords, newChCoords;

            if (isChCoordArray)
            {
                oldChCoords = Array.ConvertAll(oldArray, item => (ChCoord)item);
                newChCoords = Array.ConvertAll(newArray, item => (ChCoord)item);
                ChCoord[] chcs = ManageChCoords.SortAndCombineChCoords(oldChCoords, newChCoords, ConstLookUpTables.GetLookUpTable(family),
                    out positions, out oldpositions);
                return Array.ConvertAll(chcs, item => item as object);
            }
            else
            {
                // The non-ChCoord branch keeps the existing order and appends the new objects.
                // With 2 existing and 3 new, positions is {0,1} for the existing items and
                // oldpositions is {2,3,4} for the new ones.
                object[] sortedArrays = new object[oldArray.Length + newArray.Length];
                Array.Copy(oldArray, sortedArrays, oldArray.Length);
                Array.Copy(newArray, 0, sortedArrays, oldArray.Length, newArray.Length);
                positions = new int[oldArray.Length];
                oldpositions = new int[newArray.Length];
                int i = 0;
                for (int j = 0; j < positions.Length; j++)
                    positions[j] = i++;
                for (int j = 0; j < oldpositions.Length; j++)
                    oldpositions[j] = i++;
                return sortedArrays;
            }
        }
        /// <summary>
        /// return index in GraphData
        /// </summary>
        public int IndexOf(object linkedObj)
        {
            int index = -1;
            if (linkedObj.GetType() == typeof(ChCoord))
                for (int i = 0; i < linkedObjects.Length; i++)
                {
                    if ((ChCoord)linkedObjects[i] == (ChCoord)linkedObj)
                    {
                        index = i;
                        break;
                    }
                }
            else if (linkedObj.GetType() == typeof(UserCluster))
                for (int i = 0; i < linkedObjects.Length; i++)
                {
                    if ((UserCluster)linkedObjects[i] == (UserCluster)linkedObj)
                    {
                        index = i;
                        break;
                    }
                }
            return index;
        }
        /// <summary>
        /// return index in GraphData
        /// </summary>
        public int IndexOf(ZedGraphControl zgc)
        {
            int index = -1;
            for (int i = 0; i < graphs.Length; i++)
                if (graphs[i] == zgc)
                {
                    index = i;
                    break;
                }
            return index;
        }
        /// <summary>
        /// All four arrays are replaced by empty arrays after the controls are disposed, so they
        /// stay parallel and IsEmpty is true.
        /// </summary>
        public void DisposeAll()
        {
            for (int i = 0; i < graphs.Length; i++)
            {
                if (graphs[i] != null)
                { ((Component)graphs[i]).Dispose(); }
                if (filteredLists[i] != null)
                { filteredLists[i] = null; }
            }
            graphs = new ZedGraphControl[0];
            filteredLists = new FilteredPeakDetectedPointList[0];
            linkedObjects = new object[0];
            assets = new GraphAssets[0];
        }
        public string GetGraphTitle(ZedGraphControl zgc)
        {
            int index = IndexOf(zgc);

            if (index == -1)
                throw new ArgumentException("the specified graph is not contained within GraphData.");

            // An empty linkedObjects has no entry for any graph index.
            if (linkedObjects.Length != 0)
            {
                if (linkedObjects[index] != null)
                {
                    if (linkedObjects[index] is ChCoord)
                        return ManageChCoords.GetChannelLabel(labelingConvention, (ChCoord)linkedObjects[index]);
                    else if (linkedObjects[index] is UserCluster)
                        return ((Cluster)(UserCluster)linkedObjects[index]).Name;
                }
            }
            // Graphs with no linked object, or with a type other than ChCoord or UserCluster, get
            // an empty title.
            return "";
        }
        /// <summary>
        /// Determines whether the graphData is of a specific type of "LinkedObject" (e.g. ChCoord, UserCluster...).
        /// </summary>
        /// <param name="type">Object type</param>
        public bool IsLinkedObjectOfType(Type type)
        {
            // True when the element type of the array is the given type, or when every entry is
            // exactly of that type.
            if (linkedObjects == null || linkedObjects.Length == 0)
                return false;
            else
                return linkedObjects.GetType().GetElementType() == type ||
                    linkedObjects.All(item => item != null && item.GetType() == type);
        }
        /// <summary>
        /// Whether a particular button is enabled for the active specific <see cref="AnalysisPage"/>.
        /// </summary>
        public bool IsGraphItemAllowed(GraphItemTypes graphItemType)
        {
            // The page value's name is used to find the matching field on its own type, and the
            // AnalysisTabPageAttribute is read from that field. A page value with no such field or
            // attribute throws. A null AllowedGraphItemTypes allows nothing.
            FieldInfo info = page.GetType().GetField(page.ToString());
            AnalysisTabPageAttribute attr = (AnalysisTabPageAttribute)Attribute.GetCustomAttribute(info, typeof(AnalysisTabPageAttribute));
            if (attr.AllowedGraphItemTypes != null)
                return attr.AllowedGraphItemTypes.Contains<GraphItemTypes>(graphItemType);
            return false;
        }
    }

    /// <summary>
    /// Defines a new object, which includes axes titles and graph Title. This object can be linked to GraphData through usage of constructors that specify graph assets
    /// </summary>
    public class GraphAssets
    {
        private string title;
        /// <summary>
        /// Name of upper title
        /// </summary>
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        private string xAxisTitle;
        /// <summary>
        /// Name of x-axis
        /// </summary>
        public string XAxisTitle
        {
            get { return xAxisTitle; }
            set { xAxisTitle = value; }
        }

        private string yAxisTitle;
        /// <summary>
        /// Name of y-axis
        /// </summary>
        public string YAxisTitle
        {
            get { return yAxisTitle; }
            set { yAxisTitle = value; }
        }

        /// <summary>
        /// Sets axes titles and main title of graph
        /// </summary>
        /// <param name="title">Main title</param>
        /// <param name="xAxisTitle">X-Axis Title</param>
        /// <param name="yAxisTitle">Y-Axis Title</param>
        public GraphAssets(string title, string xAxisTitle, string yAxisTitle)
        {
            this.title = title;
            this.xAxisTitle = xAxisTitle;
            this.yAxisTitle = yAxisTitle;
        }
    }

    public class Keyboard
    {
        [System.Runtime.InteropServices.DllImport("user32", EntryPoint = "GetKeyState")]
        private static extern short ReadKeyState(int Key);

        /// <summary>
        /// Private so the class is used only through its static method.
        /// </summary>
        private Keyboard()
        { }

        /// <summary>
        /// GetKeyState returns a short whose high-order bit is set while the key is down and whose
        /// low-order bit is set while it is toggled. BitConverter gives the bytes in machine order,
        /// so on little-endian Windows databytes[1] is the high byte and databytes[0] the low byte.
        /// </summary>
        public static KeyState GetKeyState(Keys key)
        {
            short keydata;
            try
            {
                keydata = ReadKeyState((int)key);
            }
            catch (Exception e) when (e is EntryPointNotFoundException || e is DllNotFoundException)
            {
                // Without user32 (Mono on Linux) the key state cannot be read: no key reads as held.
                keydata = 0;
            }
            byte[] databytes = BitConverter.GetBytes(keydata);
            bool ispressed = databytes[1] > 0;
            bool istoggled = databytes[0] > 0;
            return new KeyState(key, ispressed, istoggled);
        }
    }

    public struct KeyState
    {
        //Key being read
        private Keys key;

        //Is key pressed
        private bool isPressed;

        //Is key toggled
        private bool isToggled;

        public KeyState(Keys key, bool ispressed, bool istoggled)
        {
            this.key = key;
            this.isPressed = ispressed;
            this.isToggled = istoggled;
        }

        /// <summary>
        /// Keys.None with both flags false, the same values as default(KeyState).
        /// </summary>
        public static KeyState Default
        {
            get { return new KeyState(Keys.None, false, false); }
        }

        /// <summary>
        /// Key being read
        /// </summary>
        public Keys Key
        {
            get { return key; }
        }

        public bool IsPressed
        {
            get { return isPressed; }
        }

        public bool IsToggled
        {
            get { return isToggled; }
        }
    }
}
