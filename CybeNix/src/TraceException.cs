/*
 * Exception subclass whose only constructor passes its message to Exception.
 */
using System;

class TraceException : Exception
{
  public TraceException(String message)
    : base(message)
  {
  }
}
