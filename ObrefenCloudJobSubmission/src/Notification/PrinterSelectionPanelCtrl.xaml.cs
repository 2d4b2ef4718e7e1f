/*
 * User control whose content comes wholly from its markup; the class adds no state or handlers.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrefen.Cloud.JobSubmission.Notification
{
    /// <summary>
    /// PrinterSelectionPanelCtrl.xaml
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public partial class PrinterSelectionPanelCtrl : UserControl
    {
        public PrinterSelectionPanelCtrl()
        {
            // Loads the markup and creates its named elements, so they exist before any use.
            InitializeComponent();
        }

    }
}
