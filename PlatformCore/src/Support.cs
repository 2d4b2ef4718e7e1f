/*
 * Resolves paths to support files kept in a culture-named folder beside the executing assembly,
 * and to a shared install-log folder under common application data. File lookups build on the
 * directory lookups, and each method logs and swallows exceptions, returning whatever path it has
 * built so far, possibly empty.
 */
using System;
using System.IO;
using System.Reflection;
using Obrefen.Installer.Platform.InfoLogging;

namespace PlatformCore
{
    public class Support:LoggingClass
    {
        public static string GetSupportFile(string pvFile)
        {
            string supportFile = string.Empty;

            try
            {
                // Path.Combine returns pvFile unchanged if it is already a rooted path.
                supportFile = Path.Combine(GetSupportDir(),pvFile);
                logger.Output("supportFile: " + supportFile);
            }
            
            catch (Exception ex)
            { logger.Output("[GetSupportFile]exception: " + ex.Message); }
            
            return supportFile;
        }
        public static string GetSupportFile(string pvFile,string pvDir)
        {
            string supportFile = string.Empty;

            try
            {
                // Same as the one-argument form, but the folder name comes from the caller rather
                // than the session culture.
                supportFile = Path.Combine(GetSupportDir(pvDir), pvFile);
                logger.Output("supportFile: " + supportFile);
            }

            catch (Exception ex)
            { logger.Output("[GetSupportFile]exception: " + ex.Message); }

            return supportFile;
        }

        public static string GetSupportDir()
        {
            string tmpPath = string.Empty;
            try
            {
                string cultureID = Session.GetSessionProperty("CULTUREID");
                // The CULTUREID session property is mapped to a culture folder name, which is
                // placed beside this assembly's own file.
                tmpPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), Cultures.CultureCodeToCultureString(cultureID));
            
            }
            catch (Exception ex)
            { logger.Output("[GetTempPath]exception: " + ex.Message); }
            logger.Output("tmpPath: " + tmpPath);
            
            return tmpPath;
        }
        public static string GetSupportDir(string cultureDir)
        {
            string tmpPath = string.Empty;
            try
            {
                // cultureDir is used as given, with no mapping.
                tmpPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), cultureDir);
            }
            catch (Exception ex)
            { logger.Output("[GetTempPath]exception: " + ex.Message); }
            logger.Output("tmpPath: " + tmpPath);
            
            return tmpPath;
        }

        public static string GetTalriraLogFolder()
        {
            string dir = "";
            try
            {
                // Builds a fixed two-level folder under common application data, ending with a
                // separator so callers can append a file name directly.
                dir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                                        + Path.DirectorySeparatorChar + "Obrefen"
                                        + Path.DirectorySeparatorChar + "InstallLogs"
                                        + Path.DirectorySeparatorChar;
                // CreateDirectory does nothing if the folder exists; if it fails, the error is
                // swallowed and the path is still returned.
                Directory.CreateDirectory(dir);
            }
            catch (Exception)
            {
            }
            return dir;
        }
    }
}
