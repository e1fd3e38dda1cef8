/*
 * Immutable value holding a board-dependent sampling rate, set only through the constructor.
 */
namespace CybeNix.Acquisition
{
    public struct AcqBoardDependingSettings
    {
        private int samplingRate;

        public int SamplingRate => this.samplingRate;

        public AcqBoardDependingSettings(int samplingRate)
        {
            this.samplingRate = samplingRate;
        }
    }
}
