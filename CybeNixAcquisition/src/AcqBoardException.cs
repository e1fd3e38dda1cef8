/*
 * Exception that the acquisition board code throws when a board operation fails.
 */
using System;

namespace CybeNix.Acquisition
{
    public class AcqBoardException : Exception
    {
        public AcqBoardException(string message) : base(message)
        {}
    }
}
