using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using Obrefen.Cloud.Common;
using Obrefen.Cloud.JobSubmission.Task;

namespace Obrefen.Cloud.JobSubmission.Notification
{
    [ValueConversion(typeof(VPOfflinePrintingStatus), typeof(Visibility))]
    public class PrintingStatusToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object returnValue = DependencyProperty.UnsetValue;
            try
            {
                VPOfflinePrintingStatus status = (VPOfflinePrintingStatus)value;
                bool isProcessing = false;
                string parameterText = parameter as string;
                if (!string.IsNullOrEmpty(parameterText))
                {
                    isProcessing = parameterText.Equals("processing", StringComparison.InvariantCultureIgnoreCase);
                }
                if (isProcessing)
                {
                    returnValue = (status == VPOfflinePrintingStatus.PrintingProcessing) ? Visibility.Visible : Visibility.Collapsed;
                }
                else
                {
                    returnValue = (status != VPOfflinePrintingStatus.PrintingProcessing) ? Visibility.Visible : Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                // ignore all exception
#if (DEBUG)
                System.Diagnostics.Trace.TraceInformation("{0} {1} Exception: {2}", AppConstants.JMBLDLOGLITERAL, new TraceHelper().GetClassandMethodName(), ex.Message);
#endif
            }

            return returnValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

    }
}
