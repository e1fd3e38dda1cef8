using System.IO;
using System.Text.RegularExpressions;

namespace CybeNix.Common
{
    public static class CodeTextFileUtil
    {
            /// <summary>
            /// Keeps reading until a line has content, e.g. "  rate = 5 ## hz" returns "rate = 5".
            /// </summary>
            public static string ReadNextLine(TextReader tr)
            /*
        Result: Returns the next line of Value = Value in the Source.
  
        Notes: Removes everything from ## on as comment, trims the line, and
        skips all lines with no active characters.
    */
            {
                string s;
                do
                {
                    s = tr.ReadLine();
                    if (s == null)
                        return null;
                    // The comment is stripped before trimming, so a line holding only a comment
                    // becomes empty and is skipped.
                    s = Regex.Replace(s, "##.*", "");
                    s = Regex.Replace(s, "^\\s*", "");
                    s = Regex.Replace(s, "\\s*$", "");
                } while (s == "");
                return s;
            }

            public static string GetValue(string line)
            // Gets the Value (string right of '=') of a line with 
            // Value=Value, including any inline '#' comments.
            {
                string s;
                // The greedy match keeps the text after the last '=', so "a = b = c" gives "c".
                s = Regex.Replace(line, "^.*=\\s*", "");
                s = Regex.Replace(s, "\\s*$", "");
                return s;
            }

            public static string GetFirstWord(string line)
            // Gets the first non-blank substring (Word) of line
            {
                string w = "";
                // Returns "" when the line has no non-blank character.
                Match aMatch = Regex.Match(line, "^\\s*\\S+\\s*");
                if (aMatch.Success)
                {
                    w = Regex.Replace(aMatch.Value, "^\\s*", "");
                    w = Regex.Replace(w, "\\s*$", "");
                }
                return w;
            }

            public static string RemoveFirstWord(string line)
            {
                // Removes leading blanks and the first word but keeps the blanks after it: "  set
                // x" gives "  x".
                string s = Regex.Replace(line, "^\\s*\\S*", "");
                return s;
            }
    }
}
