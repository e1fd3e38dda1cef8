using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using FwFTPClient;
using Xunit;

namespace CybeNix.Tests
{
    /// <summary>
    /// Debian's pyftpdlib serving a temporary folder on 127.0.0.1, on a free port.
    /// </summary>
    public sealed class FtpServerFixture : IDisposable
    {
        public const string User = "fw";
        public const string Password = "fwpwd";

        private readonly Process server;

        public FtpServerFixture()
        {
            Root = Path.Combine(Path.GetTempPath(), "fwftp" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);

            // Port 0 lets the system pick a free port; the listener is stopped at once so the FTP
            // server can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            server = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                "-m pyftpdlib -i 127.0.0.1 -p " + Port + " -d \"" + Root + "\" -u " + User + " -P " + Password)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            // Reading both redirected streams keeps their pipes drained, so the server is not held
            // up by a full output buffer.
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();

            // Waits until the server accepts connections, trying every 100 ms. Once i reaches 100
            // (about 10 s) or the process has exited, the filter no longer matches and the
            // SocketException fails the fixture.
            for (int i = 0; ; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", Port))
                        break;
                }
                catch (SocketException) when (i < 100 && !server.HasExited)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public string Root { get; }

        public int Port { get; }

        /// <summary>
        /// Writes the files into a new folder and returns its FTP address.
        /// </summary>
        public string Folder(string name, Dictionary<string, byte[]> files)
        {
            string folder = Path.Combine(Root, name);
            Directory.CreateDirectory(folder);
            foreach (KeyValuePair<string, byte[]> file in files)
                File.WriteAllBytes(Path.Combine(folder, file.Key), file.Value);
            // The address ends in a slash, so file names can be appended to it directly.
            return "ftp://127.0.0.1:" + Port + "/" + name + "/";
        }

        public void Dispose()
        {
            if (!server.HasExited)
                server.Kill();
            // The server must have exited before the folder it serves is deleted.
            server.WaitForExit();
            Directory.Delete(Root, true);
        }
    }

    public class FwUpgradeTests : IClassFixture<FtpServerFixture>
    {
        private readonly FtpServerFixture ftp;

        public FwUpgradeTests(FtpServerFixture ftp)
        {
            this.ftp = ftp;
        }

        private static string Md5(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "").ToLowerInvariant();
        }

        /// <summary>
        /// A firmware entry of the list, its description written by the data contract.
        /// </summary>
        private static string Entry(string name, string version, byte[] data, bool required = false, string minSw = "1.0", string checksum = null)
        {
            FirmwareDesc desc = new FirmwareDesc(new Dictionary<string, List<FirmwareDesc.CatItem>>
            {
                { "Fixes", new List<FirmwareDesc.CatItem> { new FirmwareDesc.CatItem { Text = "Fixes of " + version } } }
            });
            StringBuilder descXml = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(descXml, new XmlWriterSettings { OmitXmlDeclaration = true }))
                new DataContractSerializer(typeof(FirmwareDesc)).WriteObject(writer, desc);

            // Joined as plain text, so name, version and minSw must not need XML escaping. Size is
            // always the real length of the data. A checksum passed in replaces the MD5 of the
            // data, which lets a test list a mismatching file.
            return "<Firmware><Name>" + name + "</Name><Version>" + version + "</Version><Checksum>" + (checksum ?? Md5(data)) +
                   "</Checksum><MinSwVersion>" + minSw + "</MinSwVersion><IsRequired>" + (required ? "true" : "false") +
                   "</IsRequired><ReleaseDate>2015-03-02</ReleaseDate><Size>" + data.Length + "</Size>" + descXml + "</Firmware>";
        }

        private static byte[] FwInfo(params string[] hardwares)
        {
            return Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<FwInfo>" + string.Concat(hardwares) + "</FwInfo>");
        }

        private FirmwareMan Connect(string address)
        {
            FirmwareMan firmwareMan = new FirmwareMan();
            firmwareMan.ConnectTo(address, FtpServerFixture.User, FtpServerFixture.Password, 5000);
            Assert.True(firmwareMan.IsConnected);
            return firmwareMan;
        }

        [Fact]
        public async Task CheckForUpdate_FindsTheNewestFirmwareOfTheHardware_RequiredWhenAnyNewerIs()
        {
            // Every file has a different length, so UpdateSizeBytes shows which entry was picked
            // (fw020 is 3 bytes).
            byte[] fw010 = { 1 }, fw011 = { 2, 2 }, fw020 = { 3, 3, 3 }, fw090 = { 4 };
            string address = ftp.Folder("check", new Dictionary<string, byte[]>
            {
                { "fw010.bin", fw010 }, { "fw011.bin", fw011 }, { "fw020.bin", fw020 }, { "fw090.bin", fw090 },
                { "FwInfo.xml", FwInfo("<Hardware Version=\"1.2\">" + Entry("fw010.bin", "0.1.0.0", fw010) +
                                       Entry("fw011.bin", "0.1.1.0", fw011, required: true) +
                                       Entry("fw020.bin", "0.2.0.0", fw020, minSw: "1.1.0.0") + "</Hardware>",
                                       "<Hardware Version=\"1.3\">" + Entry("fw090.bin", "0.9.0.0", fw090) + "</Hardware>") }
            });
            FirmwareMan firmwareMan = Connect(address);

            UpdateCheckInfo info = await firmwareMan.CheckForUpdateAsync(new Version(1, 2), new Version(0, 1, 0, 0), CancellationToken.None);
            Assert.True(info.UpdateAvailable);
            Assert.Equal(new Version(0, 2, 0, 0), info.AvailableVersion);
            Assert.Equal("fw020.bin", info.UpdateName);
            Assert.True(info.IsUpdateRequired);
            Assert.Equal(new Version(1, 1, 0, 0), info.MinSoftwareVersion);
            Assert.Equal(3, info.UpdateSizeBytes);
            Assert.Equal("Fixes of 0.2.0.0", info.UpdateDescription["Fixes"][0].Text);

            info = await firmwareMan.CheckForUpdateAsync(new Version(1, 2), new Version(0, 1, 1, 0), CancellationToken.None);
            Assert.True(info.UpdateAvailable);
            Assert.False(info.IsUpdateRequired);

            // Already at the newest version there is no update, yet AvailableVersion still names
            // the newest entry.
            info = await firmwareMan.CheckForUpdateAsync(new Version(1, 2), new Version(0, 2, 0, 0), CancellationToken.None);
            Assert.False(info.UpdateAvailable);
            Assert.Equal(new Version(0, 2, 0, 0), info.AvailableVersion);
        }

        private class ListProgress : IProgress<int>
        {
            public readonly List<int> Reports = new List<int>();

            public void Report(int value)
            {
                Reports.Add(value);
            }
        }

        [Fact]
        public async Task DownloadFile_ReturnsTheBytes_BadChecksumRefused()
        {
            byte[] good = new byte[20000], bad = { 9, 9, 9 };
            new Random(7).NextBytes(good);
            string address = ftp.Folder("download", new Dictionary<string, byte[]>
            {
                { "good.bin", good }, { "bad.bin", bad },
                { "FwInfo.xml", FwInfo("<Hardware Version=\"1.2\">" + Entry("good.bin", "0.2.0.0", good) +
                                       Entry("bad.bin", "0.3.0.0", bad, checksum: Md5(good)) + "</Hardware>") }
            });
            FirmwareMan firmwareMan = Connect(address);

            ListProgress progress = new ListProgress();
            Assert.Equal(good, await firmwareMan.DownloadFileAsync("good.bin", CancellationToken.None, progress));
            // Whatever the number of reports, the last one must be 100.
            Assert.Equal(100, progress.Reports[progress.Reports.Count - 1]);

            await Assert.ThrowsAsync<FirmwareBadChecksumException>(() => firmwareMan.DownloadFileAsync("bad.bin", CancellationToken.None, null));
        }

        [Fact]
        public async Task FirmwareList_LockedOrNamingMissingFiles_IsRefused()
        {
            byte[] fw = { 1, 2 };
            // absent.bin is listed but never written to the folder.
            string list = "<Hardware Version=\"1.2\">" + Entry("fw.bin", "0.2.0.0", fw) + Entry("absent.bin", "0.3.0.0", fw) + "</Hardware>";

            FirmwareMan firmwareMan = Connect(ftp.Folder("missing", new Dictionary<string, byte[]> { { "fw.bin", fw }, { "FwInfo.xml", FwInfo(list) } }));
            // With no lock file, an empty string is returned.
            Assert.Equal("", firmwareMan.IsFwInfoLocked());
            Assert.False(firmwareMan.ExistFTPFile("absent.bin"));
            FirmwareInfoCorruptedException corrupted = await Assert.ThrowsAsync<FirmwareInfoCorruptedException>(
                () => firmwareMan.CheckForUpdateAsync(new Version(1, 2), new Version(0, 1), CancellationToken.None));
            Assert.Equal(new[] { "absent.bin" }, corrupted.MissingFws);

            string address = ftp.Folder("locked", new Dictionary<string, byte[]>
            {
                { "fw.bin", fw }, { "FwInfo.xml", FwInfo(list) }, { "FwInfo.lock", Encoding.UTF8.GetBytes("fwtool@lab") }
            });
            firmwareMan = Connect(address);
            Assert.Equal("fwtool@lab", firmwareMan.IsFwInfoLocked());
            await Assert.ThrowsAsync<FirmwareInfoLockedException>(
                () => firmwareMan.CheckForUpdateAsync(new Version(1, 2), new Version(0, 1), CancellationToken.None));

            // Reconnecting the same instance with a wrong password leaves it disconnected.
            firmwareMan.ConnectTo(address, FtpServerFixture.User, "wrong", 5000);
            Assert.False(firmwareMan.IsConnected);
        }
    }
}
