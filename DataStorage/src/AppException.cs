/*
 * Internal exception type built only from nothing or a message.
 */
using System;

internal class AppException : ApplicationException
{

    public AppException() : base() { }

    public AppException(string message) : base(message) { }

}
