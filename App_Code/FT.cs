/*
 * Supplies an empty page base class and a logger that appends one timestamped line per call to a
 * .log file in the application's App_Data folder.
 */
using System;

namespace FT
{
    public class BasePageUI : System.Web.UI.Page
    {
    }

    public class LogWriter
    {
        public static void WriteLog(string pageName, string methodName, string message, string logName)
        {
            string logFolder = System.IO.Path.Combine(System.Web.HttpRuntime.AppDomainAppPath, "App_Data");
            // Does nothing if the folder already exists, so the first write also works where
            // App_Data is absent.
            System.IO.Directory.CreateDirectory(logFolder);
            // A logName of "errors" appends to App_Data/errors.log, creating the file if needed.
            System.IO.File.AppendAllText(System.IO.Path.Combine(logFolder, logName + ".log"),
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + pageName + " " + methodName + " " + message + Environment.NewLine);
        }
    }
}
