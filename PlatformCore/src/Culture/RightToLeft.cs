using System.Linq;
using System.Windows.Forms;

using Obrefen.Installer.Platform.InfoLogging;

namespace PlatformCore.Culture
{
    /// <summary>
    /// Methods and utilities to help with setting up Right To Left Languages
    /// </summary>
    public class RightToLeft : LoggingClass
    {
        /// <summary>
        /// LCIDs are matched as exact strings. Adding an entry turns on right-to-left for it in
        /// both SetCultureUI overloads and in PathLabel.
        /// </summary>
        public static string[] ValidRightToLeftLCIDS = new string[] { "1025", }; // 1025 Arabic Locale

        /// <summary>
        ///  Detect if we should we use a special right to left culture (language) on the form?
        /// </summary>
        /// <returns></returns>
        static public bool UseRightToLeftCulture()
        {
            // A missing or null CULTUREID simply does not match and gives false.
            if (ValidRightToLeftLCIDS.Contains(Session.GetSessionProperty("CULTUREID"))) //"1025" = Arabic Locale ID
            {
                RightToLeft.logger.Output("A right to left CULTUREID has been determined");
                return true;
            }

            return false;
        }

        #region OLoad
        /// <summary>
        /// Before Windows shows the form, set the culture (right to left)
        /// </summary>
        /// <param name="tForm">form (which ever we are attempting to load)</param>
        /// <param name="LCID">LCID</param>
        public static void SetCultureUI(System.Windows.Forms.Form tForm, string LCID) 
        {
            logger.Output("[SetCultureUI - OLoad]");

            // Uses the LCID passed in and ignores the session CULTUREID.
            if (ValidRightToLeftLCIDS.Contains(LCID)) //"1025" = Arabic Locale ID
            {
                RightToLeft.SetRTLCultureOnForm(tForm);
                return;
            }

            logger.Output("[SetCultureUI] OLoad - no-op");
        }
        #endregion

        #region SetCultureUI

        /// <summary>
        /// detect and change the form for a right to left culture (read: Arabic for now)
        /// </summary>
        /// <param name="tForm">tForm</param>
        public static void SetCultureUI(System.Windows.Forms.Form tForm)
        {
            logger.Output("[SetCultureUI]");

            if (UseRightToLeftCulture())
            {
                RightToLeft.SetRTLCultureOnForm(tForm);
                return;
            }

            logger.Output("[SetCultureUI]no-op");
           
        }

        /// <summary>
        /// Toggle the RTL setting on the form and all child controls
        /// </summary>
        /// <param name="tForm">tForm</param>
        public static void SetRTLCultureOnForm(Form tForm)
        {
            logger.Output("[SetRTLCultureNoSession]");

            tForm.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            // RightToLeft alone only changes reading order; RightToLeftLayout also mirrors the
            // form's own layout.
            tForm.RightToLeftLayout = true;

            // Only top-level controls are visited here; SetRTLProperty recurses into their
            // children.
            foreach (Control c in tForm.Controls)
            {
                SetRTLProperty(c);
            }
        }

        /// <summary>
        /// Set the specific Right To Left Setting on the controls based on the control type
        /// </summary>
        /// <param name="formControl"></param>
        public static void SetRTLProperty(Control formControl)
        {
            logger.Output("[SetRTLProperty] - Processing control: " + formControl.Name);

            try
            {
                // Children of a Panel are mirrored by hand. Mirroring twice restores the original
                // positions, so a form should be processed only once.
                if (formControl is Panel) //panel does not have a direct right to left setting (but can be faked)
                {
                    // manually try to set the rtl property on the child objects
                    var panel = formControl as Panel;
                    if (panel != null)
                    {
                        panel.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
                        int controlNumber = panel.Controls.Count;

                        logger.Output(string.Format("Rearrange '{0}'  controls", controlNumber.ToString()));

                        for (int i = 0; i < controlNumber; i++)
                        {
                            if (panel.Controls[i].Enabled)
                            {
                                // Mirrored left = panel width - (left + width). For example, with
                                // a panel 600 wide and a child at 17 that is 567 wide, the child
                                // moves to 16.
                                panel.Controls[i].Left = panel.Width - (panel.Controls[i].Left + panel.Controls[i].Width);
                            }
                            else
                            {
                                // Disabled children keep their position.
                                logger.Output(string.Format("{0} is not enabled, do not process", panel.Controls[i].Name));
                            }
                        }
                    }
                }
                else if (formControl is Label)
                {
                    var label = formControl as Label;
                    if (label != null)
                    {
                        label.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
                    }
                }
                else if (formControl is TextBox)
                {
                    var tb = formControl as TextBox;
                    if (tb != null)
                    {
                        tb.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
                    }
                }
                else if (formControl is RichTextBox)
                {
                    var rtb = formControl as RichTextBox;
                    if (rtb != null)
                    {
                        rtb.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
                    }
                }
                else if (formControl is Button)
                {
                    var b = formControl as Button;
                    if (b != null)
                    {
                        b.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
                    }
                }
                else if (formControl is PictureBox)
                {
                    var pb = formControl as PictureBox;
                    if (pb != null)
                    {
                        pb.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
                    }
                }
                else if (formControl is ProgressBar)
                {
                    var pb = formControl as ProgressBar;
                    if (pb != null)
                    {
                        pb.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
                        // Also makes the bar fill from the right.
                        pb.RightToLeftLayout = true;
                    }
                }

                // Nested panels are mirrored against their own width after their parent has moved
                // them.
                if (formControl.HasChildren)
                {
                    foreach (Control c in formControl.Controls)
                    {
                        SetRTLProperty(c);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // A failure stops the rest of this control's subtree. Sibling controls are handled
                // by separate calls and are still processed.
                logger.OutputError("[SetRTLProperty]exception: " + ex.Message);
            }
            
        }
        #endregion
    }
}
