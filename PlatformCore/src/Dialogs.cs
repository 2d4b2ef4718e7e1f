using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Obrefen.Installer.Platform.Core.UI;
using Obrefen.Installer.Platform.InfoLogging;

namespace PlatformCore
{
    /// <summary>
    /// Message boxes for string-table keys: the key is translated with I18NTranslation, its
    /// [property] placeholders filled from the session and its {0} placeholders from args.
    /// </summary>
    public class Dialogs : Obrefen.Installer.Platform.Core.Dialogs
    {
        public static new void DialogError(string key, params string[] args)
        {
            Obrefen.Installer.Platform.Core.Dialogs.DialogError(I18NTranslation.FormatText(key), args);
        }

        public static void DialogOK(string key)
        {
            DialogResponse(key, ObrefenMessageBox.ObrefenMessageBoxButtons.Ok, SystemIcons.Information);
        }

        public static new DialogResult DialogResponse(string key, ObrefenMessageBox.ObrefenMessageBoxButtons buttons, Icon icon, params string[] args)
        {
            return Obrefen.Installer.Platform.Core.Dialogs.DialogResponse(I18NTranslation.FormatText(key), buttons, icon, args);
        }

        /// <summary>
        /// Lists the Windows features to turn on as a tree below the feature, sub-feature and
        /// component that hold them (empty levels left out), each line indented by indent spaces a
        /// level and led by delim.
        /// </summary>
        public static void DialogPreRequisiteError(string feature, string subFeature, string subComponent, string delim, int indent, string[] features)
        {
            StringBuilder text = new StringBuilder(I18NTranslation.FormatText("SDE_FEATURES_REQUIRED"));
            int level = 0;
            foreach (string name in new[] { feature, subFeature, subComponent }.Where(name => !string.IsNullOrEmpty(name)))
            {
                text.AppendLine().Append(' ', indent * level++).Append(delim).Append(name);
            }
            foreach (string name in features)
            {
                text.AppendLine().Append(' ', indent * level).Append(delim).Append(name);
            }
            Obrefen.Installer.Platform.Core.Dialogs.DialogError(text.ToString(), null);
        }
    }

    public class DirectoryChecks : LoggingClass
    {
        /// <summary>
        /// True when the drive of path is ready and has requiredBytes free; otherwise an error
        /// dialog (none in a silent install) and false.
        /// </summary>
        public static bool CheckHardDiskDrive(string path, ulong requiredBytes)
        {
            logger.Output("[CheckHardDiskDrive]" + path + " needs " + requiredBytes);
            string error = null;
            try
            {
                DriveInfo drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path)));
                if (!drive.IsReady)
                    error = "SDE_DRIVE_NOT_READY";
                else if ((ulong)drive.AvailableFreeSpace < requiredBytes)
                    error = "SDE_NOT_ENOUGH_SPACE";
            }
            catch (Exception ex)
            {
                logger.OutputError("[CheckHardDiskDrive]exception: " + ex.Message);
                error = "SDE_DRIVE_NOT_READY";
            }
            if (error == null)
                return true;
            logger.OutputError("[CheckHardDiskDrive]" + error);
            if (!Session.GetPropAsBool("SILENT_INSTALL"))
                Dialogs.DialogError(error, path);
            return false;
        }
    }
}
