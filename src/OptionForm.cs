/*
 * Shows a fixed options dialog whose two check boxes are loaded from Settings.Default on Load and
 * written back and saved by OK, while Cancel closes without writing. The restore button puts the
 * saved original mail-client values back into HKCU, into HKLM when running as administrator, and
 * into the mailto UserChoice key. It then unregisters the web mail client through MailUtility,
 * clears the mailer settings and closes the dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Security;
using System.Windows.Forms;
using Microsoft.Win32;
using WebMailer.Utilities;
using WebMailer.Properties;

namespace WebMailer
{
    public class OptionForm : System.Windows.Forms.Form
    {
        private const Microsoft.Win32.RegistryHive HKCU =
            Microsoft.Win32.RegistryHive.CurrentUser;
        private const Microsoft.Win32.RegistryHive HKLM =
            Microsoft.Win32.RegistryHive.LocalMachine;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnRestore;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Panel pnlTask;
        private System.Windows.Forms.CheckBox chkPin;
        private System.Windows.Forms.CheckBox chkConfirm;

        public OptionForm()
        {
            this.InitializeComponent();
            
            this.Font = Utility.createFont(this.Font);
            // The pin option stays usable only when the version flag is XP, 2003, Vista or 2008;
            // every other result, including Win7, disables it.
            if (!OSFlag.WinXP &&
                !OSFlag.Win2003 &&
                !OSFlag.WinVista &&
                !OSFlag.Win2008)
            {
                this.chkPin.Enabled = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionForm));
            this.btnRestore = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.pnlTask = new System.Windows.Forms.Panel();
            this.chkPin = new System.Windows.Forms.CheckBox();
            this.chkConfirm = new System.Windows.Forms.CheckBox();
            this.pnlTask.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnRestore
            // 
            resources.ApplyResources(this.btnRestore, "btnRestore");
            this.btnRestore.Name = "btnRestore";
            this.btnRestore.UseVisualStyleBackColor = true;
            this.btnRestore.Click += new System.EventHandler(this.btnRestore_Click);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // pnlTask
            // 
            this.pnlTask.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.pnlTask.Controls.Add(this.chkPin);
            this.pnlTask.Controls.Add(this.chkConfirm);
            resources.ApplyResources(this.pnlTask, "pnlTask");
            this.pnlTask.Name = "pnlTask";
            // 
            // chkPin
            // 
            resources.ApplyResources(this.chkPin, "chkPin");
            this.chkPin.Name = "chkPin";
            this.chkPin.UseVisualStyleBackColor = true;
            this.chkPin.CheckedChanged += new System.EventHandler(this.chkPin_CheckedChanged);
            // 
            // chkConfirm
            // 
            resources.ApplyResources(this.chkConfirm, "chkConfirm");
            this.chkConfirm.Name = "chkConfirm";
            this.chkConfirm.UseVisualStyleBackColor = true;
            // 
            // OptionForm
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.pnlTask);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnRestore);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionForm";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.OptionForm_Load);
            this.pnlTask.ResumeLayout(false);
            this.pnlTask.PerformLayout();
            this.ResumeLayout(false);
        }

        private void OptionForm_Load(object sender, EventArgs e)
        {
            // The box has the opposite meaning to the setting: checked means no confirmation is
            // shown, so the value is negated here and again in btnOK_Click.
            chkConfirm.Checked = !Settings.Default.ShowConfirm;
            // A disabled pin box keeps the state InitializeComponent gave it. Loading true while
            // not administrator fires chkPin_CheckedChanged, which shows the notice and unchecks
            // the box.
            if (chkPin.Enabled)
                chkPin.Checked = Settings.Default.PinToStartMenu;
        }


        private void btnOK_Click(object sender, EventArgs e)
        {
            // Runs before the dialog closes through the button's DialogResult; a disabled chkPin
            // still has its unloaded state written to PinToStartMenu.
            Settings.Default.PinToStartMenu = chkPin.Checked;
            Settings.Default.ShowConfirm = !chkConfirm.Checked;
            Settings.Default.Save();
        }


        private void btnRestore_Click(object sender, EventArgs e)
        {
            // Only these two exceptions are caught: the restore stops at the failing registry
            // write, the settings stay uncleared and the dialog stays open.
            try
            {
                _btnRestore_Click();
            }
            catch (SecurityException)
            {
                // Ignored.
            }
            catch (UnauthorizedAccessException)
            {
                // Ignored.
            }
        }

        private void _btnRestore_Click()
        {
            // Prefers the saved HKCU client name; for example, an empty HKCU value with HKLM value
            // Foo gives key Foo for the name lookup and UpdateMailtoProtocol.
            string key = Settings.Default.HKCU_Clients_Mail;
            if (string.IsNullOrEmpty(key))
                key = Settings.Default.HKLM_Clients_Mail;

            string defaultKey = null;
            if (OSFlag.WinVista ||
                OSFlag.Win2008 ||
                OSFlag.Win7 ||
                OSFlag.Win2008R2)
            {
                defaultKey = Clients.GetMailClientName(Settings.Default.HKCU_UserChoice);
            }
            if (string.IsNullOrEmpty(defaultKey))
            {
                // Before Vista this is the only lookup: the display name stored as the default
                // value under the client's HKLM key.
                defaultKey = RegistryUtility.GetDefaultValue(HKLM,
                    Utility.JoinKey("SOFTWARE\\Clients\\Mail", key)) as string;
            }

            // Create message.
            string message = string.IsNullOrEmpty(defaultKey)
                ? Resources.DeleteDefaultMailer
                : string.Format(Resources.RestoreDefaultMailer, defaultKey);

            // Any answer but Yes leaves the registry and settings untouched.
            if (DialogResult.Yes != MessageUtility.ShowConfirm(message)) return;

            // Restore HKCU registry.
            RegistryUtility2.SetDefaultValue(HKCU,
                "SOFTWARE\\Clients\\Mail", Settings.Default.HKCU_Clients_Mail);

            // Restore HKLM registry in admin privilege.
            if (PrivilegeUtility.IsAdministrator)
            {
                RegistryUtility.SetDefaultValue(HKLM,
                    "SOFTWARE\\Clients\\Mail", Settings.Default.HKLM_Clients_Mail);
            }

            // Restore UserChoice registry.
            RegistryUtility2.SetValue(HKCU,
                "Software\\Microsoft\\Windows\\Shell\\Associations\\UrlAssociations\\mailto\\UserChoice",
                "Progid", Settings.Default.HKCU_UserChoice);

            // Remove Web mail client.
            MailUtility.UnregisterMailClient(Settings.Default.MailerType);

            // Update mailto protocol.
            MailUtility.UpdateMailtoProtocol(key);

            // Remove the default mail client setting.
            Settings.Default.MailerType = string.Empty;
            // These are cleared only after UnregisterMailClient has read MailerType, since that
            // call needs the old value.
            Settings.Default.BrowserType = string.Empty;
            Settings.Default.WebmailLocale = string.Empty;
            Settings.Default.GoogleAppsDomain = string.Empty;
            Settings.Default.Save();

            // End application.
            this.Close();
        }


        private void chkPin_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecking here raises CheckedChanged again with Checked false, which fails this
            // test, so it does not loop.
            if (chkPin.Checked && !PrivilegeUtility.IsAdministrator)
            {
                MessageUtility.ShowInfo(Resources.RunAsAdmin);
                chkPin.Checked = false;
            }
        }
    }
}
