namespace Obrefen.Cloud.JobSubmission.Task
{
#region public enums and structs

	// printing state of an offline notification
	public enum VPOfflinePrintingStatus
	{
		PrintingIgnored		  = 0,
		/// <summary>
		/// The visibility converter only checks for this value; every other status counts as not
		/// processing.
		/// </summary>
		PrintingProcessing    = 1,
		PrintingFailed        = 2,
		PrintingSuccess       = 3
	}


#endregion

}
