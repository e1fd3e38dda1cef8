using System;
using System.IO;
using System.IO.Pipes;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using CybeNix.GUI;
using CybeNix.GUI.Forms;

namespace CybeNix
{
    static class Program
    {
        /// <summary>
        /// The program's start. With /fwi it is the privileged process that DeploymentUtils starts to
        /// write a firmware to the device; otherwise it runs the main window, opening the recording
        /// or results file given (the file association passes it).
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            if (args.Length > 0 && args[0] == "/fwi")
                return RunFirmwareUpgrade() ? 0 : 1;

            MainForm mainForm = new MainForm(args.Length > 0 ? args[0] : null);
            BWApp.MainForm = mainForm;
            Application.Run(mainForm);
            return 0;
        }

        /// <summary>
        /// Reads from DeploymentUtils' pipe the owner window, the firmware version, its length and
        /// the firmware, in that order, and runs the upgrade.
        /// </summary>
        private static bool RunFirmwareUpgrade()
        {
            using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", "CybeNixFwi", PipeDirection.In))
            {
                pipe.Connect();
                BinaryFormatter bf = new BinaryFormatter();
                IntPtr ownerHandle = (IntPtr)bf.Deserialize(pipe);
                Version firmwareVersion = (Version)bf.Deserialize(pipe);
                BinaryReader reader = new BinaryReader(pipe);
                byte[] firmware = reader.ReadBytes(reader.ReadInt32());
                return DeploymentUtils.LaunchBioCAMUpgrade(new WindowHandle(ownerHandle), firmwareVersion, firmware);
            }
        }
    }
}
