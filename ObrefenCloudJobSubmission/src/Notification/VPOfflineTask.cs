/*
 * Holds the state behind the offline dialog in one shared object. GetInstance creates it,
 * GetOfflineForm hands out the dialog and resets the printing state whenever it builds a new
 * dialog, and StartPrinting runs a direct print on the thread pool. The outcome goes through the
 * PrintResult setter, which sets the image, message and status together. Each settable property
 * raises PropertyChanged so the bound dialog refreshes, and the text properties are rebuilt from
 * the string table on each read.
 */
namespace Obrefen.Cloud.JobSubmission.Notification
{
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.IO;
  using System.Threading;
  using Obrefen.Cloud.CommonVPClient;
  using Obrefen.Cloud.CommonVPClient.Capi;
  using Obrefen.Cloud.CommonVPClient.Notification;
  using Obrefen.Cloud.CommonVPClient.Task;
  using Obrefen.Cloud.JobSubmission.Task;

  /// <summary>
  /// A job that the cloud could not take, offered in OfflineForm to the user's devices and printed
  /// directly on the one chosen; it is the dialog's data context. One instance serves the program,
  /// so a click on a second notification while the dialog is open shows no second dialog.
  /// </summary>
  public class VPOfflineTask : VPOfflineTaskBase, IVPOfflineDataContext, INotifyPropertyChanged
  {
    /// <summary>
    /// Pack-relative image paths handed out through PrintStatusImage: Okay after a successful
    /// print, Fault after a failed print and before any result.
    /// </summary>
    private const string OkayImage = @"../Resources/Okay_Enabled.png";
    private const string FaultImage = @"../Resources/Fault_Enabled.png";

    private static VPOfflineTask _instance;
    private OfflineForm _offlineForm;

    protected VPOfflineTask()
    {
      ResetPrinting();
    }

    public static VPOfflineTask GetInstance()
    {
      return _instance ?? (_instance = new VPOfflineTask());
    }

    /// <summary>
    /// The dialog that is shown, or else a new one with the printing state reset, so that each
    /// job binds its dialog afresh.
    /// </summary>
    protected override IOfflineForm GetOfflineForm()
    {
      // The form is reused only while it is shown modally; otherwise the old form is disposed and
      // the state is reset, so the new dialog starts with no printer, no result and the ignored
      // status.
      if (_offlineForm == null || !_offlineForm.Modal)
      {
        if (_offlineForm != null)
        {
          _offlineForm.Dispose();
        }
        ResetPrinting();
        _offlineForm = new OfflineForm(LocalUser.GetCloudServiceUrl(), LocalUser.GetVirtualPrintApplicationId());
      }
      return _offlineForm;
    }

    /// <summary>
    /// Sends the job's document to the device in the background; PrintResult, with the status,
    /// message and image, tells the outcome.
    /// </summary>
    public void StartPrinting(VirtualPrintDeviceInformation device)
    {
      // These values are set on the calling thread before the work is queued, so the dialog shows
      // the transfer as started at once.
      SelectedPrinter = device;
      PrintStatusMessage = CommonVPClient.Properties.Strings.SDE_TRANSFERRING;
      PrintingStatus = VPOfflinePrintingStatus.PrintingProcessing;
      // PrintDirect blocks on a pool thread; its return value goes through the PrintResult setter,
      // which updates the image, message and status in one step.
      ThreadPool.QueueUserWorkItem(unused => PrintResult = PrintDirect(device));
    }

    private void ResetPrinting()
    {
      SelectedPrinter = null;
      // Writes the field directly because the PrintResult setter reads PrintCode from its value
      // and would also overwrite the status, image and message.
      _PrintResult = null;
      PrintingStatus = VPOfflinePrintingStatus.PrintingIgnored;
      PrintStatusMessage = CommonVPClient.Properties.Strings.SDE_TRANSFERRING;
      PrintStatusImage = FaultImage;
    }

    private string JobDocumentName
    {
      // Only the file name, without folders; empty when no document path is set.
      get { return DocumentPath != null ? Path.GetFileName(DocumentPath) : string.Empty; }
    }

    /// <summary>
    /// Starts with an empty delegate, so OnPropertyChanged can raise the event without a null check
    /// before the dialog subscribes.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged = delegate { };
    protected void OnPropertyChanged(string name)
    {
      PropertyChanged(this, new PropertyChangedEventArgs(name));
    }

    public string UnableInternet
    {
      // Example: for a document at C:\Jobs\report.pdf, the text is "report.pdf - " followed by the
      // SDE_UNABLE_SEND_DOCUMENT text with the services name filled in.
      get { return string.Format("{0} - {1}", JobDocumentName, string.Format(CommonVPClient.Properties.Strings.SDE_UNABLE_SEND_DOCUMENT, MainApplicationContext.ObrefenCloudServicesName)); }
    }

    public string IgnoreMessage
    {
      get { return string.Format(CommonVPClient.Properties.Strings.SDE_MAY_CHOOSE_IGNORE, CommonVPClient.Properties.Strings.SDE_OBREFEN_VP_NAME); }
    }
    public string DirectlyPrint
    {
      get { return string.Format("{0} {1}", CommonVPClient.Properties.Strings.SDE_MAY_CHOOSE_BYPASS, CommonVPClient.Properties.Strings.SDE_TO_PRINT_DOCUMENT3); }
    }
    public string SubmissionStatusLabel
    {
      get { return CommonVPClient.Properties.Strings.SDE_SUBMISSION_STATUS; }
    }
    public string JobDocumentLabel
    {
      get { return string.Format("{0}: {1}", CommonVPClient.Properties.Strings.SDE_JOB, JobDocumentName); }
    }
    public string PrintDirectionsLabel
    {
      get { return CommonVPClient.Properties.Strings.SDE_TO_PRINT_DOCUMENT3; }
    }
    public string PrintLabel
    {
      get { return CommonVPClient.Properties.Strings.SDE_PRINT; }
    }
    public string CloseLabel
    {
      get { return CommonVPClient.Properties.Strings.SDE_CLOSE; }
    }
    public string IgnoreLabel
    {
      get { return CommonVPClient.Properties.Strings.SDE_IGNORE; }
    }
    public string SelectedPrinterLabel
    {
      get { return string.Format("{0}: {1}", CommonVPClient.Properties.Strings.SDE_PRINTER, SelectedPrinter != null ? SelectedPrinter.Name : string.Empty); }
    }

    private VirtualPrintDeviceInformation _selectedPrinter;
    public VirtualPrintDeviceInformation SelectedPrinter
    {
      get { return _selectedPrinter; }
      set
      {
        _selectedPrinter = value;
        OnPropertyChanged("SelectedPrinter");
        // SelectedPrinterLabel is derived from SelectedPrinter, so both names are raised and the
        // label refreshes as well.
        OnPropertyChanged("SelectedPrinterLabel");
      }
    }

    /// <summary>
    /// The user's devices, as the device sync got them.
    /// </summary>
    public List<VirtualPrintDeviceInformation> Printers
    {
      get { return Devices; }
    }

    private string _PrintStatusImage;
    public string PrintStatusImage
    {
      get { return _PrintStatusImage; }
      protected set
      {
        _PrintStatusImage = value;
        OnPropertyChanged("PrintStatusImage");
      }
    }

    private string _PrintStatusMessage;
    public string PrintStatusMessage
    {
      get { return _PrintStatusMessage; }
      protected set
      {
        _PrintStatusMessage = value;
        OnPropertyChanged("PrintStatusMessage");
      }
    }

    private VPOfflinePrintingStatus _PrintingStatus;
    public VPOfflinePrintingStatus PrintingStatus
    {
      get { return _PrintingStatus; }
      protected set
      {
        _PrintingStatus = value;
        OnPropertyChanged("PrintingStatus");
      }
    }

    private JobOfflineActionResult _PrintResult;
    public JobOfflineActionResult PrintResult
    {
      get { return _PrintResult; }
      protected set
      {
        // Only the print code decides the outcome: PrintCodeSuccess gives the Okay image, the
        // completed message and the success status; any other code gives Fault, failed and the
        // failure status.
        if (value.PrintCode == PrintDirectError.PrintCodeSuccess)
        {
          PrintStatusImage = OkayImage;
          PrintStatusMessage = CommonVPClient.Properties.Strings.SDE_COMPLETED;
          PrintingStatus = VPOfflinePrintingStatus.PrintingSuccess;
        }
        else
        {
          PrintStatusImage = FaultImage;
          PrintStatusMessage = CommonVPClient.Properties.Strings.SDE_FAILED;
          PrintingStatus = VPOfflinePrintingStatus.PrintingFailed;
        }
        // The field and its notice come last, so a PrintResult listener sees the image, message
        // and status already updated.
        _PrintResult = value;
        OnPropertyChanged("PrintResult");
      }
    }
  }
}
