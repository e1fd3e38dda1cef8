/*
 * Internal exception that carries only a message, adding nothing to Exception.
 */
using System;

internal class SecondaryException : Exception
{
    public SecondaryException(string e) : base(e) { }
}
