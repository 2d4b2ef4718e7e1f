using System.Drawing;
using System.Windows.Forms;
using Obrefen.Installer.Platform.Core.UI;
using Obrefen.Installer.Platform.InfoLogging;

namespace Obrefen.Installer.Platform.Core
{
    /// <summary>
    /// Modal message boxes for text that the caller has already translated. When args are given,
    /// the text is a format string for them; null args leave it as it is.
    /// </summary>
    public class Dialogs : LoggingClass
    {
        public static void DialogError(string text, params string[] args)
        {
            Show(text, "SDE_ERROR", ObrefenMessageBox.ObrefenMessageBoxButtons.Ok, SystemIcons.Error, args);
        }

        /// <summary>
        /// Returns the button the user chose: OK, Yes or No (Cancel when the box is closed).
        /// </summary>
        public static DialogResult DialogResponse(string text, ObrefenMessageBox.ObrefenMessageBoxButtons buttons, Icon icon, params string[] args)
        {
            return Show(text, "SDE_SETUP", buttons, icon, args);
        }

        private static DialogResult Show(string text, string captionKey, ObrefenMessageBox.ObrefenMessageBoxButtons buttons, Icon icon, string[] args)
        {
            if (args != null && args.Length > 0)
                text = string.Format(text, args);
            logger.Output("[Dialogs]" + text);
            using (ObrefenMessageBox box = new ObrefenMessageBox(text, Internationalization.Core.GetString(captionKey, null), buttons, icon))
            {
                box.TopMost = true;
                DialogResult result = box.ShowDialog();
                logger.Output("[Dialogs]answer: " + result);
                return result;
            }
        }
    }
}
