/*
 * Discovers installed web browsers and mail clients from the Windows registry and exposes them as
 * Client objects, along with the locale used for webmail. The Browsers, DefaultBrowser and
 * MailClients properties each build their value on first read and cache it for the rest of the
 * process, so later registry changes are not seen. DefaultBrowser depends on Browsers: it resolves
 * the system's http handler and matches that executable against the collected entries to label a
 * synthetic entry. The static constructor picks CurrentLocale from the saved setting, then the UI
 * culture, then English.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Drawing;
using System.IO;

using Microsoft.Win32;
using WebMailer.Utilities;

namespace WebMailer {
  static class Clients {
    /// <summary>
    /// Only Browser and MailClient can create instances, since the constructor is protected. Name
    /// falls back to the key when null, and Command is stored after passing through
    /// Utility.DoubleQuote.
    /// </summary>
    internal class Client {
      internal string Key { get; private set; }
      internal virtual string Name { get; private set; }
      internal string Command { get; set; }
      internal string Icon { get; private set; }

      Icon icon16;
      /// <summary>
      /// Resolved on first read and cached in icon16. An empty Icon gives the blank icon. An Icon
      /// equal to the DefaultWebBrowser resource string gives the built-in browser icon, which is
      /// how the synthetic entry from GetDefaultBrowser gets its picture. A path ending in ".ico"
      /// is loaded at 16x16, and any other path goes to Win32API.ExtractIcon.
      /// </summary>
      internal Icon Icon16 {
        get {
          if (icon16 == null) {
            icon16 = string.IsNullOrEmpty(Icon) ?
              Win32API.BlankIcon16 :
              Icon == Properties.Resources.DefaultWebBrowser ?
              Properties.Resources.WebBrowserIcon :
              Icon.EndsWith(".ico") ?
              new Icon(Icon, 16, 16) :
              Win32API.ExtractIcon(Icon, false);
          }
          return icon16;
        }
      }

      protected Client(string key, string name, string command, string icon) {
        this.Key = key;
        this.Name = name == null ? key : name;
        this.Command = Utility.DoubleQuote(command);
        this.Icon = icon;
      }

      public override string ToString() {
        return this.Name;
      }
    }
    internal class Browser : Client {
      internal Browser(string key, string name, string command, string icon)
        : base(key, name, command, icon) { }
    }
    internal class MailClient : Client {
      internal MailClient(string key, string name, string command, string icon)
        : base(key, name, command, icon) { }
    }

    const RegistryHive HKCR = RegistryHive.ClassesRoot;
    const RegistryHive HKCU = RegistryHive.CurrentUser;
    const RegistryHive HKLM = RegistryHive.LocalMachine;

    /// <summary>
    /// GOOGLE_CHROME is the registry subkey name. GOOGLE_CHROME_APP names an extra entry that
    /// reuses Chrome's command and icon.
    /// </summary>
    const string GOOGLE_CHROME = "Google Chrome";
    internal const string GOOGLE_CHROME_APP = "Google Chrome App";

    /// <summary>
    /// Field initializers run before the static constructor body, so this array already exists when
    /// the constructor calls GetLocale.
    /// </summary>
    internal static readonly Locale[] Locales =
      new Locale[] {
        new Locale("en"),
        new Locale("ja"),
        new Locale("ru"),
        new Locale("ko"),
        new Locale("pl"),
        new Locale("uk"),
        new Locale("cs"),
        new Locale("sk")
      };
    internal static Locale CurrentLocale;

    static Browser[] browsers;
    static Browser defaultBrowser;
    static MailClient[] mailClients;

    /// <summary>
    /// Lookup order: the saved setting, then the UI culture's two-letter code, then "en". For
    /// example, an empty setting and a "de" UI culture both yield null, so "en" is used.
    /// </summary>
    static Clients() {
      CurrentLocale = GetLocale(Properties.Settings.Default.WebmailLocale);
      if (CurrentLocale == null) {
        CurrentLocale = GetLocale(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
        if (CurrentLocale == null) {
          CurrentLocale = GetLocale("en");
        }
      }
    }

    internal static Browser[] Browsers {
      get {
        if (browsers == null) {
          browsers = CollectBrowsers();
        }
        return browsers;
      }
    }
    internal static Browser DefaultBrowser {
      get {
        if (defaultBrowser == null) {
          defaultBrowser = GetDefaultBrowser();
        }
        return defaultBrowser;
      }
    }
    internal static MailClient[] MailClients {
      get {
        if (mailClients == null) {
          mailClients = CollectMailClients();
        }
        return mailClients;
      }
    }

    /// <summary>
    /// Known mailto ProgIDs map to the default value of the matching key under HKLM Clients\Mail.
    /// Because the value is read with "as string", a missing or non-string value gives null.
    /// Unknown ids return the text before the first dot, so "Foo.Url.mailto" gives "Foo". Null and
    /// "" both give an empty string.
    /// </summary>
    internal static string GetMailClientName(string progId) {
      switch (progId) {
        case null:
          return string.Empty;
        case "WindowsMail.Url.mailto":
          return RegistryUtility.GetDefaultValue(HKLM, @"SOFTWARE\Clients\Mail\Windows Mail") as string;
        case "WLMail.Url.mailto":
          return RegistryUtility.GetDefaultValue(HKLM, @"SOFTWARE\Clients\Mail\Windows Live Mail") as string;
        case "Thunderbird.Url.mailto":
          return RegistryUtility.GetDefaultValue(HKLM, @"SOFTWARE\Clients\Mail\Mozilla Thunderbird") as string;
        case "Opera.Protocol":
          return RegistryUtility.GetDefaultValue(HKLM, @"SOFTWARE\Clients\Mail\Opera") as string;
        case "Shuriken.Url.Mailto":
          return RegistryUtility.GetDefaultValue(HKLM, @"SOFTWARE\Clients\Mail\JsvMail") as string;
        case "":
          return string.Empty;
        default:
          return progId.Split('.')[0];
      }
    }

    /// <summary>
    /// Does a linear, case-sensitive search on Key and triggers collection of Browsers if needed. A
    /// null or empty key returns null, so the default-browser entry, whose Key is null, is never
    /// returned here.
    /// </summary>
    internal static Browser GetBrowser(string key) {
      if (string.IsNullOrEmpty(key)) {
        return null;
      }
      foreach (Browser browser in Browsers) {
        if (key == browser.Key) {
          return browser;
        }
      }
      return null;
    }

    /// <summary>
    /// Reads the registry each time instead of using the cached Command. The Chrome App key is
    /// mapped to Chrome's subkey, so both resolve to the same command.
    /// </summary>
    internal static string GetBrowserCommand(string key) {
      if (string.IsNullOrEmpty(key)) {
        return string.Empty;
      }
      if (key == GOOGLE_CHROME_APP) {
        key = GOOGLE_CHROME;
      }
      object o = RegistryUtility.GetDefaultValue(
        HKLM,
        Utility.JoinKey(@"SOFTWARE\Clients\StartMenuInternet", key, @"shell\open\command"));
      return (o is ExpandString) ? ((ExpandString)o).ExpandValue : o as string;
    }

    /// <summary>
    /// The subkey name becomes Key and the subkey's default value becomes Name. Only entries with a
    /// non-empty open command are kept. The subkeys "chrome.exe" and "Opera.exe" are skipped by
    /// exact, case-sensitive match.
    /// </summary>
    static Browser[] CollectBrowsers() {
      List<Browser> list = new List<Browser>();

      foreach (string name in RegistryUtility.GetKeyNames(HKLM, @"SOFTWARE\Clients\StartMenuInternet")) {
        if (name == "chrome.exe" || name == "Opera.exe") {
          continue;
        }
        string key = RegistryUtility.GetDefaultValue(HKLM, Utility.JoinKey(@"SOFTWARE\Clients\StartMenuInternet", name)) as string;
        object o = RegistryUtility.GetDefaultValue(
          HKLM, Utility.JoinKey(@"SOFTWARE\Clients\StartMenuInternet", name, @"shell\open\command"));
        string command = (o is ExpandString) ? ((ExpandString)o).ExpandValue : o as string;
        o = RegistryUtility.GetDefaultValue(
          HKLM, Utility.JoinKey(@"SOFTWARE\Clients\StartMenuInternet", name, @"DefaultIcon"));
        string icon = (o is ExpandString) ? ((ExpandString)o).ExpandValue : o as string;

        if (!string.IsNullOrEmpty(command)) {
          if (name.ToLower() == "iexplore.exe") {
            // The Internet Explorer icon value carries a ",index" suffix. For example,
            // "C:\x\iexplore.exe,-7" becomes "C:\x\iexplore.exe".
            icon = icon.Substring(0, icon.LastIndexOf(','));
          }
          list.Add(new Browser(name, key, command, icon));
          // Chrome gets a second entry right after it, with the same command and icon, under the
          // Chrome App key. Key names are matched without regard to case, as the registry treats
          // them (Mono's lists them in lower case).
          if (string.Equals(name, GOOGLE_CHROME, StringComparison.OrdinalIgnoreCase)) {
            list.Add(new Browser(GOOGLE_CHROME_APP, Properties.Resources.GoogleChromeApplication, command, icon));
          }
        }
      }
      // If no browser was found, falls back to Program Files\Internet Explorer\iexplore.exe, using
      // it as both command and icon. If that file is absent, the result is an empty array.
      if (list.Count == 0) {
        string name = "iexplore.exe";
        string key = "Internet Explorer";
        string path = Utility.JoinPath(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), key, name);
        if (File.Exists(path)) {
          list.Add(new Browser(name, key, path, path));
        }
      }
      return list.ToArray();
    }

    /// <summary>
    /// On Vista, 2008, 7 and 2008 R2, reads the user's http choice under HKCU and resolves that
    /// ProgID's open command. Otherwise, or when that yields nothing, it falls back to HKCR\http,
    /// and returns null if both fail.
    /// </summary>
    static Browser GetDefaultBrowser() {
      string command = null;

      if (OSFlag.WinVista || OSFlag.Win2008 || OSFlag.Win7 || OSFlag.Win2008R2) {
        string progid = RegistryUtility2.GetValue(HKCU,
          @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice", "Progid") as string;
        command = GetShellOpenCommand(progid);
      }
      if (string.IsNullOrEmpty(command)) {
        command = GetShellOpenCommand("http");
        if (string.IsNullOrEmpty(command)) {
          return null;
        }
      }

      string name = null;
      // Both sides are lowercased, and the stored command has its quotes trimmed. A match is found
      // only when a browser's whole command equals the bare executable path. Chrome App is skipped
      // so that Chrome's own entry supplies the name.
      command = command.ToLower();
      foreach (Browser browser in Browsers) {
        if (browser.Key == GOOGLE_CHROME_APP) {
          continue;
        }
        if (command == browser.Command.Trim('"').ToLower()) {
          name = browser.Name;
          break;
        }
      }
      name = name == null
        ? Properties.Resources.DefaultWebBrowser
        : Properties.Resources.DefaultWebBrowser + " (" + name + ")";
      // The result has a null Key and Command. Its Name reads "DefaultWebBrowser resource (matched
      // name)", or just the resource when nothing matched.
      return new Browser(
        null, name, null, Properties.Resources.DefaultWebBrowser);
    }

    /// <summary>
    /// Reads HKCR\key\shell\open\command and expands it if needed, then keeps only the first
    /// argument with its quotes stripped, which is the executable. Paths containing "~" go through
    /// Path.GetFullPath. Returns null when no command is registered.
    /// </summary>
    static string GetShellOpenCommand(string key) {
      object o = RegistryUtility.GetDefaultValue(HKCR, Utility.JoinKey(key, @"shell\open\command"));
      string command = (o is ExpandString) ? ((ExpandString)o).ExpandValue : o as string;
      if (string.IsNullOrEmpty(command)) {
        return null;
      }
      command = Utility.SplitArguments(command)[0].Trim('\"');
      return command.Contains("~")
        ? Path.GetFullPath(command)
        : command;
    }

    /// <summary>
    /// Skips subkeys for which Webmail.GetWebmail returns an entry. The icon comes from
    /// Protocols\mailto\DefaultIcon. There is no fallback entry, so the array may be empty.
    /// </summary>
    static MailClient[] CollectMailClients() {
      List<MailClient> list = new List<MailClient>();

      foreach (string name in RegistryUtility.GetKeyNames(HKLM, @"SOFTWARE\Clients\Mail")) {
        if (Webmail.GetWebmail(name) != null) {
          continue;
        }

        string key = RegistryUtility.GetDefaultValue(HKLM, Utility.JoinKey(@"SOFTWARE\Clients\Mail", name)) as string;
        object o = RegistryUtility.GetDefaultValue(
          HKLM, Utility.JoinKey(@"SOFTWARE\Clients\Mail", name, @"shell\open\command"));
        string command = (o is ExpandString) ? ((ExpandString)o).ExpandValue : o as string;
        o = RegistryUtility.GetDefaultValue(
            HKLM, Utility.JoinKey(@"SOFTWARE\Clients\Mail", name, @"Protocols\mailto\DefaultIcon"));
        string icon = (o is ExpandString) ? ((ExpandString)o).ExpandValue : o as string;

        if (!string.IsNullOrEmpty(command)) {
          if (name == "Outlook Express" || name == "Windows Mail" || name == "Windows Live Mail") {
            // These three clients store the icon with a ",index" suffix, which is removed here as
            // for Internet Explorer.
            icon = icon.Substring(0, icon.LastIndexOf(','));
          }
          list.Add(new MailClient(name, key, command, icon));
        }
      }
      return list.ToArray();
    }

    /// <summary>
    /// Uses an exact, case-sensitive match against the fixed Locales list. Null, empty or unlisted
    /// keys return null.
    /// </summary>
    internal static Locale GetLocale(string key) {
      if (!string.IsNullOrEmpty(key)) {
        foreach (Locale locale in Locales) {
          if (locale.Key == key) {
            return locale;
          }
        }
      }
      return null;
    }

    internal class Locale {
      internal string Key { get; private set; }
      internal string Name { get; private set; }

      internal Locale(string key) {
        this.Key = key;
        // DisplayName is localized according to the framework's UI language, so the same key can
        // show different text on different systems.
        this.Name = CultureInfo.GetCultureInfo(key).DisplayName;
      }

      public override string ToString() {
        return this.Name;
      }
    }
  }
}
