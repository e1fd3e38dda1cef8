/*
 * Declares the DisplayedData container that DrawRawTrace receives, plus two small BioCam helpers:
 * one sends the temperature setpoint and one resets a checkable menu item.
 */
using System;
using System.Windows.Forms;

using ZedGraph;
using AviFile;
	
using CybeNix.Acquisition;
using CybeNix.GUI;
using CybeNix.GUI.Forms;
using CybeNix.GUI.Controls;
using CybeNix.Common;
using CybeNix.Configurations;
using CybeNix.DataStorage;
using CybeNix.DataProcessing;
using CybeNix.DataSupport;
using CybeNix;
using CybeNix.Diagnostic;
using static CybeNix.Common.Utilities;
using CybeNix.Devices;
using System.Reflection.Emit;


namespace CybeNix.GUI.UserControls
{
	/// <summary>
	/// The user control that contains recording -related  controls.
	/// It's performing rundown of Acquisition controller and gathers user inputs.
	/// </summary>
    public partial class RecRepControl : AnalysisControlBase, IDisposable
    {
        /// <summary>
        /// A plain holder with public arrays. When DrawRawTrace receives one, it is also passed
        /// half the length of x as a separate argument.
        /// </summary>
        public class DisplayedData
        {
            public ChCoord[] chCoords;
            public double[]   x;
            public double[][] y;
            public LineObj[][] spikeEvents;
        }

        #region BioCam

        bool ApplyTemperature()
        {
            // Sends the numeric input's value, converted to double, to the device and returns the
            // device's bool result; AcqController.BioCam must be set.
            return AcqController.BioCam.SetTemperature((double)TemperatureInput.Value);            
        }

	    void ResetMenuItem()
	    {            
	        // The item ends up enabled and unchecked whatever its earlier state.
	        CheckableMenuItem.Enabled = true;
            CheckableMenuItem.Checked = false;
	    }
	    #endregion 
    }
}
