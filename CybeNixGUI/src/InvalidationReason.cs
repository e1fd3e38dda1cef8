/*
 * A serializable list of reasons why a display may be invalidated.
 */
using System;

namespace CybeNix.GUI
{
    [Serializable]
    public enum InvalidationReason
    {
        selChsChanged,
        New,
        SpikeDetectionAnalysis,
        TimeAreaChanged,
        UserRequest
    }
}
