using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using SoftwareUpdater.Properties;
using UpdateUtils.UpdateServices;

namespace UpdateUtils
{
    /// <summary>
    /// Client of the update service, over HTTP at the address of the setting UpdateServiceUrl: the files of an
    /// application are under &lt;address&gt;&lt;serverFolderName&gt;/, and that folder's own address gives their list.
    /// </summary>
    public class UpdateProgress
    {
        /// <summary>
        /// Raised while a file is being received.
        /// </summary>
        public event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged;

        /// <summary>
        /// Gets the list of the files of the application on the server, one line per file:
        /// relative path, size, modification time (Unix seconds) and MD5, separated by tabs.
        /// </summary>
        public string[] GetFileList(string serverFolderName, string appId)
        {
            return Encoding.UTF8.GetString(Download(serverFolderName + "/", appId))
                .Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Gets a file of the application on the server, by its path relative to the application folder.
        /// </summary>
        public WSResult GetFile(string serverFolderName, string appId, string filePath)
        {
            WSResult result = new WSResult();
            try
            {
                result.BufferData = Download(serverFolderName + "/" + filePath.Replace('\\', '/'), appId);
                result.ResultCode = ServiceResultCode.ok;
            }
            catch (WebException)
            {
                result.ResultCode = ServiceResultCode.error;
            }
            return result;
        }

        private byte[] Download(string path, string appId)
        {
            string url = Settings.Default.UpdateServiceUrl + string.Join("/", path.Split('/').Select(Uri.EscapeDataString))
                + "?appId=" + Uri.EscapeDataString(appId);

            using (WebResponse response = WebRequest.Create(url).GetResponse())
            using (Stream stream = response.GetResponseStream())
            using (MemoryStream data = new MemoryStream())
            {
                byte[] buffer = new byte[65536];
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    data.Write(buffer, 0, read);
                    if (DownloadProgressChanged != null)
                        DownloadProgressChanged(this, new DownloadProgressChangedEventArgs(data.Length, response.ContentLength));
                }
                return data.ToArray();
            }
        }
    }
}
