using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

using Obrefen.Cloud.Common;
using Obrefen.Cloud.CommonVPClient.Capi;
using Obrefen.Cloud.JobSubmission.Task;

namespace Obrefen.Cloud.JobSubmission.Notification
{
    /// <summary>
    /// OfflineControl.xaml
    /// </summary>
    public partial class OfflineControl : UserControl
    {
        /// <summary>
        /// Must be set before any button is clicked, because Ignore and Close both call it and a
        /// null form throws.
        /// </summary>
        public System.Windows.Forms.Form topForm { get; set; }

        public OfflineControl()
        {
            InitializeComponent();
        }

        private void buttonIgnore_Click(object sender, RoutedEventArgs e)
        {
            // when ignore is pressed, just close the form
            topForm.Close();
        }

        private void PerformPrintButton_Click(object sender, RoutedEventArgs e)
        {
            // going start printing, switch the page to status page
            PrinterSelectionPanel.Visibility = Visibility.Collapsed;
            StatusPanel.Visibility = Visibility.Visible;

            // This is null if nothing is selected, so the print button stays disabled until a
            // selection change enables it.
            VirtualPrintDeviceInformation VPDevice = PrinterSelectionPanel.PrinterList.SelectedItem as VirtualPrintDeviceInformation;
            // InitializeContext sets the DataContext to this task, so it must run before printing.
            VPOfflineTask NotificationTask = this.DataContext as VPOfflineTask;

            NotificationTask.StartPrinting(VPDevice);
        }

        private void PrinterList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            PrinterSelectionPanel.PerformPrintButton.IsEnabled = true;
        }

        /// <summary>
        /// The control is reused for each notification, so the selection page is shown again and
        /// the handlers are removed before being added, keeping one of each.
        /// </summary>
        internal void InitializeContext(VPOfflineTask task)
        {
            // Set context
            PrinterSelectionPanel.Visibility = System.Windows.Visibility.Visible;
            StatusPanel.Visibility = System.Windows.Visibility.Collapsed;

            // restore state to clean manner when a new notification come. remove previous added event first
            // and then add again to avoid binding multiple times
            PrinterSelectionPanel.buttonIgnore.Click -= new RoutedEventHandler(buttonIgnore_Click);
            PrinterSelectionPanel.buttonIgnore.Click += new RoutedEventHandler(buttonIgnore_Click);

            // The handler is detached while SelectedIndex is reset to -1, because that reset
            // raises SelectionChanged and would turn the print button back on.
            PrinterSelectionPanel.PrinterList.SelectionChanged -= new SelectionChangedEventHandler(PrinterList_SelectionChanged);
            PrinterSelectionPanel.PrinterList.SelectedIndex = -1;
            PrinterSelectionPanel.PerformPrintButton.IsEnabled = false;
            PrinterSelectionPanel.PrinterList.SelectionChanged += new SelectionChangedEventHandler(PrinterList_SelectionChanged);

            // restore state to clean manner when a new notification come. remove previous added event first
            // and then add again to avoid binding multiple times

            PrinterSelectionPanel.PerformPrintButton.Click -= new RoutedEventHandler(PerformPrintButton_Click);
            PrinterSelectionPanel.PerformPrintButton.Click += new RoutedEventHandler(PerformPrintButton_Click);

            StatusPanel.CloseButton.Click -= new RoutedEventHandler(CloseButton_Click);
            StatusPanel.CloseButton.Click += new RoutedEventHandler(CloseButton_Click);

            this.DataContext = task;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // OK marks a close after printing, while Ignore closes without setting a result.
            topForm.DialogResult = System.Windows.Forms.DialogResult.OK;
            topForm.Close();
        }

    }

}
