using System;
using CybeNix.Common;

namespace CybeNix.Acquisition
{
    /// <summary>
    /// Bit tests and changes of an AcqStatus.
    /// </summary>
    public static class AcqStatusExtensions
    {
        public static bool IsAcquiring(this AcqStatus acqStatus)
        {
            return (acqStatus & AcqStatus.Play) != 0;
        }

        public static bool IsPlaying(this AcqStatus acqStatus)
        {
            return (acqStatus & AcqStatus.Play) != 0;
        }

        public static bool IsStopped(this AcqStatus acqStatus)
        {
            return (acqStatus & AcqStatus.Stop) != 0;
        }

        public static bool IsRecording(this AcqStatus acqStatus)
        {
            return (acqStatus & AcqStatus.Rec) != 0;
        }

        public static bool IsLaunchingRecording(this AcqStatus acqStatus)
        {
            return (acqStatus & AcqStatus.LaunchingRec) != 0;
        }

        /// <summary>
        /// Playing, with no recording running or being launched.
        /// </summary>
        public static bool IsPlayingButRecording(this AcqStatus acqStatus)
        {
            return acqStatus.IsPlaying() && !acqStatus.IsRecording() && !acqStatus.IsLaunchingRecording();
        }

        public static bool IsRunningProtocol(this AcqStatus acqStatus)
        {
            return (acqStatus & AcqStatus.RunningProtocol) != 0;
        }

        public static bool IsShowingSpikes(this AcqStatus acqStatus)
        {
            return (acqStatus & AcqStatus.Spikes) != 0;
        }

        public static AcqStatus Add(this AcqStatus acqStatus, AcqStatus flags)
        {
            return acqStatus | flags;
        }

        public static AcqStatus AddIf(this AcqStatus acqStatus, AcqStatus flags, bool condition)
        {
            return condition ? acqStatus | flags : acqStatus;
        }

        /// <summary>
        /// Adds Rec and the streams the recording mode stores.
        /// </summary>
        public static AcqStatus Add(this AcqStatus acqStatus, RecMode recMode)
        {
            return acqStatus.Add(AcqStatus.Rec)
                .AddIf(AcqStatus.Raw, recMode.HasRawStream())
                .AddIf(AcqStatus.Spikes, recMode.HasSpikeStream());
        }

        public static AcqStatus Remove(this AcqStatus acqStatus, AcqStatus flags)
        {
            return acqStatus & ~flags;
        }
    }
}
