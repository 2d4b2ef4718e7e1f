/*
 * Wraps one Windows Installer session held in a static field so custom-action code can read and
 * write properties, log run modes and post a fatal error message. SetSession must store the
 * session before the other methods are used. Until then, calls on the null field throw inside
 * their try blocks and come back as empty strings, false or a log line. When RUN_FOR_DEV is set,
 * property reads and writes go to EmulateSessionForDebug instead of the session.
 */
using System;
using Obrefen.Installer.Platform.Parameters.SerializableTypes;
using Obrefen.Installer.Platform.InfoLogging;
using Microsoft.Deployment.WindowsInstaller;

namespace PlatformCore
{
    public partial class Session : LoggingClass
    {
        /// <summary>
        /// Shared by every method here; only SetSession writes it.
        /// </summary>
        static Microsoft.Deployment.WindowsInstaller.Session _session = null;
        
        /// <summary>
        /// Setting RUN_FOR_DEV = true will emulate Custom Action Session data for Debugging 
        /// </summary>
        protected internal static bool RUN_FOR_DEV = false;

        public static void LogSessionModes(params string[] pvRams)
        {
            logger.Output("LogSessionValues");
            try
            {
                logger.Output("Maintenance: " + _session.GetMode(InstallRunMode.Maintenance));
                logger.Output("Rollback: " + _session.GetMode(InstallRunMode.Rollback));
                logger.Output("RollbackEnabled: " + _session.GetMode(InstallRunMode.RollbackEnabled));
                logger.Output("Commit: " + _session.GetMode(InstallRunMode.Commit));
                logger.Output("Admin: " + _session.GetMode(InstallRunMode.Admin));
            }
            catch (Exception ex)
            {
                logger.Output("[LogSessionValues]exception: " + ex.Message);
            }
        }
        public static string GetSessionProperty(string propName)
        {
            if (string.IsNullOrEmpty(propName))
                return string.Empty;
            

            if (Session.RUN_FOR_DEV)
            {
                LoggingClass.logger.Output("GetSessionProperty -RUN_FOR_DEV");
                return EmulateSessionForDebug.GetDebugSessionPropValue(propName);
            }

            // Stays empty when the lookup throws, for example while no session has been set, so an
            // unreadable property also returns an empty string.
            string ret = string.Empty;
            try
            {
               ret = _session[propName].Trim();
            }
            catch { }
            return ret;
        }
        public static bool GetPropAsBool(string propName)
        {
            if (string.IsNullOrEmpty(propName))
                return false;
            
            string propValue = string.Empty;
            if (Session.RUN_FOR_DEV)
            {
                LoggingClass.logger.Output("GetSessionProperty -RUN_FOR_DEV");
                propValue = EmulateSessionForDebug.GetDebugSessionPropValue(propName);
            }
            try
            {
                if (!Session.RUN_FOR_DEV)
                    propValue = _session[propName].Trim();
                if (!string.IsNullOrEmpty(propValue))
                {
                    LoggingClass.logger.Output("Return the ConvertToBool for: " + propValue);
                    // Convert.ToBoolean accepts only true or false, in any letter case. A value
                    // such as "1" or "yes" throws FormatException, which is caught, and the method
                    // returns false. The emulated value used under RUN_FOR_DEV is not trimmed.
                    return Convert.ToBoolean(propValue);
                }
                // defaulting to false if null/empty/cannot convert parameters
                LoggingClass.logger.OutputError("Null or Empty property value, return false");
            }
            catch { }
            return false;
        }

        public static void SetSessionProperty(string pvPropName, string pvPropValue)
        {
            LoggingClass.logger.Output("[SetSessionProperty]");
            LoggingClass.logger.Output("propName: " + pvPropName);

            // Trim runs before the emptiness check, so a name made only of spaces is ignored. A
            // null name throws a NullReferenceException here, and nothing catches it.
            pvPropName = pvPropName.Trim();
            if (string.IsNullOrEmpty(pvPropName))
                return;
            
            if (Session.RUN_FOR_DEV)
            {
                LoggingClass.logger.Output("SetSessionProperty - RUN_FOR_DEV");
                EmulateSessionForDebug.SetDebugSessionPropValue(pvPropName, pvPropValue);
                return;
            }

            try
            {
                // The value is trimmed here but not on the RUN_FOR_DEV path. A null value throws
                // on Trim, and the catch below logs it.
                _session[pvPropName] = pvPropValue.Trim();
            }
            catch (Exception ex)
            {
                LoggingClass.logger.Output("Cannot set session property: " + ex.Message);
            }

        }

        public static Obrefen.Installer.Platform.Parameters.SerializableTypes.XmlParametersDictionary
        SessionToDictionary(params string[] listOfParams)
        {
            Obrefen.Installer.Platform.Parameters.SerializableTypes.XmlParametersDictionary
              paramters = new Obrefen.Installer.Platform.Parameters.SerializableTypes.XmlParametersDictionary();
            try
            {
                // A null array also fails here, and the exception is caught below, so the method
                // then returns an empty dictionary.
                if (listOfParams.Length == 0)
                    return paramters;

                foreach (var item in listOfParams)
                {
                    LoggingClass.logger.Output(string.Format("Adding {0} into dictionary", item));
                    // Each value goes through GetSessionProperty, so a property that cannot be
                    // read is stored as an empty string. Under RUN_FOR_DEV the emulated values are
                    // used instead.
                    paramters[item] = GetSessionProperty(item);
                }
            }
            catch (Exception ex)
            {
                LoggingClass.logger.OutputError("[SessionToDictionary]exception: " + ex.Message);
            }
            return paramters;
        }

        public static void SendMsiError(string pvMsg)
        {
            try
            {
                // Any failure to post, including a session that was never set, is only logged, so
                // the caller is not told whether the message was sent.
                Record rec = new Record(1);
                rec.FormatString = pvMsg;
                _session.Message(InstallMessage.FatalExit, rec);
            }
            catch (Exception ex)
            {
                LoggingClass.logger.Output("[SendMsiRecord]exception: " + ex.Message);
            }
        }
        public static void SetSession(global::Microsoft.Deployment.WindowsInstaller.Session pvSession)
        {
            _session = pvSession;
        }

    }
}
