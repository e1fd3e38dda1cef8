using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Security.Cryptography;

namespace UpdateUtils
{
    /// <summary>
    /// Compares the files of the application folder with those of the application on the update server.
    /// </summary>
    public static class UpdateChecker
    {
        /// <summary>
        /// Lists the files on the server (FileName, Path, Size, DateTime) with Download set for those missing or
        /// different in the application folder (for every file with updateAll), and, with exactCopy, the files of
        /// the folder the server does not hold. serverFilesChanged tells whether anything differs; an update is
        /// available when appInfoDll, the file that marks the version, differs (any file when none is given).
        /// </summary>
        public static bool IsUpdateAvailable(UpdateProgress updater, string serverFolderName, string appId, string applicationPath,
            string appInfoDll, bool updateAll, bool exactCopy, out bool serverFilesChanged, out DataTable list, out List<string> deleteList)
        {
            list = new DataTable("Files");
            list.Columns.Add("FileName", typeof(string));
            list.Columns.Add("Path", typeof(string));
            list.Columns.Add("Size", typeof(int));
            list.Columns.Add("DateTime", typeof(DateTime));
            list.Columns.Add("Download", typeof(bool));

            HashSet<string> serverFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            bool changed = false;
            bool versionChanged = false;

            foreach (string line in updater.GetFileList(serverFolderName, appId))
            {
                // relative path, size, modification time (Unix seconds), MD5
                string[] fields = line.Split('\t');
                string relativePath = fields[0];
                string localPath = Path.Combine(applicationPath, relativePath);
                string folder = Path.GetDirectoryName(relativePath);

                bool download = updateAll || !File.Exists(localPath) || ComputeMD5(localPath) != fields[3];
                changed |= download;
                if (download && string.Equals(relativePath, appInfoDll, StringComparison.OrdinalIgnoreCase))
                    versionChanged = true;

                serverFiles.Add(relativePath);
                list.Rows.Add(Path.GetFileName(relativePath), folder == "" ? "." : folder, int.Parse(fields[1]),
                    new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(long.Parse(fields[2])).ToLocalTime(), download);
            }

            deleteList = new List<string>();
            if (exactCopy)
            {
                foreach (string localPath in Directory.GetFiles(applicationPath, "*", SearchOption.AllDirectories))
                {
                    if (!serverFiles.Contains(localPath.Substring(applicationPath.Length).Replace('\\', '/').TrimStart('/')))
                        deleteList.Add(localPath);
                }
            }

            serverFilesChanged = changed || deleteList.Count > 0;
            return string.IsNullOrEmpty(appInfoDll) ? serverFilesChanged : versionChanged;
        }

        private static string ComputeMD5(string path)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(path))
            {
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
