using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CybeNix.GUI.Forms;
using CybeNix.GUI.UserControls;
using Xunit;

// The tests share the program's singletons and settings files: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CybeNix.Tests
{
    /// <summary>
    /// The program's main window, started once as Program.Main starts it, on a UI thread of its own;
    /// tests run their bodies on that thread through Run.
    /// </summary>
    public class MainWindowFixture : IDisposable
    {
        private readonly Thread uiThread;
        private readonly ManualResetEventSlim shown = new ManualResetEventSlim();

        public MainForm Form { get; private set; }

        /// <summary>
        /// The experiment documents the window holds open.
        /// </summary>
        public List<ExperimentTabbedDocument> Documents
        {
            get { return (List<ExperimentTabbedDocument>)typeof(MainForm).GetField("experimentTabbedDocuments", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form); }
        }

        /// <summary>
        /// Calls one of the window's own methods, as its menu and tool strips do.
        /// </summary>
        public void Call(string method, params object[] args)
        {
            typeof(MainForm).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, args);
        }

        public MainWindowFixture()
        {
            uiThread = new Thread(() =>
            {
                Form = new MainForm(null);
                BWApp.MainForm = Form;
                Form.Shown += delegate { shown.Set(); };
                Application.Run(Form);
            });
            uiThread.SetApartmentState(ApartmentState.STA);
            uiThread.IsBackground = true;
            uiThread.Start();
            if (!shown.Wait(TimeSpan.FromSeconds(60)))
                throw new TimeoutException("The main window did not show.");
        }

        /// <summary>
        /// Runs the action on the UI thread and lets the window process what it queued.
        /// </summary>
        public void Run(Action action)
        {
            Exception error = null;
            Form.Invoke(new MethodInvoker(delegate
            {
                try
                {
                    action();
                    Application.DoEvents();
                }
                catch (Exception e)
                {
                    error = e;
                }
            }));
            if (error != null)
                throw new Exception(error.Message, error);
        }

        public void Dispose()
        {
            Form.Invoke(new MethodInvoker(Form.Close));
            uiThread.Join(TimeSpan.FromSeconds(30));
        }
    }

    [CollectionDefinition("MainWindow")]
    public class MainWindowCollection : ICollectionFixture<MainWindowFixture>
    {
    }
}
