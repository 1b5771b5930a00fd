using System;
using System.IO;

namespace Lorvavex.Solveno.SIExplorer.Common
{
    /// <summary>
    /// Appends timestamped error text to a log file under the user's roaming application data
    /// folder.
    /// </summary>
    public static class ErrorLog
    {
        static readonly string ErrorLogName = "ErrorLog.log";
        static string errorLogPath = string.Empty;
        /// <summary>
        /// This resolves the default location on demand. It can still return an empty string when
        /// that location could not be created.
        /// </summary>
        public static string ErrLogPath
        {
            get
            {
                if (string.IsNullOrEmpty(errorLogPath))
                {
                    CheckForCreateLogFileFolder();
                }

                return errorLogPath;
            }
            set
            {
                // Assigning an empty string makes the next access resolve the default location
                // again.
                if (errorLogPath != value)
                {
                    errorLogPath = value;
                }
            }
        }

        /// <summary>
        /// Public Static method to write logging information to a log file
        /// </summary>
        /// <param name="ex">Exception Object</param>
        public static void LogException(Exception ex)
        {
            // ex must be non-null, because its Message and StackTrace are read directly.
            LogException(string.Format("Exception: {0}\n\nStack Trace:{1}\n\n", ex.Message, ex.StackTrace));
        }

        /// <summary>
        /// Public Static method to write logging information to a log file
        /// </summary>
        /// <param name="errorLogText">Text to write to file</param>
        public static void LogException(string errorLogText)
        {
            // This is retried on every call while the path is empty, so a later call can succeed
            // after an earlier failure.
            if (string.IsNullOrEmpty(errorLogPath))
            {
                CheckForCreateLogFileFolder();
            }

            //If LogPath is still empty, then skip writing to the log file
            if (!string.IsNullOrEmpty(errorLogPath))
            {
                // AppendAllText creates the file if it is missing. No separator is added between
                // entries, so the text must bring its own line breaks.
                File.AppendAllText(ErrLogPath, DateTime.Now.ToString() + ":  " + errorLogText);
            }
        }

        private static void CheckForCreateLogFileFolder()
        {
            //Check to see if the LogPath property is set to an empty string
            if (string.IsNullOrEmpty(errorLogPath))
            {
                try
                {
                    string baseLocation = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    baseLocation = Path.Combine(baseLocation, @"SpecsIntact\ErrorLog");
                    if (!Directory.Exists(baseLocation))
                    {
                        Directory.CreateDirectory(baseLocation);
                    }

                    errorLogPath = Path.Combine(baseLocation, ErrorLogName);
                }
                catch (Exception)
                {
                    // Any failure leaves the path empty, and logging is then skipped instead of
                    // throwing.
                    errorLogPath = string.Empty;
                }
            }
        }
    }
}
