using System;
using System.IO;

namespace UWPHelper
{
    /// <summary>
    /// Fixed values of the front end that hosts the helper.
    /// </summary>
    public class Constant
    {
        /// <summary>
        /// The caption of the front end's window.
        /// </summary>
        public readonly string ApplicationTitle = "FirstSetting";

        /// <summary>
        /// The resource folder that ships with the program: the program's own folder. It ends with
        /// a separator (which a host's BaseDirectory may lack), so file names are appended as they
        /// are.
        /// </summary>
        public readonly string DPWorkPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        public readonly string AllUserFileSrc = "AllUserSetting.json";
        public readonly string UserCustomFileSrc = "UserCustomSetting.json";

        /// <summary>
        /// Appended to the LocalAppData path, so the leading backslash is needed.
        /// </summary>
        public readonly string UserCustomFileDest = "\\CALTETIX\\FirstSetting\\UserCustomSetting.json";

        /// <summary>
        /// The user choices written by OOBE, and the name of its copy in Documents.
        /// </summary>
        public readonly string SysOOBEFilePath = @"C:\ProgramData\CALTETIX\FirstSetting\OOBE\UserChoices.xml";
        public readonly string UserChoicesFilename = "UserChoices.xml";

        /// <summary>
        /// Element names of the user choices file: OOBE/OEMDATA/CHECKBOXn with LABEL and VALUE.
        /// The first checkbox chooses silent mode, the second the security software.
        /// </summary>
        public readonly string OOBE = "OOBE";
        public readonly string OEMDATA = "OEMDATA";
        public readonly string LABEL = "LABEL";
        public readonly string VALUE = "VALUE";
        public readonly string OobeRcdSettingCheckboxNumber = "CHECKBOX1";
        public readonly string OobeRcdSettingCheckboxNumber2 = "CHECKBOX2";

        /// <summary>
        /// Command lines of the front end: the second pass after a silent run, and the start from
        /// the registry's Run key.
        /// </summary>
        public readonly string SecondCmdLine = "-more";
        public readonly string AutoStartCmd = "-autostart";

        public readonly string SilentModeMutex = "FirstSettingSilentModeMutex";

        /// <summary>
        /// The front end's program file in DPWorkPath, started again for the second pass.
        /// </summary>
        public readonly string AppProcessName = "FirstSetting.exe";

        /// <summary>
        /// Title of the category whose items the first sign-in sets up.
        /// </summary>
        public readonly string categoryName = "Setup";
    }
}
