/*
 * Appends one tab-separated line per exception to the log file named in the configuration, adding
 * the stack trace when asked. All writers in the process share one static lock.
 */
using System;
using System.Configuration;
using System.IO;
using System.Web.Hosting;

namespace FT.GenericBL
{
    public static class ErrorLog
    {
        private static readonly object objLock = new object();

        // Appends the error to the file that the appSetting ERROR_LOG_FILE names.
        public static void WriteLog(string strPage, string strMethod, string strStackTraceStatus, Exception ex)
        {
            string strEntry = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + strPage + "\t" + strMethod + "\t" + ex.Message
                + Environment.NewLine;
            // Only the exact string "ON" adds the trace. Callers pass
            // GenericConfigManager.EXCEPTION_STACKTRACE_STATUS here.
            if (strStackTraceStatus == "ON")
            {
                strEntry += ex.StackTrace + Environment.NewLine;
            }
            // The lock keeps entries from concurrent requests in this process from interleaving in
            // the file.
            lock (objLock)
            {
                File.AppendAllText(HostingEnvironment.MapPath(ConfigurationManager.AppSettings["ERROR_LOG_FILE"]), strEntry);
            }
        }
    }
}
