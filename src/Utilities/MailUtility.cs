/*
 * Writes and removes the registry entries that make this program the handler for mailto links.
 * RegisterMailClient points HKCR mailto at this executable with the current mailer settings and,
 * when pinning is on, adds a client entry under HKLM SOFTWARE\Clients\Mail. UnregisterMailClient
 * deletes HKCR mailto and also the HKLM entry if no user still names it. UpdateMailtoProtocol then
 * rebuilds HKCR mailto from the chosen client's own Protocols key.
 */
using System;
using System.Windows.Forms;
using System.Security;
using System.Security.Permissions;
using System.Web;
using Microsoft.Win32;
using WebMailer.Properties;

namespace WebMailer.Utilities
{
    internal static class MailUtility
    {
        private const string MAIL_COMMAND_FORMAT = "{0} {1} {2} \"%1\"";

        private const RegistryHive HKCR = RegistryHive.ClassesRoot;
        private const RegistryHive HKCU = RegistryHive.CurrentUser;
        private const RegistryHive HKLM = RegistryHive.LocalMachine;


        internal static void RegisterMailClient(string key, string name, string command, string desc, string icon)
        {
            // An empty key writes nothing at all.
            if (string.IsNullOrEmpty(key)) return;

            // Register the MAPI compliant email clients.
            string keyPath = Utility.JoinKey("SOFTWARE\\Clients\\Mail", key);

            // Common registry values of the mailto protocol.
            RegistryUtility2.SetDefaultValue(HKCR, "mailto", "URL:MailTo Protocol");
            RegistryUtility2.SetValue(HKCR, "mailto", "EditFlags", new byte[] { 0x02, 0, 0, 0 });
            RegistryUtility2.SetValue(HKCR, "mailto", "URL Protocol", string.Empty);
            RegistryUtility2.SetDefaultValue(HKCR, "mailto\\DefaultIcon", icon);
            // The HKCR command always comes from GetMailCommand, while the passed command goes
            // only into the HKLM client entry.
            RegistryUtility2.SetDefaultValue(HKCR, "mailto\\shell\\open\\command", GetMailCommand());

            if (Settings.Default.PinToStartMenu)
            {
                RegistryUtility.SetDefaultValue(HKLM, keyPath, name);
                RegistryUtility.SetDefaultValue(HKLM, keyPath + "\\DefaultIcon", icon);
                RegistryUtility.SetDefaultValue(HKLM, keyPath + "\\shell\\open\\command", command);
            }
        }

        private static string GetMailCommand()
        {
            // Example: with BrowserType empty the third slot is blank, giving the executable, -m=
            // with the mailer type, two spaces, then "%1", which the shell replaces with the
            // mailto URL.
            return string.Format(MAIL_COMMAND_FORMAT,
                Utility.DoubleQuote(Application.ExecutablePath),
                "-m=" + Utility.DoubleQuote(Settings.Default.MailerType),
                (string.IsNullOrEmpty(Settings.Default.BrowserType)
                    ? "" : "-b=" + Utility.DoubleQuote(Settings.Default.BrowserType)));
        }


        internal static void UnregisterMailClient(string key)
        {
            if (string.IsNullOrEmpty(key)) return;

            // Delete the web mail client.
            RegistryUtility2.DeleteKey(HKCR, "mailto");

            // Restore mailto protocol identifier.
            if (OSFlag.Win9x)
                RegistryUtility.SetValue(HKCR, "mailto", "URL Protocol", string.Empty);

            // Delete only the mail client which was added by HKLM.
            if (PrivilegeUtility.IsAdministrator && !HasReferenceToMailClient(key))
            {
                // Delete web mail client registry.
                RegistryUtility.DeleteKey(HKLM,
                    Utility.JoinKey("SOFTWARE\\Clients\\Mail", key));
            }
        }

        private static bool HasReferenceToMailClient(string key)
        {
            if (RegistryUtility.EqualsDefaultValue(HKLM,
                "SOFTWARE\\Clients\\Mail", key))
                return true;

            // Each user hive loaded under HKEY_USERS is checked; only names starting S-1-5-21-,
            // the user SID prefix, are used, and their _Classes hives are skipped.
            foreach (string displayName in RegistryUtility.GetKeyNames(RegistryHive.Users, null))
            {
                if (displayName.StartsWith("S-1-5-21-")
                    && !displayName.EndsWith("_Classes")
                    && RegistryUtility.EqualsDefaultValue(RegistryHive.Users,
                        displayName + "\\SOFTWARE\\Clients\\Mail", key))
                    return true;
            }

            return false;
        }


        internal static void UpdateMailtoProtocol(string key)
        {
            // A key naming a known web mail service leaves HKCR mailto alone. On NT, so does a
            // machine-wide mailto command under HKLM SOFTWARE\Classes, which HKCR already shows.
            if (Webmail.GetWebmail(key) != null) return;
            if (OSFlag.WinNT && RegistryUtility.ExistsDefaultValue(HKLM,
                "SOFTWARE\\Classes\\mailto\\shell\\open\\command")) return;

            RegistryUtility2.DeleteKey(HKCR, "mailto");

            // With no client key, mailto is recreated holding only the empty URL Protocol value.
            if (string.IsNullOrEmpty(key))
            {
                // Restore mailto protocol identifier.
                RegistryUtility2.SetValue(HKCR, "mailto", "URL Protocol", string.Empty);
                return;
            }

            // Otherwise the client's Protocols\mailto subkey under HKLM becomes the new HKCR
            // mailto.
            RegistryUtility2.CopyKeyTo(HKLM, Utility.JoinKey(
                "SOFTWARE\\Clients\\Mail", key, "Protocols", "mailto"), HKCR, "mailto");
        }
    }
}
