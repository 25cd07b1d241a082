namespace UWPHelper
{
    /// <summary>
    /// One setup item of a category. The flags are the strings "true" and "false", as in the
    /// settings file.
    /// </summary>
    public class Appliction
    {
        public int itemid { get; set; }
        public int RunOrder { get; set; }
        public string silentexclude { get; set; }
        public string waitforexit { get; set; }
        public string runas { get; set; }

        /// <summary>
        /// Milliseconds to wait after the item has run.
        /// </summary>
        public string Runwait { get; set; }

        /// <summary>
        /// True until the item succeeds, and again after it fails.
        /// </summary>
        public bool SettingStatus { get; set; } = true;

        public ApplictionData ApplictionData { get; set; }
    }

    public class ApplictionData
    {
        public string Title { get; set; }

        /// <summary>
        /// The program the item runs, and its arguments.
        /// </summary>
        public string FilePath { get; set; }
        public string Arguments { get; set; }

        public SetDatas SetDatas { get; set; }
    }

    /// <summary>
    /// The item's result messages. %APNAME% in APInstall's messages stands for an app's name.
    /// </summary>
    public class SetDatas
    {
        public string Message { get; set; }
        public string failedmsg { get; set; }
        public string preseterrmsg_content { get; set; }
    }
}
