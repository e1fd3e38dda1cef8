namespace CybeNix.Diagnostic
{
    /// <summary>
    /// Severity of an application message. The order counts: callers compare with &gt; to pick
    /// what is always logged.
    /// </summary>
    public enum LoggingEventType
    {
        Debug,
        Information,
        Warning,
        Error,
    }
}
