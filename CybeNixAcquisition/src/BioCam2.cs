/*
 * Binds the base BioCam driver to the BcConst command set and accepts hardware versions from 2.0
 * up to, but not including, 3.0.
 */
using CybeNix.Common;
using System;

namespace CybeNix.Acquisition
{
    public class BioCam2 : BioCamBase<BcConst>
    {
        public override bool CheckHardwareVersion(BioCamVersion bioCamVersion)
        {
            return bioCamVersion.Hardware >= new Version(2, 0) && bioCamVersion.Hardware < new Version(3, 0);
        }
    }
}
