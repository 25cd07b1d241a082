/*
 * Reports whether an Edge process runs in the caller's Windows session. A single lazily created
 * instance serves all callers. IsEdgeOpened calls FindProcess and turns its result into a bool.
 */
using System;
using System.Diagnostics;
using System.Linq;

using UWPHelper;
using Log = UWPHelper;

namespace BookMarkSync.Helper
{
    public class FindNewMsEdgeHelper
    {
        private static FindNewMsEdgeHelper _instance;

        public static FindNewMsEdgeHelper Instance
        {
            get
            {
                // The instance is created on first access to Instance and reused after that.
                if (_instance == null)
                    _instance = new FindNewMsEdgeHelper();

                return _instance;
            }
        }

        public bool IsEdgeOpened()
        {
            LogFile.WriteLog(string.Format("FindNewMsEdgeHelper.IsEdgeOpened begin"), "IsEdgeOpened");
            
            // The value starts as true, so an exception caught in this method reports Edge as
            // open. FindProcess catches its own exceptions and returns null, which ends up here as
            // false.
            bool bOpen = true;
            try
            {
                bOpen = (null != FindProcess());
            }
            catch (Exception ex)
            {
                LogFile.WriteLog(string.Format("FindNewMsEdgeHelper.IsEdgeOpened end.\t{0}", ex.Message), "IsEdgeOpened");
            }

            LogFile.WriteLog(string.Format("FindNewMsEdgeHelper.IsEdgeOpened end. ret={0}", bOpen), "IsEdgeOpened");
            return bOpen;
        }

        /// <summary>
        /// Edge起動プロセスが起動しているかどうか判定
        /// </summary>
        /// <returns>起動されている場合はProcessを返す。それ以外はNullを返す</returns>
        private Process FindProcess()
        {
            try
            {
                var currentSessionID = Process.GetCurrentProcess().SessionId;
                // Only processes in the same session as the current one are scanned, so Edge
                // running for another logged-on user is not counted.
                foreach (Process p in Process.GetProcesses().Where(p => p.SessionId == currentSessionID).ToArray())
                {
                    // The name is compared exactly, without the ".exe" extension, and the first
                    // match is returned.
                    if (p.ProcessName == Constant.MSEDGE_PROCESSNAME)
                    {
                        Log.LogFile.WriteLog("FindProcess ok", "FindProcess");
                        return p;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogFile.WriteLog("Exception in FindProcess\t" + ex.ToString(), "FindProcess");
            }

            return null;
        }
    }
}
