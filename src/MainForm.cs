/*
 * Lets the user pick a webmail service, browser and locale, and registers that service as the mail
 * client and mailto handler. The constructor restores saved choices from the settings. On first
 * run it also records the existing registry values before anything changes them. Changing the
 * locale or the mode radio buttons refills the mailer list. OK writes the registry through
 * _btnOK_Click and exits, and FormClosing then persists all settings, so every change made here
 * reaches disk only on close.
 */
namespace WebMailer {
    using Microsoft.Win32;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using WebMailer.Utilities;

    public class MainForm : Form {
        /// <summary>
        /// Created on the first click of btnOption and reused after that; it is not in components,
        /// so MainForm_FormClosing disposes it.
        /// </summary>
        private Form optionForm;
        private const RegistryHive HKCU = RegistryHive.CurrentUser;
        private const RegistryHive HKLM = RegistryHive.LocalMachine;
        private IContainer components;
        private ComboBox cmbMailer;
        private ComboBox cmbBrowser;
        private ComboBox cmbLocale;
        private Button btnOption;
        private Button btnOK;
        private Button btnCancel;
        private Label lblMailer;
        private Label lblBrowser;
        private Panel pnlTask;
        private RadioButton rdWebmail;
        private RadioButton rdMailClient;
        public MainForm() {
            // Upgrade migrates stored user settings into the current settings file. IsUpgraded
            // limits this to one run, but the flag stays unsaved until Save runs in
            // MainForm_FormClosing.
            if (!Properties.Settings.Default.IsUpgraded) {
                Properties.Settings.Default.Upgrade();
                Properties.Settings.Default.IsUpgraded = true;
            }
            this.InitializeComponent();
            this.Font = Utility.createFont(this.Font);
            Version v = new Version(Application.ProductVersion);
            int digit = (v.Revision > 0) ? 4 : ((v.Build > 0) ? 3 : 2);
            this.Text = string.Format(this.Text, v.ToString(digit));
            this.cmbLocale.Items.AddRange(Clients.Locales);
            // Setting the selection raises cmbLocale_SelectedIndexChanged, which fills cmbMailer
            // for this locale, so the next line has items to select from.
            this.cmbLocale.SelectedItem = Clients.CurrentLocale;
            // An unknown or empty saved key yields null here, and Gmail is used instead.
            Webmail mailType = Webmail.GetWebmail(Properties.Settings.Default.MailerType);
            this.cmbMailer.SelectedItem = mailType ?? Webmail.Gmail;
            this.cmbBrowser.Items.AddRange(Clients.Browsers);
            if (null != Clients.DefaultBrowser) {
                this.cmbBrowser.Items.Add(Clients.DefaultBrowser);
            }
            Clients.Browser browserType = Clients.GetBrowser(Properties.Settings.Default.BrowserType);
            this.cmbBrowser.SelectedItem = browserType ?? Clients.DefaultBrowser;
            // Runs once, before _btnOK_Click can change them: snapshots the per-user and machine
            // mail client defaults and the per-user mailto UserChoice ProgId.
            if (Properties.Settings.Default.IsFirstBoot) {
                Properties.Settings.Default.HKCU_Clients_Mail = RegistryUtility2.GetDefaultValue(HKCU, "SOFTWARE\\Clients\\Mail") as string;
                Properties.Settings.Default.HKLM_Clients_Mail = RegistryUtility.GetDefaultValue(HKLM, "SOFTWARE\\Clients\\Mail") as string;
                Properties.Settings.Default.HKCU_UserChoice = RegistryUtility2.GetValue(HKCU, "Software\\Microsoft\\Windows\\Shell\\Associations\\UrlAssociations\\mailto\\UserChoice", "Progid") as string;
                Properties.Settings.Default.IsFirstBoot = false;
            }
        }

        /// <summary>
        /// Application.Exit in btnOK_Click and btnCancel_Click also raises this event, so those
        /// paths save settings here as well.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e) {
            if (null != this.optionForm) {
                this.optionForm.Dispose();
            }

            Properties.Settings.Default.Save();
        }

        private void btnOK_Click(object sender, EventArgs e) {
            if (this.rdMailClient.Checked) {
                MessageUtility.ShowWarning(string.Format(Properties.Resources.NotAvailableFeature, this.rdMailClient.Text));
                return;
            }

            Webmail wm = (Webmail)this.cmbMailer.SelectedItem;
            if (Webmail.GoogleApps == wm) {
                string txt = MessageUtility.ShowInput(Properties.Resources.InputDomain, Properties.Resources.DomainName, Properties.Settings.Default.GoogleAppsDomain);
                // An empty result leaves the window open with nothing changed.
                if (string.Empty == txt) {
                    return;
                }
                // Trailing slashes are removed, so "example.com/" is stored as "example.com".
                Properties.Settings.Default.GoogleAppsDomain = txt.TrimEnd('/');
                // Applied to the same Webmail object that _btnOK_Click reads back from cmbMailer,
                // so its command includes the domain.
                wm.FormatURL(Properties.Settings.Default.GoogleAppsDomain);
            }
            try {
                _btnOK_Click();
                // Reached only when _btnOK_Click finished without an access exception.
                Application.Exit();
            }
            // A write refused for lack of access has already been reported by RegistryUtility; the
            // window stays open so the user can try again or cancel.
            catch (System.Security.SecurityException) {
            }
            catch (System.UnauthorizedAccessException) {
            }
        }

        /// <summary>
        /// Order matters: the old handler is unregistered using the saved MailerType before that
        /// setting is overwritten with the new key. The new client is then registered and bound to
        /// mailto.
        /// </summary>
        private void _btnOK_Click() {
            Webmail wm = (Webmail)this.cmbMailer.SelectedItem;
            Clients.Browser cb = (Clients.Browser)this.cmbBrowser.SelectedItem;

            // PinToStartMenu
            if (Properties.Settings.Default.PinToStartMenu) {
                // Makes the chosen webmail the per-user default mail client, which
                // RefreshStartMenu announces at the end.
                RegistryUtility2.SetDefaultValue(HKCU, "SOFTWARE\\Clients\\Mail", wm.Key);
            }
            // Remove "Software\\Microsoft\\Windows\\Shell\\Associations\\UrlAssociations\\mailto\\UserChoice"
            RegistryUtility2.DeleteKey(HKCU, "Software\\Microsoft\\Windows\\Shell\\Associations\\UrlAssociations\\mailto\\UserChoice");
            // Remove mailto Registry.
            MailUtility.UnregisterMailClient(Properties.Settings.Default.MailerType);
            // Save Settings.
            Properties.Settings.Default.MailerType = wm.Key;
            Properties.Settings.Default.BrowserType = cb.Key;
            Properties.Settings.Default.WebmailLocale = ((Clients.Locale)this.cmbLocale.SelectedItem).Key;

            // Make Command
            string command = (string.IsNullOrEmpty(cb.Command) ? "rundll32.exe url.dll,FileProtocolHandler" : cb.Command) + (Clients.GOOGLE_CHROME_APP == cb.Key ? " --app=" : " ") + wm.Command;
            // With no browser command, the command is "rundll32.exe url.dll,FileProtocolHandler "
            // plus the webmail command. For the Chrome app key it is the browser command, then "
            // --app=", then the webmail command with no space.
            MailUtility.RegisterMailClient(wm.Key, wm.Name, command, wm.Desc, wm.Icon);
            MailUtility.UpdateMailtoProtocol(wm.Key);
            // Refresh StartMenu
            if (Properties.Settings.Default.PinToStartMenu) {
                // Broadcasts WM_SETTINGCHANGE to all top-level windows so they pick up the changed
                // default.
                Win32API.RefreshStartMenu();
            }
            MessageUtility.ShowInfo(string.Format(Properties.Resources.SetAsDefaultMailer, wm));
        }

        private void btnCancel_Click(object sender, EventArgs e) {
            Application.Exit();
        }

        /// <summary>
        /// ShowDialog does not dispose the form on close, so the same instance can be shown again.
        /// </summary>
        private void btnOption_Click(object sender, EventArgs e) {
            if (this.optionForm == null) {
                this.optionForm = new OptionForm();
            }
            this.optionForm.ShowDialog();
        }

        /// <summary>
        /// CheckedChanged fires on both radio buttons when the choice flips, so only the newly
        /// checked one acts.
        /// </summary>
        private void rdWebmail_CheckedChanged(object sender, EventArgs e) {
            if (!this.rdWebmail.Checked) {
                return;
            }
            this.cmbLocale.Enabled = true;
            this.cmbBrowser.Enabled = true;
            this.RebuildMailerList();
        }

        private void cmbLocale_SelectedIndexChanged(object sender, EventArgs e) {
            Clients.CurrentLocale = (Clients.Locale)this.cmbLocale.SelectedItem;
            this.RebuildMailerList();
        }

        /// <summary>
        /// cmbMailer is Sorted, so index 0 is the first name alphabetically, not the first item
        /// returned by GetWebmails.
        /// </summary>
        private void RebuildMailerList() {
            this.cmbMailer.Items.Clear();
            this.cmbMailer.Items.AddRange(Webmail.GetWebmails((Clients.Locale)this.cmbLocale.SelectedItem));
            this.cmbMailer.SelectedIndex = 0;
        }

        /// <summary>
        /// With no mail clients, a plain string placeholder is shown. If there are several and the
        /// first sorted item has key "Hotmail", the second is preselected instead.
        /// </summary>
        private void rdMailClient_CheckedChanged(object sender, EventArgs e) {
            if (!this.rdMailClient.Checked) {
                return;
            }
            this.cmbLocale.Enabled = false;
            this.cmbBrowser.Enabled = false;
            this.cmbMailer.Items.Clear();
            this.cmbMailer.Items.AddRange(Clients.MailClients);
            int index = 0;
            if (this.cmbMailer.Items.Count == 0) {
                this.cmbMailer.Items.Add(Properties.Resources.NotInstalled);
            }
            else if (this.cmbMailer.Items.Count > 1) {
                Clients.MailClient mc = this.cmbMailer.Items[0] as Clients.MailClient;
                if (mc != null && "Hotmail" == mc.Key) {
                    index++;
                }
            }
            this.cmbMailer.SelectedIndex = index;
        }

        /// <summary>
        /// Owner-draws both mailer and browser lists. A 16-pixel icon in a 20-pixel row gets
        /// iconTop 2. The text then starts at 16 + 3 = 19 pixels, and without an icon at 0.
        /// Disabled combos draw a grayed icon and GrayText.
        /// </summary>
        private void comboBox_DrawItem(object sender, DrawItemEventArgs e) {
            if (e.Index == -1) {
                return;
            }
            object item = ((ComboBox)sender).Items[e.Index];
            Icon icon = (item is Clients.Client) ? ((Clients.Client)item).Icon16 : null;
            int iconTop;
            if (icon != null) {
                iconTop = (e.Bounds.Height - icon.Height) / 2;
            }
            else {
                iconTop = 0;
            }
            int namePosX = (icon == null) ? 0 : icon.Width + 2 + 1;
            if (((ComboBox)sender).Enabled) {
                using (SolidBrush backBrush = new SolidBrush(e.BackColor), foreBrush = new SolidBrush(e.ForeColor)) {
                    e.Graphics.FillRectangle(backBrush, e.Bounds);
                    if (icon != null) {
                        e.Graphics.DrawIcon(icon, e.Bounds.X + 2, e.Bounds.Y + iconTop);
                    }
                    e.Graphics.DrawString(item.ToString(), e.Font, foreBrush, e.Bounds.X + namePosX, e.Bounds.Y + 1);
                }
            }
            else {
                if (icon != null) {
                    using (Bitmap bitmap = icon.ToBitmap()) {
                        ControlPaint.DrawImageDisabled(e.Graphics, bitmap, e.Bounds.X + 2, e.Bounds.Y + iconTop, e.BackColor);
                    }
                }
                e.Graphics.DrawString(item.ToString(), e.Font, SystemBrushes.GrayText, e.Bounds.X + namePosX, e.Bounds.Y + 1);
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// rdWebmail.Checked is set before its handler is attached, so it does not fire here.
        /// cmbLocale's handler is attached here, so the constructor's locale selection fills the
        /// mailer list.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
            this.lblMailer = new Label();
            this.lblBrowser = new Label();
            this.cmbMailer = new ComboBox();
            this.cmbBrowser = new ComboBox();
            this.btnOption = new Button();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.pnlTask = new Panel();
            this.cmbLocale = new ComboBox();
            this.rdWebmail = new RadioButton();
            this.rdMailClient = new RadioButton();
            this.pnlTask.SuspendLayout();
            this.SuspendLayout();
            resources.ApplyResources(this.lblMailer, "lblMailer");
            this.lblMailer.Name = "lblMailer";
            resources.ApplyResources(this.lblBrowser, "lblBrowser");
            this.lblBrowser.Name = "lblBrowser";
            resources.ApplyResources(this.cmbMailer, "cmbMailer");
            this.cmbMailer.DrawMode = DrawMode.OwnerDrawFixed;
            this.cmbMailer.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbMailer.FormattingEnabled = true;
            this.cmbMailer.Name = "cmbMailer";
            this.cmbMailer.Sorted = true;
            this.cmbMailer.DrawItem += new DrawItemEventHandler(this.comboBox_DrawItem);
            resources.ApplyResources(this.cmbBrowser, "cmbBrowser");
            this.cmbBrowser.DrawMode = DrawMode.OwnerDrawFixed;
            this.cmbBrowser.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbBrowser.FormattingEnabled = true;
            this.cmbBrowser.Name = "cmbBrowser";
            this.cmbBrowser.Sorted = true;
            this.cmbBrowser.DrawItem += new DrawItemEventHandler(this.comboBox_DrawItem);
            resources.ApplyResources(this.btnOption, "btnOption");
            this.btnOption.Name = "btnOption";
            this.btnOption.UseVisualStyleBackColor = true;
            this.btnOption.Click += new EventHandler(this.btnOption_Click);
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            this.pnlTask.BackColor = SystemColors.ControlLightLight;
            this.pnlTask.Controls.Add(this.lblMailer);
            this.pnlTask.Controls.Add(this.lblBrowser);
            this.pnlTask.Controls.Add(this.cmbMailer);
            this.pnlTask.Controls.Add(this.cmbBrowser);
            this.pnlTask.Controls.Add(this.cmbLocale);
            this.pnlTask.Controls.Add(this.rdWebmail);
            this.pnlTask.Controls.Add(this.rdMailClient);
            resources.ApplyResources(this.pnlTask, "pnlTask");
            this.pnlTask.Name = "pnlTask";
            this.cmbLocale.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbLocale.FormattingEnabled = true;
            resources.ApplyResources(this.cmbLocale, "cmbLocale");
            this.cmbLocale.Name = "cmbLocale";
            this.cmbLocale.Sorted = true;
            this.cmbLocale.SelectedIndexChanged += new EventHandler(this.cmbLocale_SelectedIndexChanged);
            resources.ApplyResources(this.rdWebmail, "rdWebmail");
            this.rdWebmail.Checked = true;
            this.rdWebmail.Name = "rdWebmail";
            this.rdWebmail.TabStop = true;
            this.rdWebmail.UseVisualStyleBackColor = true;
            this.rdWebmail.CheckedChanged += new EventHandler(this.rdWebmail_CheckedChanged);
            resources.ApplyResources(this.rdMailClient, "rdMailClient");
            this.rdMailClient.Name = "rdMailClient";
            this.rdMailClient.TabStop = true;
            this.rdMailClient.UseVisualStyleBackColor = true;
            this.rdMailClient.CheckedChanged += new EventHandler(this.rdMailClient_CheckedChanged);
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.pnlTask);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOption);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.FormClosing += new FormClosingEventHandler(this.MainForm_FormClosing);
            this.pnlTask.ResumeLayout(false);
            this.pnlTask.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
