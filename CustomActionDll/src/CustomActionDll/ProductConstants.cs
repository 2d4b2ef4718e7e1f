/*
 * Exposes two static shortcut paths: a .lnk file name built from the bootstrapper session's
 * SAFEPRODUCTNAME, and a Programs subfolder of the all-users Start Menu. Both are computed once,
 * when the type is first used.
 */
using System;
using Microsoft.Deployment.WindowsInstaller;
using Obrefen.Installer.Platform.InfoLogging;
using Obrefen.Installer.Platform.Core;
using Obrefen.Installer.Platform.Core.Bootstrapper;
using System.IO;
using CustomActionDll.Bootstrapper;
namespace CustomActionDll
{
    public class ProductConstants
    {

        public static readonly string SHORTCUT_LNK = string.Format(@"{0}.lnk",BootstrapperState.bssession["SAFEPRODUCTNAME"]);
        public static readonly string SHORTCUT_FOLDER = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu), "Programs", "Obrefen");


    }
}
