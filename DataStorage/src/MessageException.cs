/*
 * Internal exception type that carries only a message string.
 */
using System;

internal class MessageException : Exception
{
    public MessageException(string e) : base(e) { }
}
