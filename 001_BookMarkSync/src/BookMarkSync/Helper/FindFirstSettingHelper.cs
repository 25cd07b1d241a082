using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using UWPHelper;

namespace BookMarkSync.Helper
{
    public class FindFirstSettingHelper
    {
        private static FindFirstSettingHelper _instance;

        /// <summary>
        /// The instance is created lazily on first access, with no locking.
        /// </summary>
        public static FindFirstSettingHelper Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new FindFirstSettingHelper();

                return _instance;
            }
        }

        /// <summary>
        /// The first-setting program's process in this session, or null.
        /// </summary>
        public Process FindProcess()
        {
            try
            {
                var currentSessionID = Process.GetCurrentProcess().SessionId;
                return Process.GetProcesses().FirstOrDefault(p => p.SessionId == currentSessionID && p.ProcessName == Constant.FIRSTSETTING_PROCESSNAME);
            }
            catch (Exception ex)
            {
                LogFile.WriteLog("Exception in FindProcess\t" + ex.ToString(), "FindProcess");
            }
            return null;
        }

        /// <summary>
        /// Makes the first-setting program's main window the owner of the window, which then
        /// stays in front of it. Without that program the window has no owner.
        /// </summary>
        public void SetParent(Window window)
        {
            Process p = FindProcess();
            if (p != null)
            {
                new WindowInteropHelper(window).Owner = p.MainWindowHandle;
            }
        }
    }
}
