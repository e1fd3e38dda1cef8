/*
 * Runs the updater end to end against a local HTTP server. It builds a server folder and an
 * application folder that differ by a changed, an unchanged, a removed and an added file. It
 * points a copy of SoftwareUpdater.exe at a server script serving that folder, then runs the
 * updater twice inside a separate AppDomain. The first run must update without deleting anything.
 * The second, with /exactCopy, must leave both folders identical and must not rewrite the
 * unchanged file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace CybeNix.Tests
{
    public class SoftwareUpdaterTests
    {
        [Fact]
        public void Update_FromLocalServer_LeavesTheFolderEqualToTheServersVersion()
        {
            string repo = Path.GetDirectoryName(typeof(SoftwareUpdaterTests).Assembly.Location);
            // Walks up from the test output folder to the folder holding CybeNix.sln, where
            // App.config and the server script are found.
            while (!File.Exists(Path.Combine(repo, "CybeNix.sln")))
                repo = Path.GetDirectoryName(repo);
            string root = Path.Combine(Path.GetTempPath(), "SoftwareUpdaterTests." + Guid.NewGuid().ToString("N"));
            string server = Path.Combine(root, "www", "App");
            // The application path ends with a separator. Snapshot trims it before cutting paths
            // to relative ones.
            string app = Path.Combine(root, "app") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(Path.Combine(server, "Settings"));
            Directory.CreateDirectory(app);
            File.WriteAllText(Path.Combine(server, "changed.txt"), "version 2");
            File.WriteAllText(Path.Combine(server, "unchanged.txt"), "same");
            File.WriteAllText(Path.Combine(server, "Settings", "added.xml"), "<added />");
            File.WriteAllText(Path.Combine(app, "changed.txt"), "version 1");
            File.WriteAllText(Path.Combine(app, "unchanged.txt"), "same");
            File.WriteAllText(Path.Combine(app, "removed.txt"), "old");
            DateTime unchangedTime = new DateTime(2020, 1, 1);
            // An older write time on the unchanged file shows later whether the updater rewrote
            // it.
            File.SetLastWriteTime(Path.Combine(app, "unchanged.txt"), unchangedTime);

            // the updater's settings, pointed at the stand-in update server on a free port of this machine
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            // Binding to port 0 lets the system pick a free port. The listener is stopped at once
            // so the server can take that port.
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string exe = Path.Combine(root, "SoftwareUpdater.exe");
            // A private copy of the exe lets its own config file be written beside it without
            // touching the build output.
            File.Copy(Path.Combine(Path.GetDirectoryName(typeof(SoftwareUpdaterTests).Assembly.Location), "SoftwareUpdater.exe"), exe);
            XDocument settings = XDocument.Load(Path.Combine(repo, "SoftwareUpdater", "App.config"));
            // Single throws if the UpdateServiceUrl setting is missing or repeated in App.config.
            settings.Descendants("setting").Single(s => (string)s.Attribute("name") == "UpdateServiceUrl")
                .Element("value").Value = "http://127.0.0.1:" + port + "/";
            settings.Save(exe + ".config");

            // The server serves root/www, so /serverFolderName=App maps to the www/App folder
            // built above.
            ProcessStartInfo psi = new ProcessStartInfo("python3", string.Format("\"{0}\" --port {1} --directory \"{2}\"",
                Path.Combine(repo, "stubs", "UpdateServer", "server.py"), port, Path.Combine(root, "www")));
            psi.UseShellExecute = false;
            psi.RedirectStandardError = true;
            Process serverProcess = Process.Start(psi);
            // Standard error is read asynchronously so a full pipe cannot block the server.
            serverProcess.BeginErrorReadLine();
            try
            {
                // Waits until the port accepts connections, since the server starts in its own
                // process.
                WaitForServer(port);

                RunUpdater(exe, app, "/exeName=SoftwareUpdaterTestsApp", "/serverFolderName=App");
                Assert.Equal("version 2", File.ReadAllText(Path.Combine(app, "changed.txt")));
                Assert.True(File.Exists(Path.Combine(app, "removed.txt")), "without /exactCopy no file is deleted");

                RunUpdater(exe, app, "/exeName=SoftwareUpdaterTestsApp", "/serverFolderName=App", "/exactCopy");
                // The snapshots compare relative paths and contents. removed.txt must now be gone
                // and Settings/added.xml present.
                Assert.Equal(Snapshot(server), Snapshot(app));
                Assert.Equal(unchangedTime, File.GetLastWriteTime(Path.Combine(app, "unchanged.txt")));
            }
            finally
            {
                // Killing the server and deleting the temporary tree run even when an assert
                // fails.
                serverProcess.Kill();
                serverProcess.Dispose();
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// Runs the updater as its launcher does: its Main with /launcher, in a domain whose APPPATH is the application folder
        /// (the updater's settings are read from the config file beside it).
        /// </summary>
        private static void RunUpdater(string exePath, string appPath, params string[] args)
        {
            AppDomainSetup setup = new AppDomainSetup();
            // The domain resolves the updater's assemblies from the test output folder and reads
            // its settings from the copied config.
            setup.ApplicationBase = Path.GetDirectoryName(typeof(SoftwareUpdaterTests).Assembly.Location);
            setup.ConfigurationFile = exePath + ".config";
            AppDomain domain = AppDomain.CreateDomain("SoftwareUpdater", null, setup);
            // The updater reads the application folder from the APPPATH data of its domain.
            domain.SetData("APPPATH", appPath);
            // ExecuteAssembly blocks until Main returns, so it runs on its own thread and the join
            // can time out after 60 s.
            Thread thread = new Thread(() => domain.ExecuteAssembly(exePath, args.Concat(new[] { "/launcher" }).ToArray()));
            thread.Start();
            bool closed = thread.Join(TimeSpan.FromSeconds(60));
            // The domain is unloaded even after a timeout, before the assert, so a hung updater
            // does not stay loaded.
            AppDomain.Unload(domain);
            Assert.True(closed, "the updater form did not close: the update failed");
        }

        private static void WaitForServer(int port)
        {
            // Tries up to 101 times, 100 ms apart, for about 10 s in total.
            for (int i = 0; ; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                        return;
                }
                catch (SocketException)
                {
                    // On the last attempt the SocketException is rethrown, failing the test.
                    if (i == 100)
                        throw;
                    Thread.Sleep(100);
                }
            }
        }

        private static string[] Snapshot(string folder)
        {
            // Each entry is the path relative to the folder (with a leading separator), then "=",
            // then the file's contents. Ordinal sorting makes the lists independent of enumeration
            // order and culture.
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Select(f => f.Substring(folder.TrimEnd(Path.DirectorySeparatorChar).Length) + "=" + File.ReadAllText(f))
                .OrderBy(s => s, StringComparer.Ordinal).ToArray();
        }
    }
}
