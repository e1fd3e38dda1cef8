/*
 * Exception subclass that only passes its message to Exception.
 */
using System;

namespace CybeNix.Acquisition
{
    public class BioCamVersionException : Exception
    {
        public BioCamVersionException(string message) : base(message)
        {
        }
    }
}
