using System.Collections.Generic;

namespace UWPHelper
{
    /// <summary>
    /// The content of the all-user settings file.
    /// </summary>
    public class DataHolder
    {
        public ConfigureFile ConfigureFileData { get; set; }
        public ConfigFac configFac { get; set; }
    }

    public class ConfigureFile
    {
        public List<Category> CategoryList { get; set; }
    }

    public class ConfigFac
    {
        public bool ShowCheckbox { get; set; }
    }
}
