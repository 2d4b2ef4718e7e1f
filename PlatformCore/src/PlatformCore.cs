/*
 * Carries installer session properties over to a later run by serializing them into the product
 * registry and reading them back, and builds shortcuts and database-creation parameters from them.
 * DeferredSession.SessionToRegistry saves the properties named in EXECUTEPARAMS as XML under
 * ExecuteProps. GetSession and GetSessionProperty read that XML back, and GetSessionProperty
 * caches it in a static list for the rest of the process. ClearSessionRegistry removes the stored
 * values afterwards. Shortcut builds a localhost URL for an IIS site and creates or removes .lnk
 * files, while SQLDBParams fills an IDBCreateNT from either the live Session or the stored
 * snapshot.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Win32;
using System.Linq;
using Parameters;
using Obrefen.Installer.Platform.InfoLogging;
using Obrefen.Installer.Platform.Parameters.SerializableTypes;

namespace PlatformCore
{
    public class DeferredSession : LoggingClass
    {
        /// <summary>
        /// Cached snapshot list, filled by the first call to GetSessionProperty or
        /// DumpSessionProperties and not reloaded afterwards, so values written to the registry
        /// later in the same process are not seen through it.
        /// </summary>
        static private ArrayList sessionArray;

        static public string GetSessionProperty(string key)
        {
            string result = string.Empty;
            if (sessionArray == null)
            {
                sessionArray = GetSession(false);
            }
            try
            {

                // The name match ignores case, so "installdir" finds INSTALLDIR. The first match
                // wins, and a missing name leaves the empty string. Any exception in the loop,
                // such as one from a null key, is swallowed and the current result is returned.
                foreach (DeferredSessionProperty dsp in sessionArray)
                {
                    if (dsp.PropertyName.ToLower() == key.ToLower())
                    {
                        result = dsp.PropertyValue;
                        break;
                    }
                }
            }
            catch { }
            return result;
        }

        static public bool GetPropAsBool(string key)
        {
            logger.Output("[GetPropAsBool]");
            logger.Output("[key: " + key);
            try
            {
                string val = GetSessionProperty(key);
                logger.Output("value: " + val);
                if (!string.IsNullOrEmpty(val))
                {
                    // Convert.ToBoolean accepts only "True" or "False" in any case. A value such
                    // as "1" throws FormatException, which is logged below and becomes false, as
                    // does a missing or empty property.
                    return Convert.ToBoolean(val);
                }
            }
            catch (Exception ex)
            {
                logger.OutputError("[GetPropAsBool]exception: " + ex.Message);
            }
            return false;
        }

        static public string DumpSessionProperties()
        {
            string result = string.Empty;
            if (sessionArray == null)
            {
                sessionArray = GetSession(false);
            }
            logger.Output("--DEFERRED SESSION PROPERTIES DUMP:--");
            foreach (DeferredSessionProperty dsp in sessionArray)
            {
                logger.Output("[" + dsp.PropertyName + "] = " + dsp.PropertyValue);
            }
            logger.Output("--END DEFERRED SESSION PROPERTIES DUMP--");
            return result;
        }

        static public string SerializeArrayList(ArrayList pvProps)
        {
            logger.Output("SerializeArrayList");
            string serializedData = string.Empty;
            XmlDocument xmlDoc = new XmlDocument();
            //    ...actual serialization
            XmlSerializer serializer = new XmlSerializer(typeof(ArrayList), new Type[] { typeof(DeferredSessionProperty) });
            MemoryStream stream = new MemoryStream();
            try
            {
                serializer.Serialize(stream, pvProps);
                // Serialize leaves the stream at its end, so it must be rewound or Load would find
                // no content.
                stream.Position = 0;
                xmlDoc.Load(stream);
                serializedData = xmlDoc.InnerXml;
            }
            catch (Exception ex)
            {
                // On failure the empty string is returned, and SerializeDeferredProperties passes
                // that on to be stored.
                logger.Output("[SerializeArrayList]exception: " + ex.Message);
            }
            finally
            {
                stream.Close();
                stream.Dispose();
            }
            return serializedData;
        }

        static public ArrayList DeSerializeArrayList(string serializedData)
        {
            logger.Output("DeSerializeArrayList");
            ArrayList retVal = new ArrayList();

            // The extra type list lets XmlSerializer map the DeferredSessionProperty elements held
            // in an untyped ArrayList. It must match the list used in SerializeArrayList for the
            // items to be read back.
            XmlSerializer serializer = new XmlSerializer(typeof(ArrayList), new Type[] { typeof(DeferredSessionProperty) });
            XmlReader reader = XmlReader.Create(new StringReader(serializedData));
            try
            {
                // Text that is empty or not in this XML shape makes Deserialize throw. The error
                // is logged and the empty list created above is returned.
                retVal = (ArrayList)serializer.Deserialize(reader);
            }
            catch (Exception ex)
            {
                logger.Output("[DeSerializeArrayList]exception: " + ex.Message);
            }
            finally
            {
                reader.Close();
            }
            return retVal;
        }

        static public string SerializeDeferredProperties()
        {
            logger.Output("SerializeDeferredProperties");
            ArrayList outparams = new ArrayList();
            try
            {
                // EXECUTEPARAMS holds a comma-separated list of property names. For
                // "INSTALLDIR,LOG", two entries are stored, each with the value the live session
                // holds now. Names are not trimmed, so a space after a comma becomes part of the
                // next name.
                string[] props = Session.GetSessionProperty("EXECUTEPARAMS").Split(',');
                foreach (string prop in props)
                {
                    outparams.Add(new DeferredSessionProperty(prop, Session.GetSessionProperty(prop)));
                    logger.Output("Adding Property: " + prop);
                }
                return SerializeArrayList(outparams);
            }
            catch (Exception ex)
            {
                logger.OutputError("[SerializeDeferredProperties]exception: " + ex.Message);
            }
            return string.Empty;
        }

        static public bool SessionToRegistry()
        {
            logger.Output("SessionToRegistry");
            try
            {
                // The upgrade code is written under a fixed machine-wide key before the snapshot,
                // and ClearSessionRegistry removes both. An exception from either write skips the
                // rest and returns false.
                WrapRegistry.WriteValueKey(RegistryHive.LocalMachine, @"SOFTWARE\Obrefen", "CurrentMSIUpgradeCode", Session.GetSessionProperty("UpgradeCode"), true);
                Product.WriteValueToProductRegistry("ExecuteProps", SerializeDeferredProperties());
                return true;
            }
            catch (Exception ex)
            {
                logger.OutputError("[SessionToRegistry]exception: " + ex.Message);
            }
            return false;
        }

        static public ArrayList GetSession(bool deleteAfterRead)
        {
            logger.Output("[GetSession]");
            logger.Output("deleteAfterRead: " + deleteAfterRead.ToString());
            // deleteAfterRead is handed to the product-registry read, letting the caller ask for
            // the stored value to be removed as it is read.
            ArrayList defProps = DeSerializeArrayList(Product.ReadValueFromProductRegistry("ExecuteProps", deleteAfterRead));
            logger.Output("defProps.Length: " + defProps.Count.ToString());
            return defProps;
        }

        static public XmlParametersDictionary SessionToDictionary()
        {
            XmlParametersDictionary dictionary = new XmlParametersDictionary();
            try
            {
                // Reads the registry afresh instead of using the cached sessionArray, so the
                // result reflects the snapshot stored at this moment.
                ArrayList defprops = GetSession(false);
                foreach (DeferredSessionProperty dsp in defprops)
                {
                    dictionary[dsp.PropertyName] = dsp.PropertyValue;
                }
                // This is set after the loop, so a stored property named logger is replaced by the
                // default logger object.
                dictionary["logger"] = Logging.GetDefaultLogger();
            }
            catch (Exception ex)
            {
                logger.OutputError("[SessionToDictionary]exception: " + ex.Message);
            }
            return dictionary;
        }

        static public XmlParametersDictionary SessionToDictionary(params string[] listOfParams)
        {
            XmlParametersDictionary dictionary = new XmlParametersDictionary();
            try
            {
                // A call with no arguments binds to the parameterless overload above, because C#
                // prefers the non-expanded form. This branch is reached only when an empty array
                // is passed explicitly.
                if (listOfParams.Length == 0)
                {
                    return dictionary;
                }
                foreach (string p in listOfParams)
                {
                    logger.Output(string.Format("Adding {0} into dictionary", p));
                    // Values come from the cached snapshot, and a name with no stored value is
                    // added with an empty string.
                    dictionary[p] = GetSessionProperty(p);
                }
            }
            catch (Exception ex)
            {
                logger.OutputError("[SessionToDictionary]exception: " + ex.Message);
            }
            return dictionary;
        }

        static public bool ClearSessionRegistry()
        {
            logger.Output("ClearSessionRegistry");
            try
            {
                // Errors here are logged but do not stop the key deletion below. The method
                // returns true whenever both DeleteKey calls return without throwing.
                Product.ClearValueFromProductRegistry("ExecuteProps");
                WrapRegistry.DeleteValueKey(RegistryHive.LocalMachine, @"SOFTWARE\Obrefen", "CurrentMSIUpgradeCode", true);
            }
            catch (Exception ex)
            {
                logger.OutputError("[ClearSessionRegistry]exception: " + ex.Message);
            }

            try
            {
                // The same path is deleted twice, and the two calls differ only in the last flag
                // passed to WrapRegistry.
                WrapRegistry.DeleteKey(RegistryHive.LocalMachine, @"SOFTWARE\Obrefen", true);
                WrapRegistry.DeleteKey(RegistryHive.LocalMachine, @"SOFTWARE\Obrefen", false);
                return true;
            }
            catch (Exception ex)
            {
                logger.OutputError("[ClearSessionRegistry]exception: " + ex.Message);
            }
            return false;
        }
    }

    public class Shortcut : LoggingClass
    {
        static public string ConstructIISUrl(string SiteId, string VDirName)
        {
            logger.Output("[ConstructIISUrl]");
            logger.Output("SiteId: " + SiteId);
            logger.Output("VDirName: " + VDirName);
            string shortcutURL = string.Empty;
            try
            {
                bool isSSL = false;
                // GetBestPort sets isSSL by reference. That flag decides the scheme, and the
                // returned port is always written into the https URL.
                string port = IIS.GetBestPort(SiteId, true, ref isSSL);
                if (isSSL)
                {
                    logger.OutputImportant("SSL was detected");
                    shortcutURL = @"https://localhost" + System.IO.Path.VolumeSeparatorChar + port + "/" + VDirName;
                }
                else
                {
                    logger.OutputImportant("SSL was not detected");
                    string porttemp = string.Empty;
                    if (IIS.GetPortByID(SiteId) != "80")
                    {
                        porttemp = System.IO.Path.VolumeSeparatorChar + port;
                    }
                    shortcutURL = @"http://localhost" + porttemp + "/" + VDirName;
                }
                logger.OutputImportant("Constructed ShortcutURL: " + shortcutURL);
            }
            catch (Exception ex)
            {
                // The error is only logged, and the empty string is returned unless the URL had
                // already been assigned.
                logger.OutputError("[ConstructIISUrl]exception: " + ex.Message);
            }
            return shortcutURL;
        }

        /// <summary>
        /// The defaults "optional" and 99 mark properties left at the shortcut's own values, so a
        /// caller cannot set the literal text "optional" or window style 99. Any error is logged
        /// and rethrown to the caller.
        /// </summary>
        static public void Create(string LnkFileName, string TargetPath, string Args = "optional", string Description = "optional", string IconLocation = "optional", string WorkingDir = "optional", string HotKey = "optional", int WindowStyle = 99)
        {
            logger.Output("Create");
            logger.Output("LnkFileName: " + LnkFileName);
            logger.Output("TargetPath: " + TargetPath);
            logger.Output("Args: " + Args);
            logger.Output("Description: " + Description);
            logger.Output("IconLocation: " + IconLocation);
            logger.Output("WorkingDir: " + WorkingDir);
            logger.Output("HotKey: " + HotKey);
            logger.Output("WindowStyle: " + WindowStyle.ToString());
            try
            {
                string StartMenuPath = Path.GetDirectoryName(LnkFileName);
                logger.Output("StartMenuPath: " + StartMenuPath);

                // An existing .lnk is removed first. If deletion fails, the error is only logged
                // and creation continues.
                if (File.Exists(LnkFileName))
                {
                    logger.OutputWarning("The .lnk file already exists, delete it");
                    try
                    {
                        File.Delete(LnkFileName);
                    }
                    catch (Exception ex)
                    {
                        logger.OutputError("Delete existing shortcut exception: " + ex.Message);
                    }
                }

                // A bare file name has an empty directory part. CreateDirectory then throws, and
                // the exception reaches the rethrowing catch.
                if (!Directory.Exists(StartMenuPath))
                {
                    logger.Output("Creating directory:  " + StartMenuPath);
                    Directory.CreateDirectory(StartMenuPath);
                }

                logger.Output("Assign args and create shortcut");
                // The WshShell COM object is created from its class ID at run time, and nothing is
                // written to disk until Save.
                IWshRuntimeLibrary.WshShell wshShell = (IWshRuntimeLibrary.WshShell)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
                IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)wshShell.CreateShortcut(LnkFileName);
                shortcut.TargetPath = TargetPath;
                if (Args != "optional") { shortcut.Arguments = Args; }
                if (Description != "optional") { shortcut.Description = Description; }
                if (IconLocation != "optional") { shortcut.IconLocation = IconLocation; }
                if (WorkingDir != "optional") { shortcut.WorkingDirectory = WorkingDir; }
                if (HotKey != "optional") { shortcut.Hotkey = HotKey; }
                if (WindowStyle != 99) { shortcut.WindowStyle = WindowStyle; }
                shortcut.Save();
                logger.Output("Shortcut created");
            }
            catch (Exception ex)
            {
                logger.OutputError("Create[Exception]:" + ex.Message);
                throw;
            }
        }

        static public void Remove(string ShortcutFolder, string LnkName, bool ThrowException = false)
        {
            logger.Output("Remove");
            logger.Output("ShortcutFolder: " + ShortcutFolder);
            logger.Output("LnkName: " + LnkName);
            try
            {
                // GetFiles throws when the folder is missing, and the catch rethrows only if
                // ThrowException is set. Names are compared ignoring case, and every matching file
                // is deleted.
                foreach (string file in Directory.GetFiles(ShortcutFolder))
                {
                    logger.Output("Processing file: " + file);
                    if (string.Compare(Path.GetFileName(file), LnkName, true) == 0)
                    {
                        logger.Output("Delete file: " + LnkName);
                        File.Delete(file);
                    }
                }
                // The folder is removed only when it and its subfolders hold no files.
                // Directory.Delete without recursion also needs the folder to have no subfolders,
                // otherwise it throws into the catch.
                if (Directory.Exists(ShortcutFolder) && Directory.EnumerateFiles(ShortcutFolder, "*.*", SearchOption.AllDirectories).Count() == 0)
                {
                    Directory.Delete(ShortcutFolder);
                }
            }
            catch (Exception ex)
            {
                logger.OutputError("[Remove]exception: " + ex.Message);
                if (ThrowException)
                {
                    throw;
                }
            }
        }
    }

    public class SQLDBParams : LoggingClass
    {
        /// <summary>
        /// Builds the parameters for the main database, reading the unsuffixed property names.
        /// </summary>
        static public IDBCreateNT SetIDatabaseCreateParams(bool UsedDeferredProps)
        {
            return SetIDatabaseCreateParams(UsedDeferredProps, true);
        }

        /// <summary>
        /// Builds the parameters for the second database, reading property names with a trailing 2
        /// such as SQL_SERVER2 and NEWDB_NAME2.
        /// </summary>
        static public IDBCreateNT SetIDatabaseCreateParams2(bool UsedDeferredProps)
        {
            return SetIDatabaseCreateParams(UsedDeferredProps, false);
        }

        /// <summary>
        /// UsedDeferredProps chooses where every value comes from: the stored snapshot through
        /// DeferredSession, or the live Session. MainDB chooses between the unsuffixed property
        /// names and their 2-suffixed twins.
        /// </summary>
        static private IDBCreateNT SetIDatabaseCreateParams(bool UsedDeferredProps, bool MainDB)
        {
            logger.Output("[SetIDatabaseCreateParams]");
            logger.Output("UsedDeferredProps: " + UsedDeferredProps.ToString());
            logger.Output("MainDB: " + MainDB.ToString());
            IDBCreateNT tParms = new IDBCreateNT();
            tParms.ProductLanguage = UsedDeferredProps ? DeferredSession.GetSessionProperty("ProductLanguage") : Session.GetSessionProperty("ProductLanguage");
            logger.Output("tParams.ProductLanguage=" + tParms.ProductLanguage);
            tParms.ProductVersion = (UsedDeferredProps) ? DeferredSession.GetSessionProperty("ProductVersion") : Session.GetSessionProperty("ProductVersion");
            logger.Output("tParms.ProductVersion=" + tParms.ProductVersion);
            tParms.InstallDir = UsedDeferredProps ? DeferredSession.GetSessionProperty("INSTALLDIR") : Session.GetSessionProperty("INSTALLDIR");
            logger.Output(" tParms.InstallDir: " + tParms.InstallDir);
            // The logger parameters are copied from an HTMLLogger built on the value of the LOG
            // property.
            tParms.LoggerParams = new SerializableDictionary<string, string>(new HTMLLogger(UsedDeferredProps ? DeferredSession.GetSessionProperty("LOG") : Session.GetSessionProperty("LOG")).GetParameters());
            logger.Output("tParms.Logger=" + tParms.LoggerParams);
            if (MainDB)
            {
                tParms.DBDeltaVersion = UsedDeferredProps ? DeferredSession.GetSessionProperty("DB_DELTAVERSION") : Session.GetSessionProperty("DB_DELTAVERSION");
            }
            else
            {
                tParms.DBDeltaVersion = UsedDeferredProps ? DeferredSession.GetSessionProperty("DB_DELTAVERSION2") : Session.GetSessionProperty("DB_DELTAVERSION2");
            }
            logger.Output("tParams.DBDeltaVersion=" + tParms.DBDeltaVersion);
            if (MainDB)
            {
                tParms.SQLServerName = UsedDeferredProps ? DeferredSession.GetSessionProperty("SQL_SERVER") : Session.GetSessionProperty("SQL_SERVER");
            }
            else
            {
                tParms.SQLServerName = UsedDeferredProps ? DeferredSession.GetSessionProperty("SQL_SERVER2") : Session.GetSessionProperty("SQL_SERVER2");
            }
            logger.Output("tParms.SQLServerName=" + tParms.SQLServerName);
            if (MainDB)
            {
                // CREATE_NEWDB must hold text that Convert.ToBoolean accepts. An empty or missing
                // value throws FormatException, and since nothing here catches it, the caller
                // receives it.
                tParms.CreateDB = Convert.ToBoolean(UsedDeferredProps ? DeferredSession.GetSessionProperty("CREATE_NEWDB") : Session.GetSessionProperty("CREATE_NEWDB"));
            }
            else
            {
                tParms.CreateDB = Convert.ToBoolean(UsedDeferredProps ? DeferredSession.GetSessionProperty("CREATE_NEWDB2") : Session.GetSessionProperty("CREATE_NEWDB2"));
            }
            logger.Output("tParms.CreateDB=" + tParms.CreateDB.ToString());
            if (UsedDeferredProps)
            {
                if (MainDB)
                {
                    // The database name follows the create flag. With CREATE_NEWDB set to "True",
                    // NEWDB_NAME is used, and with "False", SELECTED_DBNAME. The 2-suffixed names
                    // work the same way for the second database.
                    tParms.DatabaseName = Convert.ToBoolean(DeferredSession.GetSessionProperty("CREATE_NEWDB")) ? DeferredSession.GetSessionProperty("NEWDB_NAME") : DeferredSession.GetSessionProperty("SELECTED_DBNAME");
                }
                else
                {
                    tParms.DatabaseName = Convert.ToBoolean(DeferredSession.GetSessionProperty("CREATE_NEWDB2")) ? DeferredSession.GetSessionProperty("NEWDB_NAME2") : DeferredSession.GetSessionProperty("SELECTED_DBNAME2");
                }
            }
            else
            {
                if (MainDB)
                {
                    // The same choice is made from the live session: NEWDB_NAME when CREATE_NEWDB
                    // reads "True", otherwise SELECTED_DBNAME.
                    tParms.DatabaseName = Convert.ToBoolean(Session.GetSessionProperty("CREATE_NEWDB")) ? Session.GetSessionProperty("NEWDB_NAME") : Session.GetSessionProperty("SELECTED_DBNAME");
                }
                else
                {
                    tParms.DatabaseName = Convert.ToBoolean(Session.GetSessionProperty("CREATE_NEWDB2")) ? Session.GetSessionProperty("NEWDB_NAME2") : Session.GetSessionProperty("SELECTED_DBNAME2");
                }
            }
            logger.Output("tParms.DatabaseName=" + tParms.DatabaseName);
            return tParms;
        }
    }
}
