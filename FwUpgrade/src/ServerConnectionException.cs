/*
 * Defines an exception whose only data is the message it passes to Exception.
 */
using System;

namespace FwUpgrade
{
    public class ServerConnectionException: Exception
    {
        public ServerConnectionException(string message) : base(message) { }
    }
}
