using System;

namespace CybeNix.Acquisition
{
    /// <summary>
    /// Event args used inside acquisition server
    /// </summary>
    public class BioChipTemperatureChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Temperature value
        /// </summary>
        public readonly double Temp;

        /// <summary>
        /// Remains null when the single-value constructor is used, so listeners must check it
        /// before reading.
        /// </summary>
        public readonly double[] TempHistory;
        public BioChipTemperatureChangedEventArgs(double temp)
        {
            this.Temp = temp;
        }

        public BioChipTemperatureChangedEventArgs(double temp, double[] tempHistory)
        {
            this.Temp = temp;
            this.TempHistory = tempHistory;
        }
    }
}
