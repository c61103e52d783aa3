using System;

namespace EvdaTix
{
    /// <summary>
    /// Summary description for WindowsLogHelper.
    /// </summary>
    public class WindowsLogHelper
    {
        public WindowsLogHelper()
        {
        }

        /// <summary>
        /// write error to log that they can view in event viewer 
        /// </summary>
        public static void WriteToWindowsLog(Exception ex)
        {

            String appName;
            String logName;
            String message;
            String errSource;

            appName = "";
            logName = "";
            message = "";
            // The entry assembly name selects the log; for example "PMS" and "PMS.vshost" both map
            // to source "PMS".
            errSource = System.Reflection.Assembly.GetEntryAssembly().GetName().Name;


            if (errSource.Equals("PMS") || errSource.Equals("PMS.vshost"))
            {
                appName = "PMS";
                logName = "Application";
            }

            try
            {
                // Any other entry assembly leaves appName empty, so nothing is written and no
                // exception is raised.
                if (!appName.Equals(""))
                {
                    message += ex.Message + "\r\n" + ex.StackTrace;

                    // Creating an event source normally needs administrator rights; if it fails,
                    // the catch below rethrows.
                    if (!System.Diagnostics.EventLog.SourceExists(appName))
                        System.Diagnostics.EventLog.CreateEventSource(appName, logName);

                    // Event ID 234 is used for every entry from this helper.
                    System.Diagnostics.EventLog.WriteEntry(appName, message, System.Diagnostics.EventLogEntryType.Error, 234);
                }

            }
            catch (Exception)
            {
                // Rethrows the logging failure with its original stack trace.
                throw;
            }
        }//WriteToWindowsLog

        /// <summary>
        /// write error to log that they can view in event viewer with flag indicating if it is error or informational
        /// </summary>
        /// <param name="text">text to be written to log</param> 
        /// <param name="errflag">if true is error</param>      
        public static void WriteToWindowsLog(string text, bool errflag)
        {
            string appName;
            string logName;
            string message;
            string errSource;

            appName = "";
            logName = "";
            message = "";
            // Same source mapping as the exception overload; other entry assemblies log nothing.
            errSource = System.Reflection.Assembly.GetEntryAssembly().GetName().Name;

            if (errSource.Equals("PMS") || errSource.Equals("PMS.vshost"))
            {
                appName = "PMS";
                logName = "Application";
            }

            try
            {
                if (!appName.Equals(""))
                {
                    message = text;

                    if (!System.Diagnostics.EventLog.SourceExists(appName))
                        System.Diagnostics.EventLog.CreateEventSource(appName, logName);

                    // errflag chooses Error when true and Information when false.
                    if (errflag)
                    {
                        System.Diagnostics.EventLog.WriteEntry(appName, message, System.Diagnostics.EventLogEntryType.Error, 234);
                    }
                    else
                    {
                        System.Diagnostics.EventLog.WriteEntry(appName, message, System.Diagnostics.EventLogEntryType.Information, 234);
                    }
                }//if appName not empty

            }
            catch (Exception e)
            {
                throw e;
            }
        }//WriteToWindowsLog
    }
}
