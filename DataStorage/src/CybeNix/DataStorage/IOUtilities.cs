using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace CybeNix.DataStorage
{
    /// <summary>
    /// File name, hash and loading helpers.
    /// </summary>
    public static class IOUtilities
    {
        /// <summary>
        /// Bytes of a BRW file hashed by GetBrwFileHash: the header and the beginning of the data.
        /// The footer is left out, since saving notes rewrites it.
        /// </summary>
        private const int BRW_HASHED_BYTES = 1024 * 1024;

        #region File names
        public static string GetFileExtension(string path)
        {
            return Path.GetExtension(path);
        }

        public static string GetParentDirectory(string path)
        {
            return Path.GetDirectoryName(path);
        }

        public static string GetFileNameFromPath(string path, bool withExtension)
        {
            return withExtension ? Path.GetFileName(path) : Path.GetFileNameWithoutExtension(path);
        }

        public static string AddFileExtensionIfNecessary(string fileName, string extension)
        {
            return fileName.EndsWith(extension, StringComparison.OrdinalIgnoreCase) ? fileName : fileName + extension;
        }

        /// <summary>
        /// True when the file name part of the path is not empty and holds no invalid character.
        /// </summary>
        public static bool CheckFileName(string path)
        {
            string name = Path.GetFileName(path);
            return !string.IsNullOrWhiteSpace(name) && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }

        public static bool CheckFolderPath(string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>
        /// Removes every part of the text from begin to end, both included, e.g. "mm-dd-yy (date)"
        /// with "(" and ")" gives "mm-dd-yy".
        /// </summary>
        public static string CleanString(string text, string begin, string end, bool trim)
        {
            string ret = Regex.Replace(text, Regex.Escape(begin) + ".*?" + Regex.Escape(end), "");
            return trim ? ret.Trim() : ret;
        }

        /// <summary>
        /// The number format that writes the numbers up to count with the same number of digits.
        /// </summary>
        public static string GetFileNumberFormat(int count)
        {
            return new string('0', count.ToString().Length);
        }

        /// <summary>
        /// Inserts the tag and the (1-based) progressive number before the extension, e.g.
        /// "dir/rec.brw" with "_TI-", 2 and "00" gives "dir/rec_TI-03.brw".
        /// </summary>
        public static string GetProgressiveFileNameFullPath(string path, string tag, int index, string numberFormat)
        {
            return Path.Combine(GetParentDirectory(path), GetFileNameFromPath(path, false) + tag + (index + 1).ToString(numberFormat) + GetFileExtension(path));
        }

        /// <summary>
        /// The path itself if no file holds it, otherwise the first path numbered from 1 in the
        /// given format (e.g. "rec001.bxr") that no file holds.
        /// </summary>
        public static string GetFirstAvailableNewFileName(string path, string numberFormat)
        {
            string ret = path;
            for (int i = 1; File.Exists(ret); i++)
                ret = Path.Combine(GetParentDirectory(path), GetFileNameFromPath(path, false) + i.ToString(numberFormat) + GetFileExtension(path));
            return ret;
        }

        /// <summary>
        /// The name itself if not taken (ignoring case), otherwise name + suffix, then name +
        /// suffix + 2, 3 ...
        /// </summary>
        public static string GetFirstAvailableName(string name, string[] existingNames, string suffix)
        {
            string ret = name;
            for (int i = 1; existingNames.Contains(ret, StringComparer.OrdinalIgnoreCase); i++)
                ret = name + suffix + (i == 1 ? "" : i.ToString());
            return ret;
        }

        /// <summary>
        /// The name of the next recording: its trailing number plus one, keeping the number of
        /// digits ("rec_009" gives "rec_010"), or "_1" appended when it has none.
        /// </summary>
        public static string GetNextRecProgressiveFileName(string fileName)
        {
            Match m = Regex.Match(fileName, "[0-9]+$");
            if (!m.Success)
                return fileName + "_1";
            return fileName.Substring(0, m.Index) + (long.Parse(m.Value) + 1).ToString(new string('0', m.Length));
        }

        /// <summary>
        /// The drive holding the path (the one whose root is the longest start of the path).
        /// </summary>
        public static DriveInfo GetDriveInfo(string path)
        {
            string fullPath = Path.GetFullPath(path);
            return DriveInfo.GetDrives()
                .Where(d => fullPath.StartsWith(d.RootDirectory.FullName, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(d => d.RootDirectory.FullName.Length)
                .First();
        }
        #endregion

        #region Hashes
        /// <summary>
        /// MD5 of the bytes, as hexadecimal text.
        /// </summary>
        public static string ComputeHash(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "");
            }
        }

        /// <summary>
        /// Hash identifying a BRW file: of its header and the beginning of its data.
        /// </summary>
        public static string GetBrwFileHash(string path)
        {
            BrwFileLevel0.BrwFileLevel0Header header = BrwFileLevel0.ReadHeaderFromFile(path);
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                long end = header.footerOffset > 0 ? header.footerOffset : fs.Length;
                BinaryReader reader = new BinaryReader(fs);
                return ComputeHash(reader.ReadBytes((int)Math.Min(end, BRW_HASHED_BYTES)));
            }
        }

        public static string[] GetBrwFileHash(string[] paths)
        {
            return paths.Select(p => GetBrwFileHash(p)).ToArray();
        }
        #endregion

        #region Loading
        /// <summary>
        /// Opens a BRW recording, together with the other parts of it when the file is one part of
        /// a recording split in several files (*.partN.brw).
        /// </summary>
        public static ISrcMeaFile LoadBrwSourceMeaDataFile(string path)
        {
            string[] paths = BrwFileLevel0.IsSingleSource(path) ? new string[] { path } : BrwFileLevel0.GetMultiSources(path);
            return new BrwFileLevel0(paths);
        }
        #endregion
    }
}
