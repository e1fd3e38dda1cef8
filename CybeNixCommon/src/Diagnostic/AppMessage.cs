/*
 * Holds one logged message, made of its event type, a one-line description and any detail lines;
 * null details become an empty array so readers can enumerate them without a check.
 */
namespace CybeNix.Diagnostic
{
    /// <summary>
    /// One message kept by AppMessagesManager.
    /// </summary>
    public class AppMessage
    {
        public LoggingEventType loggingEventType;
        public string description;
        public string[] details;

        public AppMessage(LoggingEventType loggingEventType, string description, string[] details)
        {
            this.loggingEventType = loggingEventType;
            this.description = description;
            this.details = details ?? new string[0];
        }
    }
}
