/*
 * Declares the enumerations shared by the data-processing code: process outcome and run status,
 * noise evaluation mode, the kinds of analysis tagged with progress messages, and the options for
 * spike assignment, artifact detection and network burst detection.
 */
using System;
using CybeNix.Common;

namespace CybeNix.DataProcessing
{
    // DataProcessing Enums

    public enum ProcessResult : byte
    {
        Successful,
        UserAborted,
        UnableToAccomplish
    }

    public enum NoiseEvaluation
    {
        Auto,
        Manual,
        Disabled,
    }

    public enum ProcessStatus : byte
    {
        Running,
        Paused,
        Aborted
    }

    /// <summary>
    /// Only the first seven members carry an Analysis attribute, so a lookup of that attribute
    /// finds nothing for Unknown, SpikeDetectionConversionFactor or SpikeSorting.
    /// </summary>
    public enum AnalysesType : short
    {
        [Analysis("Evaluating Std and Mean...", true)] StdAndMean,
        [Analysis("Computing Artifact Detection...", false)] ArtifactDetection,
        [Analysis("Computing Spike Detection...", true)] SpikeDetection,
        [Analysis("Extracting waveforms...", true)] WaveformExtraction,
        [Analysis("Computing Burst Detection...", true)] BurstDetection,
        [Analysis("Computing Network Burst Detection...", false)] NetBurstDetection,
        [Analysis("Computing Wavelet Detection...", true)] WaveLetDetection,
        Unknown,
        SpikeDetectionConversionFactor,
        SpikeSorting,
        /// <summary>
        /// The number of analyses before it; keep it last.
        /// </summary>
        Size
    }

    // Spike Detection
    public enum SpikeAssignmentRule : byte
    {
        [Info("Negative Peak")] NegPeak,
        [Info("Positive Peak")] PosPeak,
        [Info("Higher Peak")] HigherPeak,
        /// <summary>
        /// none is the only member without an Info label.
        /// </summary>
        none
    }

    // Artifacts Detection
    public enum ArtifactDetectionAlgorithm : byte
    {
        Auto,
        Manual
    }

    // Network Burst Detection
    public enum NetBurstDetectionAlgorithm : byte
    {
        [Info("Bursts Sequence")] BurstsSequence,
        [Info("Spikes Sequence")] SpikesSequence,
        [Info("Wide Array Firing Rate")] WideArrayFR,
        none
    }
}
