using System;

namespace CybeNix.Common
{
    /// <summary>
    /// Provides custom formation, of standard type with new added flag - 'fs'.
    /// 'fs' means FileSize.
    /// To get a valid string with 'fs', a specific number of decimal digits must be provided, which will be used to round the value.
    /// If no number is provided, the default is 2.
    /// </summary>
    public class FileSizeFormatProvider : IFormatProvider, ICustomFormatter
    {
        #region Constants
        /// <summary>
        /// Binary units: 1 kB here is 1024 bytes, 1 MB 1048576 bytes, 1 GB 1073741824 bytes.
        /// </summary>
        private const decimal oneKiloByte = 1024M;
        private const decimal oneMegaByte = oneKiloByte * oneKiloByte;
        private const decimal oneGigaByte = oneMegaByte * oneKiloByte;
        private const string fileSizeFormat = "fs";
        #endregion

        #region Methods
        /// <summary>
        /// Grants a formater for the specific type.
        /// </summary>
        /// <param name="formatType">The type under formation.</param>
        public object GetFormat(Type formatType)
        {
            if (formatType == typeof(ICustomFormatter)) return this;
            return null;
        }

        /// <summary>
        /// Converts the value of a specified object to an equivalent string representation using specified format and culture-specific formatting information.
        /// </summary>
        /// <param name="format">A format specification, which guides how to format value. This can be equal to "fs", or start with it.</param>
        /// <param name="arg">An object to format.</param>
        /// <param name="formatProvider">Culture-specific formatting information, used when the value is not formatted as a file size.</param>
        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            // Check if length should be recognized from file size
            if (format == null || !format.StartsWith(fileSizeFormat))
            {
                // Formats other than "fs..." are delegated so this provider can stand in for the
                // normal one.
                return defaultFormat(format, arg, formatProvider);
            }

            // Strings are passed through unchanged rather than parsed as numbers.
            if (arg is string)
            {
                return defaultFormat(format, arg, formatProvider);
            }

            decimal size;

            try
            {
                // Convert.ToDecimal can also throw FormatException or OverflowException, which are
                // not caught here.
                size = Convert.ToDecimal(arg);
            }
            catch (InvalidCastException)
            {
                return defaultFormat(format, arg, formatProvider);
            }

            string suffix;

            // Strict comparison: exactly 1024 bytes stays in bytes and prints as "1,024.00 B" with
            // the default precision.
            if (size > oneGigaByte)
            {
                size /= oneGigaByte;
                suffix = "GB";
            }
            else if (size > oneMegaByte)
            {
                size /= oneMegaByte;
                suffix = "MB";
            }
            else if (size > oneKiloByte)
            {
                size /= oneKiloByte;
                suffix = "kB";
            }
            else
            {
                // The leading space pads " B" to the same width as the two-letter suffixes.
                suffix = " B";
            }

            // Whatever follows "fs" is used as the decimal count; "fs1" on 1536 gives "1.5kB".
            string precision = format.Substring(2);
            if (String.IsNullOrEmpty(precision)) precision = "2";
            // The N format uses the current culture, not the formatProvider passed in.
            return String.Format("{0:N" + precision + "}{1}", size, suffix);
        }

        /// <summary>
        /// That's standard formation
        /// </summary>
        private static string defaultFormat(string format, object arg, IFormatProvider formatProvider)
        {
            // IFormattable values get the original format string and provider.
            var formattable = arg as IFormattable;
            if (formattable != null)
                return formattable.ToString(format, formatProvider);
            // Null formats as an empty string.
            return arg == null ? String.Empty : arg.ToString();
        }
        #endregion
    }
}
