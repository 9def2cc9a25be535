/*
 * Reads command-line switches into static flags that the windows use, allows only one running
 * copy, and returns App.ErrorCode as the process exit code. Startup stops early, without calling
 * base.OnStartup, in two cases: another copy of this program is running, or a process from a fixed
 * list of names is running. In the first case the other copy's window is brought to the front, and
 * IsClosing is set so Window1 skips its setup. While the session is ending, shutdown is refused in
 * inbox CD mode or when the ShutdownBlock application property is true.
 */
using System;
using System.Windows;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace ModuleInstallPL
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        [DllImport("User32.dll")]
        private static extern int ShowWindow(IntPtr hWnd, Int32 nCmdShow);

        [DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        private const Int32 SW_SHOWNORMAL = 1;
        /// <summary>
        /// OnStartup sets these flags from the command line before any window exists. The windows
        /// read them to choose content files, the install phase and which dialogs to show.
        /// </summary>
        public static bool EnableInboxCD = false;
        public static bool EnableFactoryMode = false;
        public static bool RemoveInboxCDTaskScheduler = false;
        public static bool EnableDirectLaunch = false;
        /// <summary>
        /// Set only when another copy is already running, so that Window1.Window_Initialized
        /// returns without loading anything.
        /// </summary>
        public static bool IsClosing = false;
        /// <summary>
        /// OnExit copies this value into the process exit code. The windows overwrite it as
        /// installation moves forward.
        /// </summary>
        public static int ErrorCode = 0;

        private void Application_SessionEnding(object sender, SessionEndingCancelEventArgs e)
        {
            try
            {
                if (EnableInboxCD)
                {
                    e.Cancel = true;
                }
                else
                {
                    // Convert.ToBoolean of a missing property (null) gives false, so ending is
                    // allowed unless a window stored true. A value that cannot be converted lands
                    // in the catch and also allows ending.
                    e.Cancel = Convert.ToBoolean(System.Windows.Application.Current.Properties["ShutdownBlock"]);
                }
            }
            catch (Exception)
            {
                e.Cancel = false;
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            e.ApplicationExitCode = ErrorCode;
            base.OnExit(e);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            foreach (string arg in e.Args)
            {
                // Matching is exact and case-sensitive. Either a leading - or a leading / works,
                // and arguments that are not recognized are ignored.
                switch (arg)
                {
                    case "-inboxcdinstallation":
                    case "/inboxcdinstallation":
                        EnableInboxCD = true;
                        break;
                    case "-factory":
                    case "/factory":
                        EnableFactoryMode = true;
                        break;
                    case "/d":
                    case "-d":
                        RemoveInboxCDTaskScheduler = true;
                        break;
                    case "/r":
                    case "-r":
                        EnableDirectLaunch = true;
                        break;
                }
            }

            Process current = Process.GetCurrentProcess();
            Process[] p = Process.GetProcessesByName(current.ProcessName);

            // The count includes this process, so a length above 1 means another copy is already
            // running.
            if (Process.GetProcessesByName(current.ProcessName).Length > 1)
            {
                foreach (Process otherProcess in p)
                {
                    if (otherProcess.Id != current.Id)
                    {
                        ShowWindow(otherProcess.MainWindowHandle, SW_SHOWNORMAL);
                        SetForegroundWindow(otherProcess.MainWindowHandle);
                    }
                }
                App.IsClosing = true;
                // Shutdown is requested before base.OnStartup, so normal startup never runs for
                // this copy.
                Application.Current.Shutdown();
            }
            else
            {
                string[] procNames = new string[]{ "PELVOVANCare", "PELVOVANCareMain" };
                foreach (string pname in procNames)
                {
                    Process[] targetProcesses = Process.GetProcessesByName(pname);
                    if (targetProcesses.Length > 0)
                    {
                        Application.Current.Shutdown();
                        return;
                    }
                }
                base.OnStartup(e);
            }

        }
    }
}
