/*
 * Exercises CommonSetting in-process against the shipped settings and files made under HOME.
 * Covered are the first sign-in's copy of the user custom settings, the mode taken from the OOBE
 * choices file, per-category success, the setup category handed to the UI as XML, the checkbox
 * setting, tablet mode from the registry and the log that is written only when its file exists.
 * xUnit builds a new instance for each test, so the constructor resets the shared state every
 * time. The settings data comes from the UWPInterface singleton, so any change a test makes to it
 * is seen by later tests in the same process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Win32;
using Xunit;

namespace UWPHelper.Tests
{
    /// <summary>
    /// The library's jobs through CommonSetting, as the front end calls it, on the settings that
    /// ship beside it and on files made under the test host's HOME (test.runsettings).
    /// </summary>
    public class CommonSettingTests
    {
        private static readonly Constant constant = UWPInterface.GetInstance().constant;
        /// <summary>
        /// On Linux UserProfile follows HOME, which test.runsettings points at the test folder.
        /// </summary>
        private static readonly string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        private static readonly string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        /// <summary>
        /// UserCustomFileDest begins with a backslash, so it is appended by concatenation rather
        /// than Path.Combine.
        /// </summary>
        private readonly string userCustomFile = localAppData + constant.UserCustomFileDest;

        public CommonSettingTests()
        {
            Directory.CreateDirectory(home);
            // Relative names such as the literal SysOOBEFilePath written by TestFiles resolve
            // inside HOME.
            Directory.SetCurrentDirectory(home);
            // Without the copied file, the next CommonSetting sees a first sign-in.
            File.Delete(userCustomFile);
            TestFiles.LinkDocumentsCopy(home);
        }

        [Fact]
        public void FirstSigninCopiesTheUserCustomFile()
        {
            CommonSetting first = new CommonSetting();
            Assert.Equal(userCustomFile, first.GetUserCustomFilePath());
            // A first sign-in copies the shipped file unchanged.
            Assert.True(first._isFirstSignin);
            Assert.Equal(File.ReadAllText(constant.DPWorkPath + constant.UserCustomFileSrc), File.ReadAllText(userCustomFile));

            // The copy now exists, so a second instance is no longer on its first sign-in.
            CommonSetting next = new CommonSetting();
            Assert.Equal(userCustomFile, next.GetUserCustomFilePath());
            Assert.False(next._isFirstSignin);
        }

        /// <summary>
        /// "" stands for a file that is no XML, null for no file.
        /// </summary>
        [Theory]
        [InlineData("TRUE", CommonSetting.OOBEChoicesState.SILENT_MODE)]
        [InlineData("false", CommonSetting.OOBEChoicesState.UI_MODE)]
        [InlineData("", CommonSetting.OOBEChoicesState.UNKNOWN)]
        [InlineData(null, CommonSetting.OOBEChoicesState.UNKNOWN)]
        public void OobeChoiceGivesTheMode(string checkbox1, CommonSetting.OOBEChoicesState expected)
        {
            TestFiles.WriteOobeFile(home, checkbox1);
            CommonSetting setting = new CommonSetting();

            // Both a file that is not XML and no file at all give UNKNOWN, and IsUIMode treats
            // UNKNOWN like UI_MODE.
            Assert.Equal(expected, setting.GetCurrentOobeMode());
            Assert.Equal(expected != CommonSetting.OOBEChoicesState.SILENT_MODE, setting.IsUIMode());
            // No local copy of the choices file is left behind after reading.
            Assert.False(File.Exists(setting.GetLocalOobeFilePath()));
        }

        [Fact]
        public void SecondCheckboxCountsOnTheFirstSigninOnly()
        {
            TestFiles.WriteOobeFile(home, "TRUE", "TRUE");
            CommonSetting first = new CommonSetting();
            // GetUserCustomFilePath is called first because it decides whether this is the first
            // sign-in, which isMacfeeChecked depends on.
            first.GetUserCustomFilePath();
            Assert.True(first.isMacfeeChecked());
            Assert.False(File.Exists(first.GetLocalOobeFilePath()));

            CommonSetting next = new CommonSetting();
            next.GetUserCustomFilePath();
            Assert.False(next.isMacfeeChecked());
            // Past the first sign-in the silent choice no longer counts either.
            Assert.True(next.IsUIMode());
        }

        [Fact]
        public void CategoryIsConfiguredWhenEveryItemSucceeded()
        {
            // The categories are added to the singleton's list and stay there for later tests.
            List<Category> categories = UWPInterface.GetInstance().GetDataHolder().ConfigureFileData.CategoryList;
            categories.Add(new Category { Title = "Failed", Applications = new List<Appliction> { new Appliction { SettingStatus = false }, new Appliction() } });
            categories.Add(new Category { Title = "Succeeded", Applications = new List<Appliction> { new Appliction { SettingStatus = false } } });
            categories.Add(new Category { Title = "Empty", Applications = new List<Appliction>() });
            CommonSetting setting = new CommonSetting();

            // A default-built item makes its category unconfigured, while one set only with
            // SettingStatus false does not.
            Assert.False(setting.IsAllAppConfigured("Failed"));
            Assert.True(setting.IsAllAppConfigured("Succeeded"));
            Assert.True(setting.IsAllAppConfigured("Empty"));
            // An empty category counts as configured, and a title no category has ("") does not.
            Assert.False(setting.IsAllAppConfigured(""));
        }

        [Fact]
        public void UpdateUIHandsOnTheSetupCategoryAsXml()
        {
            string shownTitle = null;
            string xml = null;
            new CommonSetting().UpdateUI("APNAVI", (title, categoryXml) => { shownTitle = title; xml = categoryXml; });

            // The XML deserializes back into a Category, so it is checked by content rather than
            // by text.
            Category shown = (Category)new XmlSerializer(typeof(Category)).Deserialize(new StringReader(xml));
            Category setup = UWPInterface.GetInstance().GetDataHolder().ConfigureFileData.CategoryList.Single(c => c.Title == constant.categoryName);
            Assert.Equal("APNAVI", shownTitle);
            // Item titles must match the setup category's in the same order.
            Assert.Equal(setup.Applications.Select(a => a.ApplictionData.Title), shown.Applications.Select(a => a.ApplictionData.Title));
        }

        [Fact]
        public void ShowCheckboxFollowsTheSettings()
        {
            ConfigFac configFac = UWPInterface.GetInstance().GetDataHolder().configFac;
            Assert.True(new CommonSetting().ShowCheckbox());
            configFac.ShowCheckbox = false;
            Assert.False(new CommonSetting().ShowCheckbox());
            // The value is restored because the singleton is shared with later tests.
            configFac.ShowCheckbox = true;
        }

        [Fact]
        public void TabletModeIsReadFromTheRegistry()
        {
            CommonSetting setting = new CommonSetting();
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\ImmersiveShell"))
            {
                // The false argument keeps DeleteValue from throwing when the value is absent, and
                // a missing value reads as not tablet mode.
                key.DeleteValue("TabletMode", false);
                Assert.False(setting.IsTabletMode());
                key.SetValue("TabletMode", 1, RegistryValueKind.DWord);
                Assert.True(setting.IsTabletMode());
                // No window has the front end's caption here, so there is nothing to bring forward.
                setting.ShowForeground();
                // Leaves the value at 0 so later runs start outside tablet mode.
                key.SetValue("TabletMode", 0, RegistryValueKind.DWord);
                Assert.False(setting.IsTabletMode());
            }
        }

        [Fact]
        public void LogIsWrittenOnlyWhenTheFileExists()
        {
            // LogFile.logFile is appended to the local app data folder the same way as
            // UserCustomFileDest.
            string log = localAppData + LogFile.logFile;
            File.Delete(log);
            LogFile.WriteLog("not written");
            // WriteLog neither creates the file nor writes anything when the file is missing.
            Assert.False(File.Exists(log));

            Directory.CreateDirectory(Path.GetDirectoryName(log));
            // An empty file is enough to turn logging on.
            File.WriteAllText(log, "");
            LogFile.WriteLog("written");
            string written = File.ReadAllText(log);
            File.Delete(log);
            // Each entry ends with the message, a tab, "Method: " and the calling method's name,
            // then CRLF.
            Assert.EndsWith("\twritten\tMethod: LogIsWrittenOnlyWhenTheFileExists\r\n", written);
        }
    }
}
