using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace _melreVan.Core
{
	public partial class SpikeDetector
        : IDisposable
	{
        // This code added to correctly implement the IDisposable pattern.

        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) below.
            Dispose(true);
            // The detector is already released at this point, so finalization is no longer
            // needed.
            GC.SuppressFinalize(this);
        }

        // from http://msdn.microsoft.com/en-us/magazine/dd419661.aspx
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Both branches release the same detector.
            if (disposing)
            {
                ReleaseDetector();
            }
            else
            {
                FinalizeDetector();
            }
        }

        unsafe void ReleaseDetector()
        {
            // The field is nulled on release, so repeated calls do nothing. The handle is
            // freed only together with the detector.
            if (_spikeDetector != null)
            {
                _spikeDetector = null;
                gchDelegate.Free();
            }
        }

        unsafe void FinalizeDetector()
        {
            if (_spikeDetector != null)
            {
                _spikeDetector = null;
                gchDelegate.Free();
            }
        }

        private short upperSaturationThr;
        private short lowerSaturationThr;

        _SpikeDetector _spikeDetector;
        _SpikeDetectorQbd _spikeDetectorQbd;

        GCHandle gchDelegate;
 
        public unsafe void InitAllAlgoButQbd(
            int nSamplesToSkipWhenSaturation, 
            double stdFactor, 
            byte sar,
            int nSamplesForNoiseUpdate,
            double noiseUpdateRate)
        {
            // Only rules 0, 1 and 2 are accepted. Any other byte throws before the detector is
            // created.
            switch (sar)
            {
                case 0:
                case 1:
                case 2:
                    // The field is only written after construction returns. A failed construction
                    // leaves it unchanged.
                    _spikeDetector = new _SpikeDetector(sfc, upperSaturationThr, lowerSaturationThr);
                    _spikeDetector.Init(nSamplesToSkipWhenSaturation, stdFactor, sar, 
                        nSamplesForNoiseUpdate, noiseUpdateRate);
                    break;

                default:
                    throw new ArgumentException("Invalud value for the spike assignment rule.");
            }
        }

        /// <summary>
        /// Same as the overload above, but without the noise update count and rate.
        /// </summary>
        public unsafe void InitAllAlgoButQbd(
            int nSamplesToSkipWhenSaturation, 
            double stdFactor, 
            byte sar
            )
        {
            switch (sar)
            {
                case 0:
                case 1:
                case 2:
                    _spikeDetector = new _SpikeDetector(sfc, upperSaturationThr, lowerSaturationThr);
                    _spikeDetector.Init(nSamplesToSkipWhenSaturation, stdFactor, sar);
                    break;

                default:
                    throw new ArgumentException("Invalud value for the spike assignment rule.");
            }
        }

        public unsafe void InitQbd(
            double frameRate,
            int nChs,
            double threshold,
            double minAvgAmp,
            double thrAHP,
            double minSlms,
            double maxSlms
            )
        {
            _spikeDetectorQbd = new _SpikeDetectorQbd(
                sfc, upperSaturationThr, lowerSaturationThr, frameRate, nChs, threshold, minAvgAmp,
                thrAHP, minSlms, maxSlms);
        }

        /// <summary>
        /// The setters below act on the detector created by InitAllAlgoButQbd, not the Qbd one, so
        /// that call must come first.
        /// </summary>
        public unsafe void SetSWDTparams(int swl)
        {
            _spikeDetector.SetSWDTparams(swl);
        }

        public unsafe void SetHTparams(int iwl, int rp)
        {
            _spikeDetector.SetHTparams(iwl, rp);
        }

        public unsafe void SetPTSDparams(int plp, int rp, int ol)
        {
            _spikeDetector.SetPTSDparams(plp, rp, ol);
        }
    }
}
