/*
 * Bit flags for acquisition state: NoBioCam and NoBioChip, transport, data kind, buffering,
 * pending recording or protocol, and closed-loop state. Named combinations OR the single bits, so
 * a status can be set as one value and tested bit by bit.
 */
using System;

namespace CybeNix.Acquisition
{
    [Flags]
    public enum AcqStatus : int
    {
        NoBioCam = 1,
        NoBioChip = 2,

        Stop = 4,
        Play = 8,
        Rec = 16,

        Raw = 32,
        Spikes = 64,

        BufferMode = 128,

        LaunchingRec = 256,
        RunningProtocol = 512,

        /// <summary>
        /// For example PlayRecRawSpikes is 8 + 16 + 32 + 64 = 120, and HasFlag(Raw) on it is true.
        /// </summary>
        PlayRaw = Play | Raw, // = 40 = 32 + 8
        PlaySpikes = Play | Spikes, // = 72 = 64 + 8
        PlayRawSpikes = Play | Raw | Spikes,// = 104 = 8 + 32 + 64
        RecRaw = Rec | Raw,// = 16 + 32
        RecSpikes = Rec | Spikes, //=16+64
        RecRawSpikes = Rec | Raw | Spikes,// = 16+32+64
        PlayRecRaw = Play | Rec | Raw,
        PlayRecSpikes = Play | Rec | Spikes,
        PlayRecRawSpikes =  Play | Rec | Raw | Spikes,
        PlayRawBufferMode = Raw | Play | BufferMode, // = 32 + 8 + 128
        StopBufferMode = Stop | BufferMode, // = 128 + 4
        PlayRec = Play | Rec,

        /// <summary>
        /// The closed-loop bits sit above every bit used by the combinations, so they can be ORed
        /// with any of them without overlap.
        /// </summary>
        ClosedLoopStopped = 1024,
        ClosedLoopActive = 2048,
        ClosedLoopPaused = 4096
    }
}
