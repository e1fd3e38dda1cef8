using System;
using System.Text;

namespace CybeNix.GUI
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Text of an error report mail: program name and version, the OS, then the exception with
        /// its inner exceptions and stack traces.
        /// </summary>
        public static string ToReportString(this Exception exception)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(BWApp.ProductNameAndVersionFull);
            sb.AppendLine(Environment.OSVersion.ToString());
            sb.AppendLine();
            sb.Append(exception.ToString());
            return sb.ToString();
        }
    }
}
