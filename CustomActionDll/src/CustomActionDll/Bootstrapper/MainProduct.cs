/*
 * Decides from the values in BootstrapperState.bssession whether the bootstrapper installs the
 * product, and returns a Results code. UpgradeCheck stops on a downgrade or a same-version install
 * and asks for confirmation on an upgrade. Dialogs appear only when INSTALLMODE is the normal
 * mode, so any other mode runs silently.
 */
using System.Windows.Forms;
using Obrefen.Installer.Platform.Core;
using Obrefen.Installer.Platform.Core.Internationalization;
using Obrefen.Installer.Platform.Core.UI;
using Obrefen.Installer.Platform.InfoLogging;

namespace CustomActionDll.Bootstrapper
{
    public class MainProduct : LoggingClass
    {
        //Given the upgrade mode, taking any necessary steps
        public static int UpgradeCheck(string empty)
        {
            logger.Output("[MainProductUpgradeCheck]");
            // Every key read in this method must already be in bssession, because the Dictionary
            // indexer throws KeyNotFoundException for a missing key and nothing here catches it.
            logger.Output("UPGRADE MODE: " + BootstrapperState.bssession["UPGRADEMODE"]);
            logger.Output("CURRENT VERSION: " + BootstrapperState.bssession["PRODUCTVERSION"]);
            logger.Output("PREVIOUS VERSION: " + BootstrapperState.bssession["PREVIOUSVERSIONNUMBER"]);

            //Check if Downgrade
            if (BootstrapperState.bssession["UPGRADEMODE"] == BootstrapperState.UPGRADE_MODE_DOWNGRADE)
            {
                logger.Output("DOWNGRADE");
                // The mode checks are exact, case-sensitive string matches, so a mode of "Normal"
                // shows no dialog.
                if (BootstrapperState.bssession["INSTALLMODE"] == BootstrapperState.INSTALL_MODE_NORMAL)
                {
                    Dialogs.DialogError(Product.GetStringFromEnum("SDE_ALREADY_NEWER_VERSION1"), null);
                }
                return Results.END_INSTALL;
            }

            //Check if Samegrade
            if (BootstrapperState.bssession["UPGRADEMODE"] == BootstrapperState.UPGRADE_MODE_SAMEGRADE)
            {
                logger.Output("SAMEGRADE");
                if (BootstrapperState.bssession["INSTALLMODE"] == BootstrapperState.INSTALL_MODE_NORMAL)
                {
                    Dialogs.DialogError(string.Format(Product.GetStringFromEnum("SDE_IDENTICAL_VERSION_FMTSTR"), BootstrapperState.bssession["PRODUCTNAME"]), null);
                }
                return Results.END_INSTALL;
            }

            //Check if Upgrade
            if (BootstrapperState.bssession["UPGRADEMODE"] == BootstrapperState.UPGRADE_MODE_UPGRADE)
            {
                logger.Output("UPGRADE");
                // Example: with UPGRADEMODE "upgrade" and INSTALLMODE "normal" the user is asked
                // Yes/No. No returns END_INSTALL (0) and Yes falls through to INSTALL_PRODUCT (2).
                // With "silent" no question is asked and the result is 2.
                if (BootstrapperState.bssession["INSTALLMODE"] == BootstrapperState.INSTALL_MODE_NORMAL)
                {
                    DialogResult dr = Dialogs.DialogResponse(string.Format(Product.GetStringFromEnum("SDE_SETUP_WILL_PERFORM"), BootstrapperState.bssession["PRODUCTNAME"]), ObrefenMessageBox.ObrefenMessageBoxButtons.YesNo, System.Drawing.SystemIcons.Question, null);
                    if (dr == DialogResult.No)
                    {
                        return Results.END_INSTALL;
                    }
                }
            }
            else
                logger.Output("Fresh Installation");

            // Reached on an accepted upgrade, and on any UPGRADEMODE other than the three checked
            // above, which is logged as a fresh installation.
            return Results.INSTALL_PRODUCT;
        }

        //Validations
        public static int Validate(string paramsFile)
        {
            logger.Output("[Validate]");
            // result starts true and nothing sets it false, so Validate returns INSTALL_PRODUCT.
            bool result = true;

            if (result == false)
            {
                return Results.END_INSTALL;
            }

            return Results.INSTALL_PRODUCT;
        }
    }
}
