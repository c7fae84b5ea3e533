/*
 * Runs the program as a single instance. When started with arguments, it passes them to
 * WebmailHandler.OpenMailtoURL and exits. Otherwise a named mutex decides the path: the process
 * that claims it may relaunch itself elevated through PrivilegeUtility, or it shows MainForm. A
 * process that fails to claim it brings the other copy's window forward instead.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;

using WebMailer.Properties;
using WebMailer.Utilities;

namespace WebMailer {
    class Program {
        private static Mutex mutex;

        [DllImport("user32.dll")]
        static extern bool IsIconic(IntPtr hWnd);

        [DllImport("user32.dll")]
        static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        [STAThread]
        static void Main(String[] args) {

            // Open already running MainForm with "mailto:" URL
            if (args.Length > 0) {
                WebmailHandler.OpenMailtoURL(args);
                return;
            }

            // The name comes from Application.ProductName, so every copy of the program opens the
            // same mutex. It is created unowned and is claimed below with a zero-timeout wait.
            mutex = new Mutex(false, Application.ProductName);

            try {

                // Run MainForm
                if (mutex.WaitOne(TimeSpan.Zero, false)) {

                    // Restart with privilege
                    if (PrivilegeUtility.NeedRestart()) {
                        PrivilegeUtility.RunAsAdmin();
                        return;
                    }

                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    // Application.Run blocks until MainForm closes, and only then is the mutex
                    // released. A launch during that time finds the mutex taken and goes to the
                    // activation branch.
                    Application.Run(new MainForm());
                    mutex.ReleaseMutex();
                }

                // Activate already running MainForm
                else {
                    // The zero-timeout wait failed, so another process owns the mutex. This one
                    // looks that process up by name rather than opening a second form.
                    Process proc = GetExistingProcess(Process.GetCurrentProcess());
                    if (proc != null) {
                        ActivateExistingProcess(proc.MainWindowHandle);
                    }
                }

            }
            finally {
                if (mutex != null) mutex.Dispose();
            }
        }

        /// <summary>
        /// Returns the first process with the same name but a different Id, or null when there is
        /// none. With several matches, the order from GetProcessesByName decides which one is
        /// returned.
        /// </summary>
        private static Process GetExistingProcess(Process current) {
            foreach (Process process in Process.GetProcessesByName(current.ProcessName)) {
                if (process.Id != current.Id) {
                    return process;
                }
            }

            return null;
        }

        /// <summary>
        /// Calls ShowWindowAsync only when the window is minimized, then asks Windows to bring it
        /// to the foreground.
        /// </summary>
        private static void ActivateExistingProcess(IntPtr hWnd) {
            if (IsIconic(hWnd)) {
                ShowWindowAsync(hWnd, 9);
            }
            SetForegroundWindow(hWnd);
        }
    }
}
