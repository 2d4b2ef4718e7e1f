using System.Globalization;
using System.Threading;

namespace Obrefen.Installer.Platform.Core.UI
{
    public static class UIManager
    {
        /// <summary>
        /// The culture of the installer's UI. Setting it makes it the UI culture of this thread and
        /// of the threads started later, so the string tables that follow the UI culture use it.
        /// </summary>
        public static CultureInfo ApplicationUICultureInfo
        {
            get { return CultureInfo.CurrentUICulture; }
            set
            {
                Thread.CurrentThread.CurrentUICulture = value;
                CultureInfo.DefaultThreadCurrentUICulture = value;
            }
        }
    }
}
