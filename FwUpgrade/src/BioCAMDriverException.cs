/*
 * Defines an exception whose only data is the message it passes to Exception.
 */
using System;

namespace FwUpgrade
{
    public class BioCAMDriverException: Exception
    {
        public BioCAMDriverException(string message) :
            base(message) {}
    }
}
