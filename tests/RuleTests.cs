/*
 * Tests the pieces under the jobs one at a time. MailURL sets WebmailHandler's private static
 * mailer by reflection and then invokes the private GenerateMailURL, so each URL case depends on
 * that shared field being set just before the call. The other tests call Utility, Clients,
 * RegistryUtility and MailUtility directly. They write keys under HKLM, HKCR and HKCU and put them
 * back or delete them in finally blocks, so later tests find the registry as before.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using WebMailer.Utilities;
using Xunit;

namespace WebMailer.Tests {
  /// <summary>
  /// The rules that the jobs rest on: the compose URLs, the encodings, the names read from the
  /// registry, and the registry work of registering and restoring.
  /// </summary>
  public class RuleTests {
    const RegistryHive HKCR = RegistryHive.ClassesRoot;
    const RegistryHive HKCU = RegistryHive.CurrentUser;
    const RegistryHive HKLM = RegistryHive.LocalMachine;
    const string MailtoCommand = @"mailto\shell\open\command";
    /// <summary>
    /// This is the command registered for stub-browser. It is used to build the registry values
    /// that tests expect.
    /// </summary>
    static readonly string stubApp = Clients.GetBrowserCommand("stub-browser");

    /// <summary>
    /// The mailer field is static and shared by every caller. Two cases running at once would
    /// overwrite each other's service.
    /// </summary>
    static string MailURL(string service, string mailto) {
      Type handler = typeof(WebmailHandler);
      handler.GetField("mailer", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Webmail.GetWebmail(service));
      return (string)handler.GetMethod("GenerateMailURL", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { mailto });
    }

    [Theory]
    // The to= address is merged into the one after "mailto:", and the query is taken as it is.
    [InlineData("Gmail Basic", "mailto:a@x.com?to=b@y.com&subject=Hi",
      "http://mail.google.com/?ui=html&v=b&cs=wh&to=a@x.com, b@y.com&subject=Hi")]
    // Merged only when an address comes before the "?"; NAVER drops line breaks.
    [InlineData("NAVER Mail", "mailto:a@x.kr?to=b@y.kr&body=l1%0D%0Al2",
      "http://mail.naver.com/write_popup3.nhn?cmd=compose&to=mailto:a@x.kr, b@y.kr&body=l1l2")]
    [InlineData("NAVER Mail", "mailto:?to=b@y.kr",
      "http://mail.naver.com/write_popup3.nhn?cmd=compose&to=mailto:&to=b@y.kr")]
    // The whole link is one encoded value, but Yandex (and its regional services) get the keys back.
    [InlineData("Gmail", "mailto:a@x.com?subject=Hello%20there",
      "http://mail.google.com/?extsrc=mailto&url=mailto%3aa%40x.com%3fsubject%3dHello%2520there")]
    [InlineData("YandexRu.Mail", "mailto:a@x.ru?subject=Hi",
      "http://mail.yandex.ru/compose?mailto=mailto%3aa%40x.ru&subject=Hi")]
    // AOL escapes the subject's escapes and turns line breaks into spaces; a bare link opens the page.
    [InlineData("AOL Mail", "mailto:a@x.com?subject=50%25%3D&body=l1%0D%0Al2",
      "http://mail.aol.com/compose-message.aspx?to=mailto:a@x.com?subject=50%2525%253d&body=l1%20%20l2")]
    [InlineData("AOL Mail", "mailto:", "http://mail.aol.com/compose-message.aspx?to=")]
    // FastMail escapes ampersands and line breaks once more.
    [InlineData("FastMail", "mailto:a@x.com?subject=a%26b&body=l1%0D%0A",
      "http://fastmail.fm/action/compose/?mailto=mailto:a@x.com?subject=a%2526b%26body=l1%250d%250a")]
    // Excite takes EUC-JP; Yahoo JAPAN gets the text as it came, with its own key names.
    [InlineData("ExciteJP Mail", "mailto:a@x.jp?subject=%E3%81%82",
      "http://mail.excite.co.jp/?view=mail_write&TO=a@x.jp&SUBJECT=%a4%a2")]
    [InlineData("Yahoo JAPAN Mail", "mailto:a@x.jp?subject=%E3%81%82&body=b",
      "http://compose.mail.yahoo.co.jp/?To=mailto%3aa%40x.jp%3fSubject%3d%25E3%2581%2582%26Body%3db")]
    public void EachServiceGetsItsOwnComposeURL(string service, string mailto, string expected) {
      // Gmail case traced: the whole link is escaped with lowercase hex, so ':' becomes %3a, '@'
      // %40, '?' %3f and '=' %3d. The '%' of the existing %20 becomes %25, which gives %2520.
      Assert.Equal(expected, MailURL(service, mailto));
    }

    [Fact]
    public void DecodeFindsTheJapaneseEncodingAndEncodeDoesNotEncodeTwice() {
      // The same character, written as three different byte escapes, decodes to one result each
      // time.
      Assert.Equal("あ", Utility.Decode("%E3%81%82"));
      Assert.Equal("あ", Utility.Decode("%A4%A2"));
      Assert.Equal("あ", Utility.Decode("%82%A0"));
      // A percent sign followed by no hex digits is left as it is.
      Assert.Equal("100%", Utility.Decode("100%"));
      // The percent signs of the input are not escaped again. The output uses lowercase hex.
      Assert.Equal("%82%a0", Utility.Encode("%E3%81%82", "Shift_JIS"));
      Assert.Equal("a%20b", Utility.Encode("a b", "UTF-8"));
    }

    [Fact]
    public void ArgumentsSplitOutsideQuotesAndQuotesAreAddedWhereMissing() {
      // The two spaces in the input yield one separator and no empty argument. Quoted parts keep
      // their quotes.
      Assert.Equal(new[] { "\"C:\\Program Files\\b.exe\"", "--", "\"%1\"" },
        Utility.SplitArguments("\"C:\\Program Files\\b.exe\"  -- \"%1\""));
      Assert.Equal("\"abc\"", Utility.DoubleQuote("abc"));
      // Only the missing closing quote is added, and null gives an empty string.
      Assert.Equal("\"abc\"", Utility.DoubleQuote("\"abc"));
      Assert.Equal("", Utility.DoubleQuote(null));
    }

    [Fact]
    public void MailClientNamesComeFromTheProgIdOrTheRegistryAndWebMailIsNotListedAsOne() {
      // Two entries are added under HKLM Clients\Mail. Gmail's has an open command, and
      // Thunderbird's has only a display name.
      const string thunderbird = @"SOFTWARE\Clients\Mail\Mozilla Thunderbird", gmail = @"SOFTWARE\Clients\Mail\Gmail";
      MethodInfo collectMailClients = typeof(Clients).GetMethod("CollectMailClients", BindingFlags.NonPublic | BindingFlags.Static);
      RegistryUtility.SetDefaultValue(HKLM, thunderbird, "Mozilla Thunderbird 9");
      RegistryUtility.SetDefaultValue(HKLM, gmail, "Gmail (Google Mail)");
      RegistryUtility.SetDefaultValue(HKLM, gmail + @"\shell\open\command", stubApp);
      try {
        // The ProgId's Thunderbird prefix finds the registry entry's display name.
        Assert.Equal("Mozilla Thunderbird 9", Clients.GetMailClientName("Thunderbird.Url.mailto"));
        // An unknown ProgId falls back to its part before ".Url.mailto".
        Assert.Equal("Foo", Clients.GetMailClientName("Foo.Url.mailto"));
        Assert.Equal("", Clients.GetMailClientName(null));
        // Web mail is left out of the mail programs, and so is a program without a command.
        Assert.Equal(new[] { "Stub Mail" }, ((Clients.MailClient[])collectMailClients.Invoke(null, null)).Select(c => c.Name));
      }
      finally {
        // Both keys are removed even when an assert fails.
        RegistryUtility.DeleteKey(HKLM, thunderbird);
        RegistryUtility.DeleteKey(HKLM, gmail);
      }
    }

    [Fact]
    public void TheDefaultBrowserIsNamedAfterTheBrowserThatItsCommandStarts() {
      const string http = @"http\shell\open\command";
      MethodInfo getDefaultBrowser = typeof(Clients).GetMethod("GetDefaultBrowser", BindingFlags.NonPublic | BindingFlags.Static);
      // The current http command is kept so that the finally can write it back.
      object registered = RegistryUtility.GetDefaultValue(HKCR, http);
      try {
        // The upper-cased, quoted command with -- still matches stub-browser's command.
        RegistryUtility.SetDefaultValue(HKCR, http, "\"" + stubApp.ToUpperInvariant() + "\" -- \"%1\"");
        Assert.Equal("Default Web Browser (Stub Browser)", getDefaultBrowser.Invoke(null, null).ToString());
        // A command that matches no browser gives the plain name.
        RegistryUtility.SetDefaultValue(HKCR, http, "/usr/bin/another-browser \"%1\"");
        Assert.Equal("Default Web Browser", getDefaultBrowser.Invoke(null, null).ToString());
      }
      finally {
        RegistryUtility.SetDefaultValue(HKCR, http, registered);
      }
    }

    [Fact]
    public void CopyKeyToCopiesSubkeysAndValuesAndKeepsExpandableStrings() {
      // The test works in a scratch key under HKCU. It uses a string, a DWord, a QWord and a
      // subkey holding an ExpandString.
      const string from = @"Software\WebMailerTests\From", to = @"Software\WebMailerTests\To";
      RegistryUtility.SetValue(HKCU, from, "text", "plain");
      RegistryUtility.SetValue(HKCU, from, "number", 7);
      RegistryUtility.SetValue(HKCU, from, "large", 1L << 40, RegistryValueKind.QWord);
      RegistryUtility.SetDefaultValue(HKCU, from + @"\DefaultIcon", new ExpandString("%HOME%/mail,0"));
      RegistryUtility.CopyKeyTo(HKCU, from, HKCU, to);

      Assert.Equal("plain", RegistryUtility.GetValue(HKCU, to, "text"));
      // Value kinds survive the copy: 7 comes back as an int, and 1L << 40 comes back as a long.
      Assert.Equal(7, RegistryUtility.GetValue(HKCU, to, "number"));
      Assert.Equal(1L << 40, RegistryUtility.GetValue(HKCU, to, "large"));
      // The copied icon is still an ExpandString. ToString keeps %HOME% as written, and
      // ExpandValue replaces it with the environment value.
      var icon = RegistryUtility.GetDefaultValue(HKCU, to + @"\DefaultIcon") as ExpandString;
      Assert.Equal("%HOME%/mail,0", icon.ToString());
      Assert.Equal(Environment.GetEnvironmentVariable("HOME") + "/mail,0", icon.ExpandValue);

      // Setting a value to null deletes it.
      RegistryUtility.SetValue(HKCU, to, "text", null);
      Assert.False(RegistryUtility.ExistsValue(HKCU, to, "text"));
      // Deleting the parent key also removes the From and To subkeys beneath it.
      RegistryUtility.DeleteKey(HKCU, @"Software\WebMailerTests");
      Assert.False(RegistryUtility.ExistsKey(HKCU, from));
      // Deleting a key that is already gone must not throw.
      RegistryUtility.DeleteKey(HKCU, @"Software\WebMailerTests");
      // A key directly under the hive root is deleted as well.
      RegistryUtility.SetDefaultValue(HKCU, "WebMailerTests", "top");
      RegistryUtility.DeleteKey(HKCU, "WebMailerTests");
      Assert.False(RegistryUtility.ExistsKey(HKCU, "WebMailerTests"));
    }

    [Fact]
    public void UpdateMailtoProtocolLeavesWebMailAloneAndPutsBackTheProgramOrTheBareProtocol() {
      RegistryUtility2.SetDefaultValue(HKCR, MailtoCommand, "web mail");
      // A web mail name leaves the current command untouched.
      MailUtility.UpdateMailtoProtocol("Gmail");
      Assert.Equal("web mail", RegistryUtility2.GetDefaultValue(HKCR, MailtoCommand));

      // A mail program name writes that program's command with "%1" after it, plus an ExpandString
      // icon.
      MailUtility.UpdateMailtoProtocol("stub-mail");
      Assert.Equal(stubApp + " \"%1\"", RegistryUtility2.GetDefaultValue(HKCR, MailtoCommand));
      Assert.IsType<ExpandString>(RegistryUtility2.GetDefaultValue(HKCR, @"mailto\DefaultIcon"));

      // An empty name removes the command but keeps mailto as a protocol, with an empty "URL
      // Protocol" value.
      MailUtility.UpdateMailtoProtocol("");
      Assert.Null(RegistryUtility2.GetDefaultValue(HKCR, MailtoCommand));
      Assert.Equal("", RegistryUtility2.GetValue(HKCR, "mailto", "URL Protocol"));
    }

    [Fact]
    public void UnregisterMailClientRemovesTheHandlerAndTheMachineEntryNoDefaultNames() {
      const string mail = @"SOFTWARE\Clients\Mail", gmail = @"SOFTWARE\Clients\Mail\Gmail";
      RegistryUtility2.SetDefaultValue(HKCR, MailtoCommand, "web mail");
      // An empty name leaves the mailto key in place.
      MailUtility.UnregisterMailClient("");
      Assert.True(RegistryUtility2.ExistsKey(HKCR, "mailto"));

      RegistryUtility.SetDefaultValue(HKLM, gmail, "Gmail");
      RegistryUtility.SetDefaultValue(HKLM, mail, "Gmail");
      try {
        // Gmail's handler key in HKCR goes away. Its machine entry stays while the machine's
        // default mail program is Gmail.
        MailUtility.UnregisterMailClient("Gmail");
        Assert.False(RegistryUtility2.ExistsKey(HKCR, "mailto"));
        Assert.True(RegistryUtility.ExistsKey(HKLM, gmail));

        // Run as root here, the program counts as an administrator.
        RegistryUtility.SetDefaultValue(HKLM, mail, "stub-mail");
        // Once the default is another program, the Gmail entry is removed.
        MailUtility.UnregisterMailClient("Gmail");
        Assert.False(RegistryUtility.ExistsKey(HKLM, gmail));
      }
      finally {
        // The machine default goes back to stub-mail, and the Gmail entry is deleted whatever the
        // outcome.
        RegistryUtility.SetDefaultValue(HKLM, mail, "stub-mail");
        RegistryUtility.DeleteKey(HKLM, gmail);
      }
    }
  }
}
