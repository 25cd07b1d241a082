using System.IO;
using Newtonsoft.Json;

namespace UWPHelper
{
    /// <summary>
    /// What the helper shares with the front end: the fixed values and the settings of the
    /// all-user settings file.
    /// </summary>
    public class UWPInterface
    {
        private static UWPInterface _instance;
        private DataHolder _dataHolder;

        public readonly Constant constant = new Constant();

        /// <summary>
        /// The instance is created lazily on first access, with no locking.
        /// </summary>
        public static UWPInterface GetInstance()
        {
            if (_instance == null)
                _instance = new UWPInterface();

            return _instance;
        }

        /// <summary>
        /// The all-user settings file is read on the first call only; later calls return the same
        /// data, with the statuses the helper has set on it since.
        /// </summary>
        public DataHolder GetDataHolder()
        {
            if (_dataHolder == null)
            {
                _dataHolder = JsonConvert.DeserializeObject<DataHolder>(File.ReadAllText(new CommonSetting().GetAllUserFilePath()));
            }
            return _dataHolder;
        }
    }
}
