// Stand-in for the AviFile library, which no registry serves: only the members CybeNix calls,
// written from the public description of the AVI (RIFF) file format.
using System;

namespace AviFile
{
    /// <summary>An AVI file could not be written with the chosen codec.</summary>
    public class AviWriteException : Exception
    {
        public AviWriteException(string message, string fourCC, Exception innerException)
            : base(message, innerException)
        {
            FourCC = fourCC;
        }

        /// <summary>The four-character code of the codec in use.</summary>
        public string FourCC { get; private set; }
    }
}
