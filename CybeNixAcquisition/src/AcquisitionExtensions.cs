/*
 * Extension helpers for acquisition code. They sort AnalogIOMode values, turn a baud-rate enum
 * member's name into its number, and format up to sixteen bytes of an array as hex, binary and
 * decimal text.
 */
using System;
using System.Text.RegularExpressions;
using CybeNix.Acquisition;

internal static class AcquisitionExtensions
{
    public static bool IsStimulationOrCalibrationTrigger(this AnalogIOMode e)
    {
        switch (e)
        {
            case AnalogIOMode.CalibrationTrigger:
            case AnalogIOMode.Stimulation:
                return true;
        }
        return false;
    }
    public static bool IsChannelOutput(this AnalogIOMode e)
    {
        return e == AnalogIOMode.ChannelOutput;
    }
    public static int ToBaudRate(this BcSerialPort.BaudRateType e)
    {
        string b = e.ToString();
        // Strips every non-digit from the member name and parses the rest, so a name such as
        // Baud9600 gives 9600. A name with no digits leaves an empty string, and Int32.Parse
        // throws FormatException.
        return Int32.Parse(Regex.Replace(b, "[^0-9]+", String.Empty));
    }
    public static string DescribeBytes(this byte[] e)
    {
        const int maxbytes = 16;

        string result1 = "";
        string result2 = "";
        string result3 = "";
        for (int i = 0; i < e.Length && i < maxbytes; i++)
        {
            result1 += " " + e[i].ToString("X2");
            // Zero-pads each byte to eight binary digits, e.g. 5 becomes 00000101.
            result2 += " " + Convert.ToString(e[i], 2).PadLeft(8, '0');
            result3 += " " + e[i].ToString();
            // Appends the ellipsis as soon as the sixteenth byte is written.
            if (i == maxbytes - 1)
            {
                result1 += "...";
                result2 += "...";
                result3 += "...";
            }
        }

        return "HEX:" + result1 + "; BIN:" + result2 + "; DEC:" + result3;
    }
}
