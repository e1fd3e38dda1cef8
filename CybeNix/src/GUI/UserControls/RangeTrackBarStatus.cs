/*
 * Holds a read-only copy of a range track bar's state: its decimal places, its range bounds, and
 * its low and high values. The constructor sets them once, and the class exposes them only through
 * getters.
 */
namespace CybeNix.GUI.UserControls
{
    /// <summary>
    /// A snapshot of a RangeTrackBar: its range, its low and high values and its decimal places.
    /// </summary>
    public class RangeTrackBarStatus
    {
        #region Fields
        private int decimalPlaces;
        private double minimum;
        private double maximum;
        private double lowValue;
        private double highValue;
        #endregion

        #region Properties
        public int DecimalPlaces
        {
            get { return decimalPlaces; }
        }
        public double Minimum
        {
            get { return minimum; }
        }
        public double Maximum
        {
            get { return maximum; }
        }
        public double LowValue
        {
            get { return lowValue; }
        }
        public double HighValue
        {
            get { return highValue; }
        }
        #endregion

        /// <summary>
        /// Stores the arguments as given and never checks them, so the caller must pass lowValue
        /// and highValue in the intended order and range.
        /// </summary>
        public RangeTrackBarStatus(int decimalPlaces, double minimum, double maximum, double lowValue, double highValue)
        {
            this.decimalPlaces = decimalPlaces;
            this.minimum = minimum;
            this.maximum = maximum;
            this.lowValue = lowValue;
            this.highValue = highValue;
        }
    }
}
