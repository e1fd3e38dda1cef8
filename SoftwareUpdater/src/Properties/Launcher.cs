using System;
using System.IO;
using System.Linq;

namespace SoftwareUpdater
{
    /// <summary>
    /// Runs the exe named by the first argument, with the other arguments and /launcher, in a new domain
    /// whose APPPATH is the application folder (the folder of the launcher).
    /// </summary>
    static class Launcher
    {
        static void Main(string[] args)
        {
            string appPath = AppDomain.CurrentDomain.BaseDirectory;
            string exePath = Path.Combine(appPath, args[0]);

            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = appPath;
            setup.ConfigurationFile = exePath + ".config";

            AppDomain domain = AppDomain.CreateDomain(args[0], null, setup);
            domain.SetData("APPPATH", appPath);
            domain.ExecuteAssembly(exePath, args.Skip(1).Concat(new[] { "/launcher" }).ToArray());
        }
    }
}
