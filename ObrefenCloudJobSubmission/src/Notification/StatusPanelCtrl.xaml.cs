/*
 * Markup-only user control; the constructor just loads its XAML, so its named elements exist once
 * construction returns.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrefen.Cloud.JobSubmission.Notification
{
    /// <summary>
    /// StatusPanelCtrl.xaml
    /// </summary>
    public partial class StatusPanelCtrl : UserControl
    {
        public StatusPanelCtrl()
        {
            InitializeComponent();
        }
    }
}
