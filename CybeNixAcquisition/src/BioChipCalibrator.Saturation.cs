using System;
using CybeNix.Devices;

namespace CybeNix.Acquisition
{
    public partial class BioChipCalibrator
    {
        /// <summary>
        /// Share, in per mille, of the samples of an acquired data chunk (16-bit, little-endian)
        /// at or beyond the chip's digital saturation thresholds.
        /// </summary>
        double GetRefPixelsSaturation(byte[] data)
        {
            int nSamples = data.Length / ApsMeaChipInfo.NBYTES_SAMPLE;
            if (nSamples == 0)
                return 0;
            int nSaturated = 0;
            for (int i = 0; i < nSamples; i++)
            {
                short sample = BitConverter.ToInt16(data, i * ApsMeaChipInfo.NBYTES_SAMPLE);
                if (sample >= ApsMeaChipInfo.UPPER_SATURATION_THRESHOLD_DIGITAL || sample <= ApsMeaChipInfo.LOWER_SATURATION_THRESHOLD_DIGITAL)
                    nSaturated++;
            }
            return 1000.0 * nSaturated / nSamples;
        }
    }
}
