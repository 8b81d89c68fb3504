/*
 * A fixed "About" dialog showing the program title, a version and a serial number. The caller
 * fills AppVersion and SerialNum before showing it, and the Load handler copies them into the
 * labels. The OK button closes the dialog with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VOL3DPnt {
    //--- バージョン情報 ---
    public class AboutForm : Form {
        /// <summary>
        /// These are read only in AboutForm_Load, so they must be set before the form is shown.
        /// Null shows as an empty value.
        /// </summary>
        public string AppVersion, SerialNum;

        private Label TitleLabel, VersionLabel, SerialLabel;
        private Button OKButton;

        public AboutForm() {
            Text = "バージョン情報";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 170);

            TitleLabel = new Label { Name = "TitleLabel", Text = "造成計画計算６　造成3D任意点", AutoSize = true, Location = new System.Drawing.Point(20, 20) };
            // The title uses the form's own font family at 1.3 times its size, in bold.
            TitleLabel.Font = new Font(Font.FontFamily, Font.Size * 1.3f, FontStyle.Bold);
            VersionLabel = new Label { Name = "VersionLabel", AutoSize = true, Location = new System.Drawing.Point(24, 62) };
            SerialLabel = new Label { Name = "SerialLabel", AutoSize = true, Location = new System.Drawing.Point(24, 88) };
            OKButton = new Button { Name = "OKButton", Text = "OK", Location = new System.Drawing.Point(305, 125), Size = new Size(95, 30), DialogResult = DialogResult.OK };
            Controls.Add(TitleLabel);
            Controls.Add(VersionLabel);
            Controls.Add(SerialLabel);
            Controls.Add(OKButton);
            // OK is both the accept and the cancel button, so Enter and Esc both close the dialog
            // the same way.
            AcceptButton = OKButton;
            CancelButton = OKButton;

            Load += AboutForm_Load;
        }

        private void AboutForm_Load(object sender, EventArgs e) {
            VersionLabel.Text = "バージョン　" + (AppVersion ?? "");
            SerialLabel.Text = "シリアル番号　" + (SerialNum ?? "");
        }
    }
}
