using System;
using System.IO;

namespace CBase.Common
{
    /// <summary>
    /// Appends one line a call, the date and time then the text, to a text file named after the
    /// running program in the program's folder, e.g. "Battery Diagnostic.txt".
    /// </summary>
    public class LogWriter
    {
        private static readonly LogWriter globalInstance = new LogWriter();
        private readonly object syncRoot = new object();
        private readonly string logFilePath;

        public static LogWriter GlobalInstance
        {
            get { return globalInstance; }
        }

        private LogWriter()
        {
            logFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName) + ".txt");
        }

        /// <summary>
        /// Called from timer threads as well as the UI thread, so writes are serialized. A failed
        /// write, e.g. in a folder the user cannot write to, is ignored.
        /// </summary>
        public void WriteLine(string text)
        {
            lock (syncRoot)
            {
                try
                {
                    File.AppendAllText(logFilePath, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " " + text + Environment.NewLine);
                }
                catch
                {
                }
            }
        }
    }
}
