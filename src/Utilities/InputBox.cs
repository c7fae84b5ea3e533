/*
 * Shows a modal prompt holding a message, a labelled text box prefilled with a starting value, and
 * OK and Cancel buttons. The layout is built in code on a TableLayoutPanel, and the form sizes
 * itself to fit. Closing with OK while the box is empty is refused with a warning naming the
 * field; InputText returns the text.
 */
namespace WebMailer.Utilities {
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    internal class InputBox : Form {
        private Label label;
        private string MSG_NotInput;
        private TextBox textBox;

        internal string InputText {
            get {
                return this.textBox.Text;
            }
        }

        internal InputBox(string message, string item, string initValue) {
            this.InitializeComponent(message, item);
            this.textBox.Text = initValue;
        }

        /// <summary>
        /// Rows: the message spans both columns, then the label beside the text box, then a
        /// right-anchored button panel in column 1. Cancel is placed just right of OK's margin.
        /// </summary>
        private void InitializeComponent(string message, string item) {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(InputBox));
            this.SuspendLayout();

            TableLayoutPanel table = new TableLayoutPanel();
            table.Padding = new Padding(6, 8, 5, 2);

            {
                // row 0, column 0-1
                Label txtMessage = CreateLabel(message);
                table.SetColumnSpan(txtMessage, 2);
                table.Controls.Add(txtMessage, 0, 0);
            }
            {
                // row 1, column 0
                this.label = CreateLabel(item);
                this.label.Anchor = AnchorStyles.Left;
                table.Controls.Add(this.label, 0, 1);
            }
            {
                // row 1, column 1
                this.textBox = CreateTextBox();
                table.Controls.Add(this.textBox, 1, 1);
            }
            {
                Button btnOK = CreateButton("okButton", resources);
                btnOK.DialogResult = DialogResult.OK;
                this.AcceptButton = btnOK;

                Button btnCancel = CreateButton("cancelButton", resources);
                btnCancel.DialogResult = DialogResult.Cancel;
                btnCancel.Left = (btnOK.Right + btnOK.Margin.Right) + btnCancel.Margin.Left;
                btnCancel.Margin = new Padding(btnCancel.Margin.Left, btnCancel.Margin.Top, 0, btnCancel.Margin.Bottom);
                this.CancelButton = btnCancel;

                // row 2, column 1
                Panel button = new Panel();
                button.Anchor = AnchorStyles.Right;
                button.Controls.Add(btnOK);
                button.Controls.Add(btnCancel);
                button.Size = button.PreferredSize;
                table.Controls.Add(button, 1, 2);
            }
            table.Size = table.PreferredSize;
            this.Controls.Add(table);

            // this
            this.Text = Application.ProductName;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.AutoSize = true;

            this.FormClosing += new FormClosingEventHandler(this.InputBox_FormClosing);
            this.ResumeLayout(false);
            this.MSG_NotInput = resources.GetString("NotInput");
        }

        private static Label CreateLabel(string text) {
            Label label = new Label();
            label.Text = text;
            label.Margin = new Padding(3);
            label.Size = label.PreferredSize;
            return label;
        }

        private static TextBox CreateTextBox() {
            TextBox textBox = new TextBox();
            textBox.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            return textBox;
        }

        private static Button CreateButton(string resourceName, ComponentResourceManager resources) {
            Button button = new Button();
            resources.ApplyResources(button, resourceName);
            return button;
        }

        private void InputBox_FormClosing(object sender, FormClosingEventArgs e) {
            if (DialogResult.OK != DialogResult) {
                return;
            }
            if (string.Empty == this.InputText) {
                // The field name is shown without a trailing ASCII or full-width colon, so
                // "Domain:" appears as "Domain".
                MessageUtility.ShowWarning(string.Format(this.MSG_NotInput, this.label.Text.TrimEnd(new[] { ':', '：' })));
                e.Cancel = true;
            }
        }
    }
}
