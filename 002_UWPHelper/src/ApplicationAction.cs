using System;
using System.Diagnostics;
using System.Linq;

namespace UWPHelper
{
    /// <summary>
    /// Runs the program of a setup item.
    /// </summary>
    public class ApplicationAction
    {
        /// <summary>
        /// Item ids of the apps that open in Edge: 121Ware, PhotoPlan, AISetting and LAVIEUnite.
        /// </summary>
        private static readonly int[] EdgeOpenAppIds = { 9, 10, 11, 12 };

        public static bool IsEdgeOpenApp(int itemid)
        {
            return EdgeOpenAppIds.Contains(itemid);
        }

        /// <summary>
        /// Starts the item's program with its arguments, elevated when isRunas. With waitforexit
        /// the result is the program's exit code, without it NOERR once the program has started.
        /// A program that can't be started gives UNKNOWN.
        /// </summary>
        public static void Apply(bool isRunas, ref int result, bool waitforexit, int itemid, ApplictionData data)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(data.FilePath, data.Arguments);
                if (isRunas)
                {
                    startInfo.Verb = "runas";
                }
                using (Process process = Process.Start(startInfo))
                {
                    result = (int)CommonSetting.ErrorCode.NOERR;
                    if (waitforexit)
                    {
                        process.WaitForExit();
                        result = process.ExitCode;
                    }
                }
            }
            catch (Exception ex)
            {
                result = (int)CommonSetting.ErrorCode.UNKNOWN;
                LogFile.WriteLog(string.Format("Exception in Apply itemid={0}\t{1}", itemid, ex));
            }
            LogFile.WriteLog(string.Format("Apply itemid={0} result={1}", itemid, result));
        }
    }
}
