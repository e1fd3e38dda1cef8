/*
 * Holds the time (x) and voltage (y) axis ranges for plotting a recording. Each axis has hard
 * limits (min/max) and a displayed window (low/high), all stored in that axis's current unit of
 * measure. The constructor copies the sampling rate and frame count, then SetXAxis and SetYAxis
 * choose defaults by source file format. The Disp setters clamp the window to the limits. The unit
 * setters rescale the stored values into the new unit, and the Set…(value, unit) methods convert a
 * caller's value into the current unit before assigning it. XAxisLowVal/HighVal turn the window
 * back into frames, and YAxisLowVal/HighVal into microvolts.
 */
using System;
using CybeNix.Common;
using CybeNix.DataStorage;

namespace CybeNix.GUI
{
    [Serializable()]
    public class AxisConfiguration
    {
        /// <summary>
        /// Read by every x-axis conversion between frames and time units, so it must be set before
        /// any x factor is computed.
        /// </summary>
        double samplingRate;
        /// <summary>
        /// Frame count of the recording; it becomes the x maximum when the unit switches to frames.
        /// </summary>
        long nFrames;
        /// <summary>
        /// Hard x limits in xAxisUnitMeasure units; the x Disp setters clamp against them.
        /// </summary>
        double xAxisMinVal;
        double xAxisMaxVal;
        /// <summary>
        /// Displayed x window in the current unit; XAxisLowVal and XAxisHighVal convert it to frame
        /// indices.
        /// </summary>
        double xAxisLowValDisp;
        double xAxisHighValDisp;
        TimeUnitMeasures xAxisUnitMeasure;

        /// <summary>
        /// Hard y limits in yAxisUnitMeasure units, used as clamps by the y Disp setters.
        /// </summary>
        double yAxisMinVal;
        double yAxisMaxVal;
        double yAxisLowValDisp;     // equals to the axis low physical value setting
        double yAxisHighValDisp;    // equals to the axis high physical value setting
        VoltageUnitMeasures yAxisUnitMeasure;

        #region ---  Properties  ---
        public double SamplingRate
        {
            get { return samplingRate; }
            set { samplingRate = value; }
        }
        public double XAxisMinVal
        {
            get { return xAxisMinVal; }
            set { xAxisMinVal = value; }
        }
        public double XAxisMaxVal
        {
            get { return xAxisMaxVal; }
            set { xAxisMaxVal = value; }
        }
        /// <summary>
        /// Converts the displayed low bound into frames and truncates. For example, at 10000 Hz in
        /// milliseconds the factor is 10, so 12.34 ms becomes 123.4 and then 123.
        /// </summary>
        public long XAxisLowVal
        {
            get
            {
                double axisUnit = GetXAxisUnitConversionFactor();
                return (long)(xAxisLowValDisp * axisUnit);
            }
        }
        public long XAxisHighVal
        {
            get
            {
                double axisUnit = GetXAxisUnitConversionFactor();
                return (long)(xAxisHighValDisp * axisUnit);
            }
        }
        public double XAxisLowValDisp
        {
            get { return xAxisLowValDisp; }
            set
            {
                // Values below xAxisMinVal are raised to it; every other value is stored as given.
                if (value < xAxisMinVal) xAxisLowValDisp = xAxisMinVal;
                else xAxisLowValDisp = value;
            }
        }
        public string XAxisLowValDispText
        {
            get
            {
                // The format string comes from the Info attribute value on the current unit's enum
                // member, passed as an int to GetFormatString.
                string formatString = CybeNix.Common.Utilities.GetFormatString((int)InfoAttribute.GetInfo(xAxisUnitMeasure));
                return xAxisLowValDisp.ToString(formatString);
            }
        }
        public double XAxisHighValDisp
        {
            get { return xAxisHighValDisp; }
            set
            {
                // Values above xAxisMaxVal are lowered to it; every other value is stored as
                // given.
                if (value > xAxisMaxVal) xAxisHighValDisp = xAxisMaxVal;
                else xAxisHighValDisp = value;
            }
        }
        public string XAxisHighValDispText
        {
            get
            {
                string formatString = CybeNix.Common.Utilities.GetFormatString((int)InfoAttribute.GetInfo(xAxisUnitMeasure));
                return xAxisHighValDisp.ToString(formatString);
            }
        }
        /// <summary>
        /// Width of the window in frames, computed from the two truncated bounds; for example, 123
        /// and 456 give 333.
        /// </summary>
        public double XAxisInterval
        {
            get { return XAxisHighVal - XAxisLowVal; }
        }
        public TimeUnitMeasures XAxisUnitMeasure
        {
            get { return xAxisUnitMeasure; }
            set
            {
                // The factor is taken from the old unit to the new one, so this call must come
                // before the field is overwritten.
                double unitConversionFactor = CybeNix.Common.Utilities.Converters.GetConversionFactor(xAxisUnitMeasure,
                                                                                       value, samplingRate);
                this.xAxisUnitMeasure = value;
                xAxisMinVal = 0;
                // Switching to frames sets the maximum to the exact frame count instead of scaling
                // the old maximum; the minimum is always reset to 0.
                xAxisMaxVal = value == TimeUnitMeasures.Frames ? nFrames : (xAxisMaxVal * unitConversionFactor);
                // The window is scaled directly, so the clamping in the Disp setters is not
                // applied here.
                xAxisLowValDisp *= unitConversionFactor;
                xAxisHighValDisp *= unitConversionFactor;
            }
        }
        public double YAxisMinVal
        {
            get { return yAxisMinVal; }
            set { yAxisMinVal = value; }
        }
        public double YAxisMaxVal
        {
            get { return yAxisMaxVal; }
            set { yAxisMaxVal = value; }
        }
        public double YAxisLowVal
        {
            get
            {
                // The factor is microvolts per unit: in millivolts it is 1000, so a low bound of
                // 0.5 becomes 500.
                int axisUnit = GetYAxisUnitConversionFactor();
                return yAxisLowValDisp * axisUnit;
            }
        }
        public double YAxisHighVal
        {
            get
            {
                int axisUnit = GetYAxisUnitConversionFactor();
                return yAxisHighValDisp * axisUnit;
            }
        }
        public double YAxisLowValDisp
        {
            get { return yAxisLowValDisp; }
            set
            {
                if (value < yAxisMinVal) yAxisLowValDisp = yAxisMinVal;
                else yAxisLowValDisp = value;
            }
        }
        public string YAxisLowValDispText
        {
            get
            {
                string formatString = CybeNix.Common.Utilities.GetFormatString((int)InfoAttribute.GetInfo(yAxisUnitMeasure));
                return yAxisLowValDisp.ToString(formatString);
            }
        }
        public double YAxisHighValDisp
        {
            get { return yAxisHighValDisp; }
            set
            {
                if (value > yAxisMaxVal) yAxisHighValDisp = yAxisMaxVal;
                else yAxisHighValDisp = value;
            }
        }
        public string YAxisHighValDispText
        {
            get
            {
                string formatString = CybeNix.Common.Utilities.GetFormatString((int)InfoAttribute.GetInfo(yAxisUnitMeasure));
                return yAxisHighValDisp.ToString(formatString);
            }
        }
        public double YAxisInterval
        {
            get { return YAxisHighVal - YAxisLowVal; }
        }
        public VoltageUnitMeasures YAxisUnitMeasure
        {
            get { return yAxisUnitMeasure; }
            set
            {
                // Voltage conversion needs no sampling rate. As on the x axis, the factor is taken
                // before the unit field changes, and both the limits and the window are rescaled.
                double unitConversionFactor = CybeNix.Common.Utilities.Converters.GetConversionFactor(yAxisUnitMeasure, value);

                this.yAxisUnitMeasure = value;

                yAxisMinVal *= unitConversionFactor;
                yAxisMaxVal *= unitConversionFactor;

                yAxisLowValDisp *= unitConversionFactor;
                yAxisHighValDisp *= unitConversionFactor;
            }
        }
        #endregion

        public AxisConfiguration(MeaRecInfo meaRecInfo)
        {
            // The sampling rate must be stored before SetXAxis runs, because
            // GetXAxisUnitConversionFactor reads the field rather than meaRecInfo.
            this.samplingRate = meaRecInfo.SamplingRate;
            this.nFrames = meaRecInfo.NRecFrames;

            SetXAxis(meaRecInfo);
            SetYAxis(meaRecInfo);
        }

        /// <summary>
        /// The defaults depend on the source format. For MCRack, the high and maximum values
        /// cover the whole recording.
        /// </summary>
        private void SetXAxis(MeaRecInfo meaRecInfo)
        {
            switch (meaRecInfo.SourceFileFormat)
            {
                case DataFileFormat.MCRack:
                    {
                        xAxisUnitMeasure = (TimeUnitMeasures)(ConstDisplaying.GeneralFileDefaultAxisProp.X_AXIS_UNIT_MEASURE);

                        double axisUnit = GetXAxisUnitConversionFactor();
                        // The default constant is divided by frames per unit, which treats it as
                        // frames. For example, a value of 1000 at 10000 Hz in milliseconds gives
                        // 100.
                        xAxisLowValDisp = ConstDisplaying.GeneralFileDefaultAxisProp.X_AXIS_MIN_DISP / axisUnit;

                        xAxisMinVal = 0;
                        // Ceiling rounds the recording length up to whole units: 25001 frames at
                        // 10000 Hz in seconds gives 2.5001, which becomes 3, so the range covers
                        // the final partial unit.
                        xAxisHighValDisp = Math.Ceiling((double)(meaRecInfo.NRecFrames / axisUnit));
                        xAxisMaxVal = xAxisHighValDisp;
                        break;
                    }
                case DataFileFormat.Brw:
                    {
                        xAxisUnitMeasure = (TimeUnitMeasures)(ConstDisplaying.BrwFileDefaultAxisProp.X_AXIS_UNIT_MEASURE);

                        double axisUnit = GetXAxisUnitConversionFactor();
                        xAxisLowValDisp = ConstDisplaying.BrwFileDefaultAxisProp.X_AXIS_MIN_DISP / axisUnit;
                        xAxisMinVal = 0;
                        xAxisHighValDisp = Math.Ceiling((double)(meaRecInfo.NRecFrames / axisUnit));
                        xAxisMaxVal = xAxisHighValDisp;
                        break;
                    }
                default:
                    {
                        // This branch neither assigns xAxisUnitMeasure nor the low bound, so both
                        // keep their current values: the enum's zero value and 0 when called from
                        // the constructor.
                        double axisUnit = GetXAxisUnitConversionFactor();
                        xAxisMinVal = 0;
                        xAxisHighValDisp = Math.Ceiling((double)(meaRecInfo.NRecFrames / axisUnit));
                        xAxisMaxVal = xAxisHighValDisp;
                        break;
                    }
            }
        }

        /// <summary>
        /// Public, so it can be called again to reset the Y axis for a recording. For MCRack, the
        /// high and maximum values come from the general defaults.
        /// </summary>
        public void SetYAxis(MeaRecInfo meaRecInfo)
        {
            switch (meaRecInfo.SourceFileFormat)
            {
                case DataFileFormat.MCRack:
                    {
                        // The default unit constant is cast to the voltage enum, and the divisor
                        // below depends on that choice.
                        yAxisUnitMeasure = (VoltageUnitMeasures)(ConstDisplaying.GeneralFileDefaultAxisProp.Y_AXIS_UNIT_MEASURE);

                        int axisUnit = GetYAxisUnitConversionFactor();
                        yAxisLowValDisp = ConstDisplaying.GeneralFileDefaultAxisProp.Y_AXIS_MIN_DISP / axisUnit;

                        yAxisMinVal = yAxisLowValDisp;
                        yAxisHighValDisp = ConstDisplaying.GeneralFileDefaultAxisProp.Y_AXIS_MAX_DISP / axisUnit;
                        yAxisMaxVal = yAxisHighValDisp;
                        break;
                    }
                case DataFileFormat.Brw:
                    {
                        yAxisUnitMeasure = (VoltageUnitMeasures)(ConstDisplaying.BrwFileDefaultAxisProp.Y_AXIS_UNIT_MEASURE);

                        int axisUnit = GetYAxisUnitConversionFactor();
                        // The recording's own voltage extremes set both the window and the limits,
                        // divided into the display unit; for example, −2000 becomes −2 in
                        // millivolts.
                        yAxisLowValDisp = meaRecInfo.MinVoltage / axisUnit;
                        yAxisMinVal = yAxisLowValDisp;
                        yAxisHighValDisp = meaRecInfo.MaxVoltage / axisUnit;
                        yAxisMaxVal = yAxisHighValDisp;
                        break;
                    }
                default:
                    {
                        int axisUnit = GetYAxisUnitConversionFactor();
                        // The minimum is copied from the current low window, which this branch
                        // does not reset, and the unit is also left unchanged.
                        yAxisMinVal = yAxisLowValDisp;
                        yAxisHighValDisp = ConstDisplaying.GeneralFileDefaultAxisProp.Y_AXIS_MAX_DISP / axisUnit;
                        yAxisMaxVal = yAxisHighValDisp;
                        break;
                    }
            }
        }

        /// <summary>
        /// Converts from the caller's unit into the current y unit and then assigns. The Min/Max
        /// setters store the value without checks, while the Disp variants below are clamped.
        /// </summary>
        public void SetYAxisMaxVal(double value, VoltageUnitMeasures unitMeasure)
        {
            double conversionFactor = CybeNix.Common.Utilities.Converters.GetConversionFactor(unitMeasure, yAxisUnitMeasure);
            value *= conversionFactor;
            YAxisMaxVal = value;
        }
        public void SetYAxisMinVal(double value, VoltageUnitMeasures unitMeasure)
        {
            double conversionFactor = CybeNix.Common.Utilities.Converters.GetConversionFactor(unitMeasure, yAxisUnitMeasure);
            value *= conversionFactor;
            YAxisMinVal = value;
        }
        public void SetYAxisHighValDisp(double value, VoltageUnitMeasures unitMeasure)
        {
            double conversionFactor = CybeNix.Common.Utilities.Converters.GetConversionFactor(unitMeasure, yAxisUnitMeasure);
            value *= conversionFactor;
            YAxisHighValDisp = value;
        }
        public void SetYAxisLowValDisp(double value, VoltageUnitMeasures unitMeasure)
        {
            double conversionFactor = CybeNix.Common.Utilities.Converters.GetConversionFactor(unitMeasure, yAxisUnitMeasure);
            value *= conversionFactor;
            YAxisLowValDisp = value;
        }

        /// <summary>
        /// X conversions pass the sampling rate because converting between frames and time units
        /// depends on it.
        /// </summary>
        public void SetXAxisMaxVal(double value, TimeUnitMeasures unitMeasure)
        {
            double conversionFactor = CybeNix.Common.Utilities.Converters.GetConversionFactor(unitMeasure,
                                      this.xAxisUnitMeasure, this.samplingRate);
            value *= conversionFactor;
            XAxisMaxVal = value;
        }
        public void SetXAxisMinVal(double value, TimeUnitMeasures unitMeasure)
        {
            double conversionFactor = CybeNix.Common.Utilities.Converters.GetConversionFactor(unitMeasure, 
                                      this.xAxisUnitMeasure, this.samplingRate);
            value *= conversionFactor;
            XAxisMinVal = value;
        }
        /// <summary>
        /// Goes through the XAxisHighValDisp setter, so after conversion the value is capped at
        /// xAxisMaxVal.
        /// </summary>
        public void SetXAxisHighValDisp(double value, TimeUnitMeasures unitMeasure)
        {
            double conversionFactor = CybeNix.Common.Utilities.Converters.GetConversionFactor(unitMeasure,
                                      this.xAxisUnitMeasure, this.samplingRate);
            value *= conversionFactor;
            XAxisHighValDisp = value;
        }
        public void SetXAxisLowValDisp(double value, TimeUnitMeasures unitMeasure)
        {
            double conversionFactor = CybeNix.Common.Utilities.Converters.GetConversionFactor(unitMeasure,
                                      this.xAxisUnitMeasure, this.samplingRate);
            value *= conversionFactor;
            XAxisLowValDisp = value;
        }

        /// <summary>
        /// Returns the display text that the Info attribute attaches to the current time unit.
        /// </summary>
        public string GetXAxisUnitMeasureString()
        {
            return InfoAttribute.GetText((TimeUnitMeasures)xAxisUnitMeasure);
        }
        public string GetYAxisUnitMeasureString()
        {
            return InfoAttribute.GetText((VoltageUnitMeasures)yAxisUnitMeasure);
        }

        /// <summary>
        /// Frames per one unit of the current x measure. At 25000 Hz, seconds give 25000 and
        /// minutes give 1500000; any unit not listed yields 0.
        /// </summary>
        private double GetXAxisUnitConversionFactor()
        {
            double axisUnit = 0;
            switch (xAxisUnitMeasure)
            {
                case TimeUnitMeasures.Frames: axisUnit = 1; break;
                case TimeUnitMeasures.Milliseconds: axisUnit = 0.001 * this.samplingRate; break;
                case TimeUnitMeasures.Seconds: axisUnit = this.samplingRate; break;
                case TimeUnitMeasures.Minutes: axisUnit = this.samplingRate * 60; break;
            }
            return axisUnit;
        }
        /// <summary>
        /// Microvolts per one unit of the current y measure; any unit other than the two listed
        /// yields 0.
        /// </summary>
        private int GetYAxisUnitConversionFactor()
        {
            int axisUnit = 0;
            switch (this.yAxisUnitMeasure)
            {
                case VoltageUnitMeasures.MicroVolt: axisUnit = 1; break;
                case VoltageUnitMeasures.MilliVolt: axisUnit = 1000; break;
            }
            return axisUnit;
        }
    }
}
