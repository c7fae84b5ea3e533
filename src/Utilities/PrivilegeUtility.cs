using System.Security.Principal;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Forms;

namespace WebMailer.Utilities {
    static class PrivilegeUtility {
        static bool? isAdministrator = null;

        /// <summary>
        /// Pinning to the Start menu needs administrator rights, so a non-admin process with that
        /// setting on must restart elevated.
        /// </summary>
        internal static bool NeedRestart() {
            return Properties.Settings.Default.PinToStartMenu && !IsAdministrator;
        }

        internal static bool IsAdministrator {
            get {
                // Computed once per process and cached, since the process token does not change
                // while running.
                if (isAdministrator == null) {
                    // Win2000, XP, Vista or later
                    if (!OSFlag.Win9x) {
                        WindowsPrincipal wp = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                        // The role form is the same test on Windows and, unlike the SID form,
                        // carried by Mono (where it means root).
                        isAdministrator = wp.IsInRole(WindowsBuiltInRole.Administrator);
                    }
                    // WinMe, 98, or 95
                    else {
                        // Windows 9x has no user privilege separation, so every user counts as
                        // administrator there.
                        isAdministrator = true;
                    }
                }

                return (bool)isAdministrator;
            }
        }

        internal static void RunAsAdmin() {
            ProcessStartInfo psi = new ProcessStartInfo(Application.ExecutablePath);
            // The "RunAs" verb asks the shell for elevation and shows the UAC prompt on Vista or
            // later.
            psi.Verb = "RunAs";
            try {
                // If the user declines the prompt, Win32Exception is thrown and swallowed; the
                // caller still returns, so no copy keeps running.
                Process.Start(psi);
            }
            catch (Win32Exception) {
                // If the operation has been canceled by the user
            }
            return;
        }
    }
}
