using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UWPHelper
{
    /// <summary>
    /// The apps that the APInstall item installs, read from the data file beside the settings.
    /// </summary>
    public class APInstall
    {
        private const string AppListFile = "APInstallList.json";
        private static APInstall _instance;

        /// <summary>
        /// The instance is created lazily on first access, with no locking.
        /// </summary>
        public static APInstall Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new APInstall();

                return _instance;
            }
        }

        /// <summary>
        /// By app id, in ascending order: APInstall's result code has one bit for each app not yet
        /// installed, in this order.
        /// </summary>
        public SortedList<long, DBAppInfo> appList;

        private APInstall()
        {
            appList = JsonConvert.DeserializeObject<SortedList<long, DBAppInfo>>(File.ReadAllText(UWPInterface.GetInstance().constant.DPWorkPath + AppListFile));
        }
    }
}
