namespace _melreVan.Core
{
    /// <summary>
    /// Called by the detector for every spike found: chIndex is the index the caller passed with the
    /// samples, ts the frame of the spike counted from the start of the stream.
    /// </summary>
    public delegate void SpikeFound(int chIndex, long ts);
}
