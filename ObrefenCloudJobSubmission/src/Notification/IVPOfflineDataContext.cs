namespace Obrefen.Cloud.JobSubmission.Notification
{
  using System.Collections.Generic;
  using Obrefen.Cloud.CommonVPClient.Capi;
  using Obrefen.Cloud.CommonVPClient.Notification;
  using Obrefen.Cloud.JobSubmission.Task;

  /// <summary>
  /// What the offline dialog (OfflineControl and its panels) binds to: the texts, the user's
  /// devices and the state of a direct print.
  /// </summary>
  public interface IVPOfflineDataContext
  {
    string UnableInternet { get; }
    string IgnoreMessage { get; }
    string DirectlyPrint { get; }
    string SubmissionStatusLabel { get; }
    string JobDocumentLabel { get; }
    string PrintDirectionsLabel { get; }
    string PrintLabel { get; }
    string CloseLabel { get; }
    string IgnoreLabel { get; }
    string SelectedPrinterLabel { get; }
    VirtualPrintDeviceInformation SelectedPrinter { get; set; }
    List<VirtualPrintDeviceInformation> Printers { get; }

    /// <summary>
    /// Pack-relative path of the image for the print's outcome.
    /// </summary>
    string PrintStatusImage { get; }
    string PrintStatusMessage { get; }
    VPOfflinePrintingStatus PrintingStatus { get; }
    JobOfflineActionResult PrintResult { get; }
  }
}
