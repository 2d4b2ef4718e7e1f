namespace Obrefen.CloudPrint.CloudPrintAgentUI.Utilities
{
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// Lays out the client's windows for the user's culture.
    /// </summary>
    public static class CultureUIDesign
    {
        /// <summary>
        /// For a right-to-left UI culture the form reads right to left and its layout is mirrored.
        /// </summary>
        public static void SetCultureUIDesign(Form form)
        {
            if (Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft)
            {
                form.RightToLeft = RightToLeft.Yes;
                form.RightToLeftLayout = true;
            }
        }
    }
}
