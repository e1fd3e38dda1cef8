// Stand-in for the AviFile library, which no registry serves: only the members CybeNix calls,
// written from the public description of the AVI (RIFF) file format.
namespace AviFile.Avi
{
    /// <summary>
    /// The compression chosen for a video stream: the four-character code of the handler. Frames
    /// are written uncompressed ("DIB "), the only handler this stand-in has.
    /// </summary>
    public struct AVICOMPRESSOPTIONS
    {
        public string fccHandler;
    }
}
