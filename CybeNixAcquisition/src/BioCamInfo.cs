/*
 * Converts a millivolt offset into signed ADC offset counts, at eight counts per millivolt.
 */
#region Using

using System;

#endregion

namespace CybeNix.Acquisition
{
    public static class BioCamInfo
    {
        public static Int16 MilliVoltOffsetADC(double mVolt)
        {
            double offsetRange = 8192;
            // The scale is 65536 / 8192 = 8, so 12.5 mV gives 100. The result fits Int16 only for
            // mVolt between -4096 and about 4095.9.
            return ((short)Math.Round(mVolt * 65536 / offsetRange));
        }
    }
}
