using System;
using System.Drawing;
using System.Windows.Forms;
using Obrefen.Installer.Platform.Core.StringResolver;

namespace Obrefen.Installer.Platform.Core.UI
{
    /// <summary>
    /// The installer's message box: its text beside an icon, a caption, and OK or Yes/No buttons
    /// whose texts are looked up when the box is shown.
    /// </summary>
    public class ObrefenMessageBox : Form
    {
        public enum ObrefenMessageBoxButtons { Ok, YesNo }

        public ObrefenMessageBox(string text, string caption, ObrefenMessageBoxButtons buttons, Icon icon)
        {
            Text = caption;
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Size textSize = TextRenderer.MeasureText(text, Font, new Size(320, 0), TextFormatFlags.WordBreak);
            Controls.Add(new Label { Text = text, Location = new Point(60, 20), Size = new Size(320, textSize.Height + 4) });
            if (icon != null)
                Controls.Add(new PictureBox { Image = icon.ToBitmap(), Location = new Point(16, 16), Size = new Size(32, 32) });
            int top = Math.Max(56, 44 + textSize.Height);
            ClientSize = new Size(400, top + 42);
            if (buttons == ObrefenMessageBoxButtons.Ok)
            {
                AcceptButton = AddButton("SDE_OK", DialogResult.OK, 304, top);
            }
            else
            {
                AcceptButton = AddButton("SDE_YES", DialogResult.Yes, 216, top);
                CancelButton = AddButton("SDE_NO", DialogResult.No, 304, top);
            }
        }

        /// <summary>
        /// Resolves the button texts for one language; when it is not set, the core string
        /// table's default culture is used.
        /// </summary>
        public TranslationStringResolver StringResolver { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            TranslationStringResolver resolver = StringResolver ?? new TranslationStringResolver(0);
            foreach (Control control in Controls)
            {
                if (control is Button)
                    control.Text = resolver.Resolve((string)control.Tag);
            }
            base.OnLoad(e);
        }

        private Button AddButton(string textKey, DialogResult result, int left, int top)
        {
            Button button = new Button { Tag = textKey, DialogResult = result, Location = new Point(left, top), Size = new Size(80, 26) };
            Controls.Add(button);
            return button;
        }
    }
}
