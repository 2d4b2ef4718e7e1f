using System;
using Microsoft.Win32;
using Obrefen.Installer.Platform.InfoLogging;

namespace Obrefen.Installer.Platform.Core
{
    public class Uninstall : LoggingClass
    {
        /// <summary>
        /// True when this uninstall runs because a newer version is being installed: the upgrading
        /// installer marks it with the value uninstall_for_upgrade under HKLM\SOFTWARE\Obrefen
        /// (in the 32-bit view when reg86 is set).
        /// </summary>
        public static bool ForUpgrade(bool reg86)
        {
            logger.Output("[Uninstall.ForUpgrade]");
            try
            {
                using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, reg86 ? RegistryView.Registry32 : RegistryView.Registry64).OpenSubKey(@"SOFTWARE\Obrefen"))
                {
                    return key != null && key.GetValue("uninstall_for_upgrade") != null;
                }
            }
            catch (Exception ex)
            {
                logger.OutputError("[Uninstall.ForUpgrade]exception: " + ex.Message);
            }
            return false;
        }
    }

    public static class Timer
    {
        /// <summary>
        /// Blocks the calling thread for the given number of seconds.
        /// </summary>
        public static void Wait(int seconds)
        {
            System.Threading.Thread.Sleep(seconds * 1000);
        }
    }
}
