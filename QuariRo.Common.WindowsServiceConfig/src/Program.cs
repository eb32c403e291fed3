/*
 * Allows only one running copy and requires a launch argument before opening the main window. If
 * more than one process named WindowsServiceConfig is running, this copy brings the other copy's
 * window to the front and exits. Otherwise it requires "/run" as the first argument, shows a
 * localized error and exits without it, and then runs the main form.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using QuariRo.Common.AndromedaConfig;
using QuariRo.Common.WindowsServiceConfig.Properties;


namespace QuariRo.Common.WindowsServiceConfig
{
    static class Program
    {
        /// <summary>
        /// The first argument must equal this exactly, and the comparison is case-sensitive, so
        /// "/RUN" is rejected.
        /// </summary>
        private const string RUN_CODE_WORD = "/run";

        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hwnd);

        [DllImport("user32.dll")]
        private static extern bool OpenIcon(IntPtr hwnd);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // The result includes this process itself, so a count above one means another copy is
            // already running.
            Process[] processes = Process.GetProcessesByName("WindowsServiceConfig");

            if (processes.Length > 1)
            {
                Process currentProcess = Process.GetCurrentProcess();

                foreach (Process process in processes)
                {
                    if (process.Id != currentProcess.Id)
                    {
                        if (IsIconic(process.MainWindowHandle))
                        {
                            // A minimized window is restored before it is brought to the front.
                            OpenIcon(process.MainWindowHandle);
                        }

                        SetForegroundWindow(process.MainWindowHandle);
                    }
                }

                return;
            }
            else
            {
                // This program should be run from the special envoroment, otherwise it shows error message and ends.
                if (args.Length == 0 || args[0] != RUN_CODE_WORD)
                {
                    DialogsHelper.ShowError(AndlocaleIniFile.Instance.ReadValue("WSC_DLG_ERROR_RUN_FROM_ENVIRONMENT", Resources.ErrorRunFromEnvironment), AndlocaleIniFile.Instance.ReadValue("WSC_DLG_ERROR_RUN_FROM_ENVIRONMENT_TITLE", Resources.ErrorRunFromEnvironmentTitle));
                    return;
                }

                // Both settings must be applied before any form is created;
                // SetCompatibleTextRenderingDefault throws once a window exists.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new frmMain());
            }
        }
    }
}
