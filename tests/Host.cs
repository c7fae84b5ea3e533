using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using WebMailer.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WebMailer.Tests {
  /// <summary>
  /// Runs a piece of the program on a thread of its own, as its UI thread, and answers each modal
  /// box that opens meanwhile: the box and its text (null for a form other than a message box) go
  /// to the answer, which closes it. The texts of the message boxes are kept in Messages.
  /// </summary>
  internal sealed class Session {
    internal readonly List<string> Messages = new List<string>();

    /// <summary>
    /// The test host is started from a folder of the SDK's: the web mail icons, which the program
    /// looks for beside its exe, are pointed at the copies that the build put beside this one.
    /// </summary>
    static Session() {
      string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
      FieldInfo icon = typeof(Clients.Client).GetField("<Icon>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance);
      foreach (FieldInfo field in typeof(Webmail).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)) {
        if (field.FieldType != typeof(Webmail)) continue;
        object mailer = field.GetValue(null);
        icon.SetValue(mailer, Path.Combine(folder, Path.GetFileName((string)icon.GetValue(mailer))));
      }
    }

    internal static Session Run(Action body, Action<Form, string> answer = null) {
      var session = new Session();
      var answered = new Dictionary<Form, DateTime>();
      Exception error = null;
      var thread = new Thread(() => {
        ThreadExceptionEventHandler failed = (sender, e) => error = error ?? e.Exception;
        Application.ThreadException += failed;
        using (var timer = new System.Windows.Forms.Timer { Interval = 100 }) {
          timer.Tick += (sender, e) => {
            Form box = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
            DateTime at;
            // A box is answered once a showing: an answer that closes it holds it off for a while.
            if (box == null || (answered.TryGetValue(box, out at) && DateTime.Now - at < TimeSpan.FromSeconds(1))) return;
            answered[box] = DateTime.MaxValue;
            // Answered from a posted call, so that the timer ticks on while an answer opens another box.
            box.BeginInvoke(new Action(() => {
              FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
              string message = (text == null) ? null : (string)text.GetValue(box);
              if (message != null) session.Messages.Add(message);
              if (answer != null) answer(box, message);
              else box.DialogResult = DialogResult.OK;
              answered[box] = (box.DialogResult == DialogResult.None) ? DateTime.MinValue : DateTime.Now;
            }));
          };
          timer.Start();
          try { body(); }
          catch (Exception ex) { error = error ?? ex; }
          finally { Application.ThreadException -= failed; }
        }
      });
      thread.SetApartmentState(ApartmentState.STA);
      thread.Start();
      Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "the program was left waiting");
      if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
      return session;
    }

    /// <summary>Puts every setting back to its default and saves them.</summary>
    internal static void ResetSettings() {
      foreach (SettingsProperty property in Settings.Default.Properties) {
        Settings.Default[property.Name] = TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString((string)property.DefaultValue);
      }
      Settings.Default.Save();
    }

    internal static T Field<T>(object owner, string name) {
      return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }

    internal static MainForm ShowMainForm() {
      var form = new MainForm();
      form.Show();
      Application.DoEvents();
      return form;
    }
  }

  /// <summary>
  /// What the stand-in browser and mail program (stubs/stub-app) were opened with; the README's
  /// test command points STUB_APP_LOG at a file of the run's scratch folder.
  /// </summary>
  internal static class StubApp {
    static readonly string log = Environment.GetEnvironmentVariable("STUB_APP_LOG");

    internal static void Clear() {
      File.WriteAllText(log, "");
    }

    /// <summary>Waits a while for the stand-in to write, then returns its lines.</summary>
    internal static string[] Lines(int expected = 1) {
      for (int i = 0; i < 50 && File.ReadAllLines(log).Length < expected; i++) Thread.Sleep(100);
      return File.ReadAllLines(log);
    }
  }
}
