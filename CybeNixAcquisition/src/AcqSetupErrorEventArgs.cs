/*
 * Carries a message about an acquisition setup failure; the message is set only by the
 * constructor, and GeneralError builds a new instance with a generic text on each access.
 */
namespace CybeNix.Acquisition
{
    /// <summary>
    /// defines error type to pass along with event.
    /// </summary>
    public class AcqSetupErrorEventArgs
    {
        private string message;

        public string Message
        {
            get { return this.message; }

            private set { this.message = value; }
        }

        public AcqSetupErrorEventArgs(string msg)
        {
            this.Message = msg;
        }

        public static AcqSetupErrorEventArgs GeneralError
        {
            get { return new AcqSetupErrorEventArgs("An error occurred while setting up the acquisition."); }
        }
    }
}
