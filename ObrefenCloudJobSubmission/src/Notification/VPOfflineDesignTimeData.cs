/*
 * Fixed sample data for the offline dialog, implementing IVPOfflineDataContext. It starts with
 * seven generated printers, the first one selected, and an ignored status that shows the fault
 * image with the transferring message. The label properties build localized strings from resource
 * strings and a constant document name. Each settable property raises PropertyChanged with its own
 * name. Setting PrintResult waits, then updates the status image, message and state to match the
 * result code.
 */
namespace Obrefen.Cloud.JobSubmission.Notification
{
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Threading;
  using Obrefen.Cloud.CommonVPClient;
  using Obrefen.Cloud.CommonVPClient.Capi;
  using Obrefen.Cloud.CommonVPClient.Notification;
  using Obrefen.Cloud.JobSubmission.Task;

  public class VPOfflineDesignTimeData : IVPOfflineDataContext, INotifyPropertyChanged
  {
    public VPOfflineDesignTimeData()
    {
      PrintingStatus = VPOfflinePrintingStatus.PrintingIgnored;
      PrintStatusMessage = CommonVPClient.Properties.Strings.SDE_TRANSFERRING;
      PrintStatusImage = @"../Resources/Fault_Enabled.png";
      var printers = new List<VirtualPrintDeviceInformation>();
      // Produces seven entries named "Model 0"–"Model 6", "Site 0"–"Site 6" and "Name 0"–"Name 6".
      for (int i = 0; i < 7; i++)
      {
        printers.Add(new VirtualPrintDeviceInformation { DeviceModel = string.Format("Model {0}", i), SiteName = string.Format("Site {0}", i), Name = string.Format("Name {0}", i) });
      }
      Printers = printers;
      // Goes through the setter, so PropertyChanged fires for SelectedPrinter during construction.
      SelectedPrinter = printers[0];
    }

    private string JobDocumentName
    {
      get { return "DesignTimeData.png"; }
    }

    /// <summary>
    /// The empty default delegate means PropertyChanged is never null, so OnPropertyChanged needs
    /// no null check.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged = delegate { };
    protected void OnPropertyChanged(string name)
    {
      PropertyChanged(this, new PropertyChangedEventArgs(name));
    }


    public string UnableInternet
    {
      // Joins the document name to the localized "unable to send" text filled with
      // ObrefenCloudServicesName.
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
      // With no selected printer, the label ends with an empty name after the colon.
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
      }
    }

    private List<VirtualPrintDeviceInformation> _Printers;
    public List<VirtualPrintDeviceInformation> Printers
    {
      get { return _Printers; }
      // Protected setters keep outside callers from changing these values.
      protected set
      {
        _Printers = value;
        OnPropertyChanged("Printers");
      }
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
        // Blocks the calling thread for five seconds before any status property changes.
        Thread.Sleep(5000);
        // Only PrintCodeSuccess counts as success; every other code sets the failure image,
        // message and state.
        if (value.PrintCode == PrintDirectError.PrintCodeSuccess)
        {
          PrintStatusImage = @"../Resources/Okay_Enabled.png";
          PrintStatusMessage = CommonVPClient.Properties.Strings.SDE_COMPLETED;
          PrintingStatus = VPOfflinePrintingStatus.PrintingSuccess;
        }
        else
        {
          PrintStatusImage = @"../Resources/Fault_Enabled.png";
          PrintStatusMessage = CommonVPClient.Properties.Strings.SDE_FAILED;
          PrintingStatus = VPOfflinePrintingStatus.PrintingFailed;
        }
        // Stored after the status properties, so their change notifications fire before the one
        // for PrintResult.
        _PrintResult = value;
        OnPropertyChanged("PrintResult");
      }
    }
  }
}
