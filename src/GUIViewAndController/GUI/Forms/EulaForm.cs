/*
 * Shows the licence agreement (an RTF file) before anything is collected. Accept closes the
 * dialog with OK; Decline, the close box or a licence that cannot be shown give Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SyviTec.Properties;

namespace SyviTec.GUIViewAndController.GUI.Forms
{
    public class EulaForm : Form
    {
        private readonly string _eulaFilePath;

        private readonly RichTextBox _rtbEula;

        private readonly Button _btnAccept;

        public EulaForm(string eulaFilePath)
        {
            _eulaFilePath = eulaFilePath;

            Text = GuiConstants.ApplicationFullName;
            ClientSize = new Size(600, 460);
            MinimumSize = new Size(400, 300);
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;

            // The resource holds only the second, indented line of the heading.
            var lblHeading = new Label
            {
                Dock = DockStyle.Top,
                Height = 44,
                Padding = new Padding(8, 8, 8, 0),
                Font = new Font(Font, FontStyle.Bold),
                Text = "Лицензионное соглашение" + Environment.NewLine + Resources.EULAForm_ELUAForm_Load____End_User_License_Agreement
            };

            var lblPleaseRead = new Label
            {
                Dock = DockStyle.Top,
                Height = 40,
                Padding = new Padding(8, 4, 8, 0),
                Text = Resources.ELUAForm_ELUAForm_Load_Please_read_the_license_agreements__Your_must_accept_the_terms_of_this_agreement_in_order_to_use_to_use_this_tool
            };

            _rtbEula = new RichTextBox
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                BackColor = Color.White,
                // With the bar always there, Mono wraps the text to the width left beside it.
                ScrollBars = RichTextBoxScrollBars.ForcedVertical
            };

            var lblCopyright = new Label
            {
                AutoSize = true,
                Location = new Point(8, 16),
                Text = Resources.EULAForm_ELUAForm_Load__2014_Daldario_Lab_ZAO__All_Rights_Reserved_
            };

            _btnAccept = new Button
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Right,
                Size = new Size(90, 26),
                Location = new Point(ClientSize.Width - 196, 10),
                Text = "Accept",
                DialogResult = DialogResult.OK
            };

            var btnDecline = new Button
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Right,
                Size = new Size(90, 26),
                Location = new Point(ClientSize.Width - 98, 10),
                Text = "Decline",
                DialogResult = DialogResult.Cancel
            };

            // The panel gets the form's width before the right-anchored buttons go in, so the
            // anchors keep them at its right edge.
            var pnlButtons = new Panel
            {
                Dock = DockStyle.Bottom,
                Size = new Size(ClientSize.Width, 46)
            };
            pnlButtons.Controls.Add(lblCopyright);
            pnlButtons.Controls.Add(_btnAccept);
            pnlButtons.Controls.Add(btnDecline);

            // Docking runs from the last added control to the first, so the heading ends up on
            // top and the text box fills what is left.
            Controls.Add(_rtbEula);
            Controls.Add(lblPleaseRead);
            Controls.Add(lblHeading);
            Controls.Add(pnlButtons);

            CancelButton = btnDecline;

            Shown += EulaForm_Shown;
        }

        /// <summary>
        /// The file is loaded only once the handles exist: under Mono, RichTextBox.LoadFile throws
        /// before that.
        /// </summary>
        private void EulaForm_Shown(object sender, EventArgs e)
        {
            try
            {
                _rtbEula.LoadFile(_eulaFilePath, RichTextBoxStreamType.RichText);
                _btnAccept.Focus();
            }
            catch (Exception exception)
            {
                // A licence that cannot be shown cannot be accepted.
                MessageBox.Show(Resources.Error_Unable_To_Show_Eula__ + exception.Message, GuiConstants.ApplicationFullName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                DialogResult = DialogResult.Cancel;
            }
        }
    }
}
