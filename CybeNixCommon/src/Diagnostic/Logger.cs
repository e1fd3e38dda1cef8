namespace CybeNix.Diagnostic
{
    /// <summary>
    /// Logs a message with the name of its source through AppMessagesManager.
    /// </summary>
    public static class Logger
    {
        public static void Log(LoggingEventType loggingEventType, string message, string source)
        {
            AppMessagesManager.Instance.AddEvent(loggingEventType, message, new string[] { source });
        }
    }
}
