/*
 * Drives the program end to end. Session.Run runs each test body on its own STA thread: it shows
 * MainForm, sets the form's private combo boxes, clicks its buttons, and passes each modal box to
 * a callback supplied by the test. Afterwards the test checks three things: the mailto open
 * command in HKCR, the settings as saved, and the message texts the session collected. Every test
 * shares the machine's registry and settings, so the constructor clears both before each test.
 * Links are opened through WebmailHandler.OpenMailtoURL, and StubApp's log shows what the browser
 * was started with.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using WebMailer.Properties;
using WebMailer.Utilities;
using Xunit;

namespace WebMailer.Tests {
  /// <summary>
  /// One test a job, through the program's own windows and mailto handler.
  /// </summary>
  public class JobTests {
    const RegistryHive HKCR = RegistryHive.ClassesRoot;

    /// <summary>
    /// xUnit builds a new instance for every test, so this runs before each one. Every test
    /// therefore starts with default settings and no mailto key, and MailtoCommand stays null
    /// unless the test registers a handler.
    /// </summary>
    public JobTests() {
      Session.ResetSettings();
      RegistryUtility2.DeleteKey(HKCR, "mailto");
    }

    /// <summary>
    /// The as-cast turns any value that is not a string into null. The mail-program test expects
    /// null here after the constructor's delete.
    /// </summary>
    static string MailtoCommand() {
      return RegistryUtility2.GetDefaultValue(HKCR, @"mailto\shell\open\command") as string;
    }

    /// <summary>
    /// The private combo boxes are reached by field name and set through SelectedItem. The browser
    /// is always stub-browser, so every registration checked below ends in -b="stub-browser".
    /// </summary>
    static void Choose(MainForm form, Webmail mailer) {
      Session.Field<ComboBox>(form, "cmbMailer").SelectedItem = mailer;
      Session.Field<ComboBox>(form, "cmbBrowser").SelectedItem = Clients.GetBrowser("stub-browser");
    }

    /// <summary>
    /// PerformClick runs the Click handlers on this thread. Any modal box they open blocks here
    /// until the session's timer answers it.
    /// </summary>
    static void Click(Form form, string button) {
      Session.Field<Button>(form, button).PerformClick();
    }

    static string[] Items(Form form, string comboBox) {
      return Session.Field<ComboBox>(form, comboBox).Items.Cast<object>().Select(o => o.ToString()).ToArray();
    }

    /// <summary>
    /// When answer is null, each box raised by OK is closed with DialogResult.OK.
    /// </summary>
    static Session RegisterWithOk(Webmail mailer, Action<Form, string> answer = null) {
      return Session.Run(() => {
        MainForm form = Session.ShowMainForm();
        Choose(form, mailer);
        Click(form, "btnOK");
      }, answer);
    }

    [Fact]
    public void OkRegistersTheMailtoHandlerAndSavesTheChoice() {
      Session first = RegisterWithOk(Webmail.Gmail);

      // Only the tail of the command is compared, and the program path before it goes unchecked.
      // The service and browser names are quoted, and "%1" stands last.
      Assert.EndsWith(" -m=\"Gmail\" -b=\"stub-browser\" \"%1\"", MailtoCommand());
      Assert.Equal(new[] { string.Format(Resources.SetAsDefaultMailer, Webmail.Gmail) }, first.Messages);
      // Reload reads back what was saved, so the asserts below prove the choice reached storage
      // and is not only held in memory.
      Settings.Default.Reload();
      Assert.Equal("Gmail", Settings.Default.MailerType);
      Assert.Equal("stub-browser", Settings.Default.BrowserType);

      // A second registration replaces the first command, and the "!" in the service name stays
      // inside its quotes.
      RegisterWithOk(Webmail.Yahoo);
      Assert.EndsWith(" -m=\"Yahoo! Mail\" -b=\"stub-browser\" \"%1\"", MailtoCommand());
    }

    [Fact]
    public void GoogleAppsTakesTheDomainAndRefusesAnEmptyOne() {
      int asked = 0;
      // Boxes with no message text are taken as the domain prompt. The first prompt gets an empty
      // domain and the second gets "example.org/". Every box, the error box included, is closed
      // with OK.
      Session session = RegisterWithOk(Webmail.GoogleApps, (box, message) => {
        if (message == null) {
          Session.Field<TextBox>(box, "textBox").Text = (asked++ == 0) ? "" : "example.org/";
        }
        box.DialogResult = DialogResult.OK;
      });

      // Because the empty domain is refused with a message, the prompt comes back a second time.
      // The slash at the end of the second answer is dropped both from the saved domain and from
      // the built URL.
      Assert.Equal(2, asked);
      Assert.Equal("Domain name is not entered.", session.Messages[0]);
      Assert.Equal("example.org", Settings.Default.GoogleAppsDomain);
      Assert.Equal("http://mail.google.com/a/example.org/?extsrc=mailto&url=", Webmail.GoogleApps.URL);
      Assert.Contains(" -m=\"Google Apps\" ", MailtoCommand());
    }

    [Fact]
    public void MailClientModeListsTheProgramsAndRegistersNothing() {
      string[] listed = null;
      string choice = null;
      Session session = Session.Run(() => {
        MainForm form = Session.ShowMainForm();
        RadioButton mailClient = Session.Field<RadioButton>(form, "rdMailClient");
        mailClient.Checked = true;
        listed = Items(form, "cmbMailer");
        choice = mailClient.Text;
        Click(form, "btnOK");
        form.Close();
      });

      // Only the mail program found in the registry is listed.
      Assert.Equal(new[] { "Stub Mail" }, listed);
      // OK in this mode shows one NotAvailableFeature box naming the radio button's text and
      // registers nothing, so the mailto key stays absent.
      Assert.Equal(new[] { string.Format(Resources.NotAvailableFeature, choice) }, session.Messages);
      Assert.Null(MailtoCommand());
    }

    [Fact]
    public void ChoosingALanguageRebuildsTheServiceList() {
      string[] services = null;
      Session.Run(() => {
        MainForm form = Session.ShowMainForm();
        ComboBox locale = Session.Field<ComboBox>(form, "cmbLocale");
        // The finally puts English back and closes the form even if reading the list throws.
        try {
          locale.SelectedItem = Clients.GetLocale("ru");
          services = Items(form, "cmbMailer");
        }
        finally {
          locale.SelectedItem = Clients.GetLocale("en");
          form.Close();
        }
      });

      // The Russian list holds 13 services under localised names, and AOL is not among them.
      Assert.Equal(13, services.Length);
      Assert.Contains("Яндекс.Почта", services);
      Assert.Contains("Yahoo! Почта (Yahoo! Mail)", services);
      Assert.DoesNotContain("AOL Mail", services);
    }

    [Fact]
    public void OptionsSaveTheChoicesAndRestorePutsBackTheMailProgram() {
      // Gmail is registered first so that there is a handler to restore. PinToStartMenu is set in
      // memory only and is not saved here.
      RegisterWithOk(Webmail.Gmail);
      Settings.Default.PinToStartMenu = true;
      int round = 0;
      Session session = Session.Run(() => {
        MainForm form = Session.ShowMainForm();
        Click(form, "btnOption");
        Click(form, "btnOption");
        form.Close();
      }, (box, message) => {
        // Message boxes are answered Yes. The first options form gets chkConfirm ticked and OK
        // clicked, and the second gets Restore.
        if (message != null) {
          box.DialogResult = DialogResult.Yes;
        }
        else if (round++ == 0) {
          Session.Field<CheckBox>(box, "chkConfirm").Checked = true;
          Click(box, "btnOK");
        }
        else {
          Click(box, "btnRestore");
        }
      });

      // Restore asks once, naming the registered mail program. After that, ShowConfirm reads
      // false, the service choice is cleared, and the command becomes stub-browser's command
      // followed by "%1".
      Assert.Equal(new[] { string.Format(Resources.RestoreDefaultMailer, "Stub Mail") }, session.Messages);
      Settings.Default.Reload();
      Assert.False(Settings.Default.ShowConfirm);
      Assert.False(Settings.Default.PinToStartMenu);
      Assert.Equal("", Settings.Default.MailerType);
      Assert.Equal(Clients.GetBrowserCommand("stub-browser") + " \"%1\"", MailtoCommand());
    }

    [Fact]
    public void ChromeAppChoiceOpensTheComposePageInAnAppWindow() {
      Session.Run(() => {
        MainForm form = Session.ShowMainForm();
        Session.Field<ComboBox>(form, "cmbMailer").SelectedItem = Webmail.Gmail;
        Session.Field<ComboBox>(form, "cmbBrowser").SelectedItem = Clients.GetBrowser(Clients.GOOGLE_CHROME_APP);
        Click(form, "btnOK");
      });
      // The registered command must name the Chrome app choice as its browser.
      string command = MailtoCommand();
      Assert.EndsWith(" -m=\"Gmail\" -b=\"Google Chrome App\" \"%1\"", command);

      // The link is opened through that registration, split into arguments as the shell splits it.
      string[] args = Regex.Matches(command, "(?:[^ \"]|\"[^\"]*\")+").Cast<Match>().Skip(1)
        .Select(m => m.Value.Replace("\"", "").Replace("%1", "mailto:k@example.com?subject=App")).ToArray();
      // The log is cleared so that Lines sees only this run's output.
      StubApp.Clear();
      Session.Run(() => WebmailHandler.OpenMailtoURL(args), (box, message) => box.DialogResult = DialogResult.Yes);
      // The browser gets --app= followed by the compose URL with the whole link escaped, for
      // example ':' as %3a and '@' as %40.
      Assert.Equal(new[] { "--app=http://mail.google.com/?extsrc=mailto&url=mailto%3ak%40example.com%3fsubject%3dApp" }, StubApp.Lines());
    }

    [Fact]
    public void MailtoLinkOpensTheComposePageInTheChosenBrowser() {
      string[] args = { "-m=Gmail", "-b=stub-browser", "mailto:a@example.com?subject=Hi" };
      StubApp.Clear();
      bool declined = false, opened = false;
      // Answering No makes OpenMailtoURL return true, and no browser is started. Lines(0) returns
      // at once, because zero lines already meets its count.
      Session.Run(() => declined = WebmailHandler.OpenMailtoURL(args), (box, message) => box.DialogResult = DialogResult.No);
      Assert.True(declined);
      Assert.Empty(StubApp.Lines(0));

      Session session = Session.Run(() => opened = WebmailHandler.OpenMailtoURL(args), (box, message) => box.DialogResult = DialogResult.Yes);
      Assert.True(opened);
      // The confirmation text is OpenMailtoLink with the service name, followed by To and Subject
      // lines parsed from the link.
      Assert.Equal(string.Format(Resources.OpenMailtoLink, Webmail.Gmail.Name) + "\n\nTo: a@example.com\nSubject: Hi", session.Messages.Single());
      Assert.Equal(new[] { "http://mail.google.com/?extsrc=mailto&url=mailto%3aa%40example.com%3fsubject%3dHi" }, StubApp.Lines());

      // Started as the shell starts it, without a link or for an unknown service, it opens nothing.
      StubApp.Clear();
      // The real exe is started under mono as a separate process twice: once without a link and
      // once for an unknown service. Each run must exit within 30 seconds.
      foreach (string arguments in new[] { "-m=Gmail -b=stub-browser", "-m=Nothing -b=stub-browser mailto:a@example.com" }) {
        var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WebMailer.exe") + "\" " + arguments) { UseShellExecute = false };
        using (Process program = Process.Start(start)) {
          Assert.True(program.WaitForExit(30000));
        }
      }
      // Lines(0) does not wait, so this pause gives a browser that starts late the chance to write
      // before the log is checked to be empty.
      Thread.Sleep(500);
      Assert.Empty(StubApp.Lines(0));
    }
  }
}
