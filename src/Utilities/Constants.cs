/*
 * Declares compile-time constants: a boolean switch, the mailto and http scheme names, and
 * registry paths for the mail and browser client lists, registered applications, the per-user
 * mailto and http UserChoice associations and the shell open command subpath, plus the Progid name
 * and a ".Url.mailto" suffix.
 */
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

namespace WebMailer.Utilities {
	/// <summary>
	/// 定数を提供します。このクラスは継承できません。
	/// </summary>
    internal static class Constants {

        internal const bool IsPlus = false;

        internal const string MAILTO = "mailto";
        internal const string HTTP = "http";

        internal const string KEY_MAIL = @"SOFTWARE\Clients\Mail";
        internal const string KEY_BROWSER = @"SOFTWARE\Clients\StartMenuInternet";
        internal const string SHELL_OPEN_COMMAND = @"shell\open\command";
        internal const string KEY_REGISTERED_APP = @"SOFTWARE\RegisteredApplications";
        internal const string KEY_MAILTO_USER_CHOICE = @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\mailto\UserChoice";
        internal const string KEY_HTTP_USER_CHOICE = @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice";
        internal const string PROG_ID = "Progid";
        internal const string PROG_ID_SUFFIX = ".Url.mailto";
    }
}
