/*
 * Appends timestamped log lines, tagged with the calling member's name, to a fixed file under the
 * user's LocalApplicationData folder. A static lock serializes writers within the process, and
 * every file error is swallowed.
 */
using System;
using System.IO;
using System.Security;
using System.Runtime.CompilerServices;

namespace UWPHelper
{
    public class LogFile
    {
        public static readonly string logFile = "\\CALTETIX\\FirstSetting\\FirstSettingDP.log";
        static readonly object  lockHelper = new object();

        public static void WriteLog(string logs, [CallerMemberName] string memberName = "", 
            [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            lock (lockHelper)
            {
                string fileName = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + logFile;
                // The file is never created here, so no logging happens until something else
                // creates it.
                if (!File.Exists(fileName))
                    return;

                try
                {
                    // Each entry takes three separate appends, and the lock keeps other threads in
                    // this process from interleaving them.
                    File.AppendAllText(fileName, System.DateTime.Now.ToString() + "\t");
                    File.AppendAllText(fileName, logs);
                    File.AppendAllText(fileName, "\tMethod: " + memberName + "\r\n");
                }
                catch (System.IO.DirectoryNotFoundException)
                {
                    return;
                }
                catch (System.Exception)
                {
                    return;
                }
            }
        }
    }
}
