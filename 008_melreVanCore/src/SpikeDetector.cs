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
            // The native detector is already freed at this point, so finalization is no longer
            // needed.
            GC.SuppressFinalize(this);
        }

        // from http://msdn.microsoft.com/en-us/magazine/dd419661.aspx
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Both branches free the same native detector.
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
            // The pointer is nulled after deletion, so repeated calls do nothing. The handle is
            // freed only together with the detector.
            if (_spikeDetector != null)
            {
                Module1.delete(_spikeDetector);
                _spikeDetector = null;
                gchDelegate.Free();
            }
        }

        unsafe void FinalizeDetector()
        {
            if (_spikeDetector != null)
            {
                Module1.delete(_spikeDetector);
                _spikeDetector = null;
                gchDelegate.Free();
            }
        }

        private short upperSaturationThr;
        private short lowerSaturationThr;

        unsafe _SpikeDetector* _spikeDetector;
        unsafe _SpikeDetectorQbd* _spikeDetectorQbd;

        GCHandle gchDelegate;
 
        public unsafe void InitAllAlgoButQbd(
            int nSamplesToSkipWhenSaturation, 
            double stdFactor, 
            byte sar,
            int nSamplesForNoiseUpdate,
            double noiseUpdateRate)
        {
            // Only rules 0, 1 and 2 are accepted. Any other byte throws before native memory is
            // allocated.
            switch (sar)
            {
                case 0:
                case 1:
                case 2:
                    // Raw memory is allocated first and then constructed in place. If construction
                    // throws, the memory is deleted and the exception is rethrown. If allocation
                    // returns null, tmp stays null.
                    _SpikeDetector* mem = (_SpikeDetector*)Module1.@new(sizeof(_SpikeDetector));
                    _SpikeDetector* tmp = null;
                    if (mem != null)
                    {
                        try
                        {
                            tmp = Module1.oa(mem, sfc, upperSaturationThr, lowerSaturationThr);
                        }
                        catch
                        {
                            Module1.delete(mem);
                            throw;
                        }
                    }

                    // The field is only written after construction returns. A failed construction
                    // leaves it unchanged.
                    _spikeDetector = tmp;
                    Module1.nz(_spikeDetector, nSamplesToSkipWhenSaturation, stdFactor, sar, 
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
                    _SpikeDetector* mem = (_SpikeDetector*)Module1.@new(sizeof(_SpikeDetector));
                    _SpikeDetector* tmp = null;
                    if (mem != null)
                    {
                        try
                        {
                            tmp = Module1.oa(mem, sfc, upperSaturationThr, lowerSaturationThr);
                        }
                        catch
                        {
                            Module1.delete(mem);
                            throw;
                        }
                    }

                    _spikeDetector = tmp;
                    Module1.nz(_spikeDetector, nSamplesToSkipWhenSaturation, stdFactor, sar);
                    break;

                default:
                    throw new ArgumentException("Invalud value for the spike assignment rule.");
            }
        }

        public unsafe void InitQbd(
            double frameRate,
            int nChs,
            int threshold,
            int minAvgAmp,
            int thrAHP,
            double minSlms,
            double maxSlms
            )
        {
            // Uses the same allocate-then-construct pattern; on a constructor exception the raw
            // memory is deleted.
            _SpikeDetectorQbd* mem = (_SpikeDetectorQbd*)Module1.@new(sizeof(_SpikeDetectorQbd));
            _SpikeDetectorQbd* tmp = null;
            if (mem != null)
            {
                try
                {
                    tmp = Module1.ny(
                        mem, sfc, upperSaturationThr, lowerSaturationThr, frameRate, nChs, threshold, minAvgAmp,
                        thrAHP, minSlms, maxSlms);
                }
                catch
                {
                    Module1.delete(mem);
                    throw;
                }
            }

            _spikeDetectorQbd = tmp;
        }

        /// <summary>
        /// The setters below act on the detector created by InitAllAlgoButQbd, not the Qbd one, so
        /// that call must come first.
        /// </summary>
        public unsafe void SetSWDTparams(int swl)
        {
            Module1.nx(_spikeDetector, swl);
        }

        public unsafe void SetHTparams(int iwl, int rp)
        {
            Module1.nu(_spikeDetector, iwl, rp);
        }

        public unsafe void SetPTSDparams(int plp, int rp, int ol)
        {
            Module1.nr(_spikeDetector, plp, rp, ol);
        }
    }
}
