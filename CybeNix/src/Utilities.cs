/*
 * Builds Device objects from a .brw source file and expands file-naming templates.
 * GetDevicesForBrwFile loads the file once and gives each Device that loaded file plus its device
 * number. ParseFileNamingString copies literal text between <tag> tokens and replaces known tags
 * with file names, the spike threshold factor or the current date.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using CybeNix.DataProcessing;
using CybeNix.DataStorage;

namespace CybeNix
{
    public static class Utilities
    {
        /// <summary>
        /// meaDevNo is an array position, not a device number; each call reloads the whole file.
        /// </summary>
        public static Device GetDeviceForBrwFile(string path, int meaDevNo)
        {
            return GetDevicesForBrwFile(path)[meaDevNo];
        }

        public static Device[] GetDevicesForBrwFile(string path)
        {
            ISrcMeaFile srcMeaFile = IOUtilities.LoadBrwSourceMeaDataFile(path);

            Device[] devs = new Device[srcMeaFile.NMeaDevices];
            int[] devNumbers = srcMeaFile.MeaDeviceNumbers;
            // Device i gets the i-th entry of MeaDeviceNumbers, so that array needs at least
            // NMeaDevices entries.
            for (int i = 0; i < devs.Length; i++)
                devs[i] = new Device(devNumbers[i], srcMeaFile);

            return devs;
        }
        public static string ParseFileNamingString(string fileNamingString, PhaseInfo phaseInfo, MeaRecInfo meaRecInfo, MeaResults meaResults, string ext,params string []invariantStrings)
        {
            MeaResults results = meaResults;
            // Only the stdevfactor tag reads results, so a null meaResults is replaced by fresh
            // defaults; meaRecInfo and phaseInfo get no fallback and are read only by their own
            // tags.
            if (meaResults == null)
            {
                results = new MeaResults();
                ProcessingParameters procParams = new ProcessingParameters();
                results.ProcessingParams = procParams;
            }

            string parsedString = "";
            // The lazy .+? stops each match at the first closing bracket, so "<a>_<b>" yields two
            // tags rather than one.
            Regex regEx = new Regex(@"<.+?>");
            MatchCollection mc = regEx.Matches(fileNamingString);
            if (mc.Count > 0)
            {
                int lastMCIndex = 0;
                for (int i = 0; i < mc.Count; i++)
                {
                    string s = mc[i].Value;
                    int index = mc[i].Index;

                    if (index - lastMCIndex > 0)
                        parsedString += fileNamingString.Substring(lastMCIndex,index - lastMCIndex);
                    string s1 = s.Substring(1, s.Length - 2);
                    // Tags listed in invariantStrings are emitted without brackets: "<ch>" with
                    // invariantStrings {"ch"} becomes "ch".
                    if (invariantStrings != null && invariantStrings.Length > 0 && invariantStrings.Contains(s1))
                        parsedString += s1;
                    else switch (s1)
                        {
                            case "sourcename":
                                parsedString += IOUtilities.GetFileNameFromPath(meaRecInfo.SourceFilePaths[0], false);
                                break;
                            case "filename":
                                parsedString += IOUtilities.GetFileNameFromPath(phaseInfo.ResultsFileName, false);
                                break;
                            case "stdevfactor":
                                parsedString += "STDF" + results.ProcessingParams.SpikeDetParams.Params.StdDevFactor.ToString();
                                break;
                            case "yyyy-mm-dd":
                                // Month and day are not zero-padded: month 3, day 7 give "3-7",
                                // not "03-07".
                                parsedString += DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString() + "-" + DateTime.Now.Day.ToString();
                                break;
                            case "mm-dd-yy":
                                // Substring(2) keeps the last two digits of a four-digit year.
                                parsedString += DateTime.Now.Month.ToString() + "-" + DateTime.Now.Day.ToString() + "-" + DateTime.Now.Year.ToString().Substring(2);
                                break;
                            case "dd-mm-yy":
                                parsedString += DateTime.Now.Day.ToString() + "-" + DateTime.Now.Month.ToString() + "-" + DateTime.Now.Year.ToString().Substring(2);
                                break;
                        
                            default:
                            // Unrecognized tag, keep it as it is
                            parsedString += s;
                                break;
                        }

                    // Literal text is copied from lastMCIndex, so it must move past this tag's
                    // closing bracket.
                    lastMCIndex = index + mc[i].Length;
                }
                // Text after the last tag is appended here: for "<filename>_v2" the "_v2" tail
                // comes from this step.
                if (mc.Count > 0)
                    if (fileNamingString.Length - (mc[mc.Count - 1].Index + mc[mc.Count - 1].Length) > 0)
                        parsedString += fileNamingString.Substring(mc[mc.Count - 1].Index + mc[mc.Count - 1].Length, fileNamingString.Length - (mc[mc.Count - 1].Index + mc[mc.Count - 1].Length));
            }
            else
                parsedString += fileNamingString;
            // ext is appended as given, so the caller supplies any leading dot.
            parsedString += ext;
            return parsedString;
        }
    }
}
