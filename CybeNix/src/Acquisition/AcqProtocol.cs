using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CybeNix.Common;

namespace CybeNix.Acquisition
{
    /// <summary>
    /// A recording protocol: phases run one after the other from the start of the acquisition,
    /// each a pause followed by a recording stored to its own file.
    /// </summary>
    public class AcqProtocol
    {
        /// <summary>
        /// One pause followed by one recording.
        /// </summary>
        public struct Phase
        {
            public TimeSpan PauseTime { get; set; }
            public TimeSpan RecordingTime { get; set; }

            public Phase(TimeSpan pauseTime, TimeSpan recordingTime) : this()
            {
                PauseTime = pauseTime;
                RecordingTime = recordingTime;
            }

            /// <summary>
            /// The 5 s pause and 1 s recording that the phase editor allows at least.
            /// </summary>
            public static Phase Default
            {
                get { return new Phase(new TimeSpan(0, 0, 5), new TimeSpan(0, 0, 1)); }
            }

            public TimeSpan TotalTime
            {
                get { return PauseTime + RecordingTime; }
            }

            public double PauseTotalSeconds
            {
                get { return PauseTime.TotalSeconds; }
            }

            public double RecordingTotalSeconds
            {
                get { return RecordingTime.TotalSeconds; }
            }
        }

        #region Properties

        public List<Phase> Phases { get; set; } = new List<Phase>();

        /// <summary>
        /// Streams stored by every recording of the protocol.
        /// </summary>
        public RecMode RecMode { get; set; } = RecMode.Raw;

        /// <summary>
        /// Folder of the recorded files.
        /// </summary>
        public string FolderPath { get; set; }

        /// <summary>
        /// File name the recordings are named after (see GetRecordingPhaseName).
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Whether a countdown is shown in the last CountdownSec seconds before each recording.
        /// </summary>
        public bool UseCountdown { get; set; }

        public int CountdownSec { get; set; }

        /// <summary>
        /// Every phase ends with a recording.
        /// </summary>
        public int NRecordingPhases
        {
            get { return Phases.Count; }
        }

        public bool IsEmpty
        {
            get { return Phases.Count == 0; }
        }

        public TimeSpan DurationTime
        {
            get { return new TimeSpan(Phases.Sum(p => p.TotalTime.Ticks)); }
        }

        public double DurationTotalSeconds
        {
            get { return DurationTime.TotalSeconds; }
        }

        /// <summary>
        /// Recorded time of all phases together.
        /// </summary>
        public TimeSpan RecordingTime
        {
            get { return new TimeSpan(Phases.Sum(p => p.RecordingTime.Ticks)); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Time from the protocol start to the start of the given phase (its pause).
        /// </summary>
        public TimeSpan GetTimeToPhase(int phaseIndex)
        {
            return new TimeSpan(Phases.Take(phaseIndex).Sum(p => p.TotalTime.Ticks));
        }

        /// <summary>
        /// Time from the protocol start to the start of the given phase's recording.
        /// </summary>
        public TimeSpan GetTimeToRecord(int phaseIndex)
        {
            return GetTimeToPhase(phaseIndex) + Phases[phaseIndex].PauseTime;
        }

        /// <summary>
        /// Index of the phase running at the given time in ms from the protocol start; the last
        /// phase once the protocol is over.
        /// </summary>
        public int GetPhaseIndexOnTime(double ms)
        {
            TimeSpan phaseEnd = TimeSpan.Zero;
            for (int i = 0; i < Phases.Count; i++)
            {
                phaseEnd += Phases[i].TotalTime;
                if (ms < phaseEnd.TotalMilliseconds)
                    return i;
            }
            return Phases.Count - 1;
        }

        /// <summary>
        /// File name of the given phase's recording: FileName without extension followed by the
        /// 1-based phase number, e.g. "rec_Phase2".
        /// </summary>
        public string GetRecordingPhaseName(int phaseIndex)
        {
            return Path.GetFileNameWithoutExtension(FileName) + "_Phase" + (phaseIndex + 1);
        }

        #endregion
    }
}
