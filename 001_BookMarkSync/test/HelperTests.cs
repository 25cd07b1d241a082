/*
 * Exercises the registry and file helpers against the current user's hive and a folder under the
 * user profile. The registry tests write values under one test key, read them back by type, and
 * check that each kind of failure raises its own exception class. The file test builds two files
 * and a subfolder, then checks pattern filtering, plain listing, and the null results for missing
 * paths.
 */
using System;
using System.IO;
using System.Linq;
using BookMarkSync.Helper;
using BookMarkSync.Node;
using Xunit;

namespace BookMarkSync.Tests
{
    public class HelperTests
    {
        /// <summary>
        /// Every registry value these tests touch lives under this one key.
        /// </summary>
        private const string Key = @"SOFTWARE\CALTETIX\BookMarkSync.Tests";

        /// <summary>
        /// Data defaults to empty, so a name alone is enough for delete and lookup calls.
        /// </summary>
        private static RegistryPath Value(string name, string type = "REG_SZ", string data = "")
        {
            return new RegistryPath { RootKey = "HKCU", Path = Key, ValueName = name, Type = type, Data = data };
        }

        [Fact]
        public void RegistryValuesAreSetReadAndDeleted()
        {
            // The lowercase type still writes a string value, so the type name is matched without
            // regard to case.
            RegMgrHelper.SetValue(Value("Text", "reg_sz", "abc"));
            RegMgrHelper.SetValue(Value("Number", "REG_DWORD", "7"));

            // The long hive name and "HKCU" reach the same key.
            Assert.True(RegMgrHelper.IsKeyExist("HKEY_CURRENT_USER", Key));
            Assert.Equal("abc", RegMgrHelper.GetStringValue("HKCU", Key, "Text"));
            Assert.Equal(7u, RegMgrHelper.GetDWORDValue("HKCU", Key, "Number"));
            RegMgrHelper.DeleteValue(Value("Text"));
            Assert.Throws<ExceptionValueNotFound>(() => RegMgrHelper.GetStringValue("HKCU", Key, "Text"));
        }

        [Fact]
        public void MissingKeyMissingValueAndUnknownTypeRaiseTheirOwnExceptions()
        {
            // Writing one value first makes the test key exist, so the missing-value checks below
            // fail on the value, not the key.
            RegMgrHelper.SetValue(Value("Text"));

            Assert.False(RegMgrHelper.IsKeyExist("HKCU", Key + @"\Missing"));
            Assert.Throws<ExceptionKeyNotFound>(() => RegMgrHelper.GetDWORDValue("HKCU", Key + @"\Missing", "Number"));
            // Deleting under a missing key raises the key exception before the value is looked at.
            Assert.Throws<ExceptionKeyNotFound>(() => RegMgrHelper.DeleteValue(new RegistryPath { RootKey = "HKCU", Path = Key + @"\Missing", ValueName = "Text" }));
            Assert.Throws<ExceptionValueNotFound>(() => RegMgrHelper.GetDWORDValue("HKCU", Key, "Missing"));
            Assert.Throws<ExceptionValueNotFound>(() => RegMgrHelper.DeleteValue(Value("Missing")));
            // Only REG_SZ and REG_DWORD are accepted; REG_BINARY raises ExceptionInvalidKeyType.
            Assert.Throws<ExceptionInvalidKeyType>(() => RegMgrHelper.SetValue(Value("Binary", "REG_BINARY", "1")));
        }

        [Fact]
        public void FileHelpersListFilesAndFoldersAndCountMilliseconds()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "files");
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            File.WriteAllText(Path.Combine(folder, "a.json"), "");
            File.WriteAllText(Path.Combine(folder, "b.txt"), "");

            Assert.Equal(new[] { "a.json" }, FileInfoHelper.GetFiles(folder, "*.json").Select(f => f.Name));
            // With no pattern both files are listed, and the subfolder is not counted.
            Assert.Equal(2, FileInfoHelper.GetFiles(folder).Length);
            Assert.Equal("sub", FileInfoHelper.GetDirectories(folder).Single().Name);
            Assert.Equal("a.json", FileInfoHelper.GetFileInfo(Path.Combine(folder, "a.json")).Name);
            Assert.Null(FileInfoHelper.GetFileInfo(Path.Combine(folder, "c.json")));
            // A missing folder gives null rather than an exception.
            Assert.Null(FileInfoHelper.GetDirectories(Path.Combine(folder, "missing")));
            // 1970-01-02 is one day after the epoch: 24 × 3600 × 1000 = 86400000.
            Assert.Equal("86400000", FileInfoHelper.CalMillisecondFrom1970(new DateTime(1970, 1, 2)));
        }
    }
}
