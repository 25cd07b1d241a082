using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json;
using Xunit;

namespace UWPHelper.Tests
{
    /// <summary>
    /// The jobs that end or depend on the process, through the example that plays the front end.
    /// </summary>
    public class ExampleTests : IDisposable
    {
        /// <summary>
        /// A new folder for each test, the example's HOME and working directory.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "UWPHelper.Tests." + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Runs the example from a copy of its folder, with the OOBE choice and, where given, its
        /// own settings.
        /// </summary>
        private string RunExample(string arguments, string checkbox1, DataHolder settings)
        {
            string bin = Path.Combine(folder, "bin");
            Directory.CreateDirectory(bin);
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
            {
                File.Copy(file, Path.Combine(bin, Path.GetFileName(file)));
            }
            if (settings != null)
            {
                File.WriteAllText(Path.Combine(bin, UWPInterface.GetInstance().constant.AllUserFileSrc), JsonConvert.SerializeObject(settings));
            }
            TestFiles.WriteOobeFile(folder, checkbox1);
            TestFiles.LinkDocumentsCopy(folder);

            ProcessStartInfo startInfo = new ProcessStartInfo(Path.Combine(bin, "FirstSetting.exe"), arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = folder
            };
            startInfo.EnvironmentVariables["HOME"] = folder;
            using (Process process = Process.Start(startInfo))
            {
                // Read to the end: a relaunched example writes to the same output.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output + "exit code " + process.ExitCode;
            }
        }

        private static Appliction Item(int runOrder, string silentexclude, string command)
        {
            return new Appliction
            {
                itemid = 20 + runOrder,
                RunOrder = runOrder,
                silentexclude = silentexclude,
                waitforexit = "true",
                runas = "false",
                Runwait = "0",
                ApplictionData = new ApplictionData { Title = "Item" + runOrder, FilePath = "/bin/sh", Arguments = "-c \"" + command + "\"", SetDatas = new SetDatas() }
            };
        }

        /// <summary>
        /// Settings whose setup category holds the given items.
        /// </summary>
        private static DataHolder Settings(params Appliction[] items)
        {
            Category setup = new Category { Title = UWPInterface.GetInstance().constant.categoryName, Applications = new List<Appliction>(items) };
            return new DataHolder { configFac = new ConfigFac(), ConfigureFileData = new ConfigureFile { CategoryList = new List<Category> { setup } } };
        }

        private static int Count(string text, string part)
        {
            return text.Split(new[] { part }, StringSplitOptions.None).Length - 1;
        }

        [Theory]
        [InlineData("-autostart", "True")]
        [InlineData("", "False")]
        public void StartFromTheRunKeyIsRecognised(string arguments, string expected)
        {
            string output = RunExample(arguments, null, null);
            Assert.Contains("IsAppStartFromRegRun: " + expected + Environment.NewLine, output);
        }

        [Fact]
        public void SilentSigninAppliesItemsInRunOrderAndExits()
        {
            string output = RunExample("", "TRUE", Settings(Item(2, "false", "echo second >> ran.txt"), Item(1, "false", "echo first >> ran.txt")));

            Assert.Equal("first\nsecond\n", File.ReadAllText(Path.Combine(folder, "ran.txt")));
            Assert.Equal(1, Count(output, "IsAppStartFromRegRun:"));
            Assert.EndsWith("exit code 0", output);
        }

        [Fact]
        public void FailedItemRelaunchesTheFrontEndForTheSecondPass()
        {
            string output = RunExample("", "TRUE", Settings(Item(1, "false", "echo first >> ran.txt; exit 3"), Item(2, "true", "echo excluded >> ran.txt")));

            // The silent-excluded item is left to the second pass.
            Assert.Equal("first\n", File.ReadAllText(Path.Combine(folder, "ran.txt")));
            // The relaunched example, started with the second command line, shows the answers
            // again and stops.
            Assert.Equal(2, Count(output, "IsAppStartFromRegRun:"));
        }

        [Fact]
        public void UIModeAppliesNothing()
        {
            string output = RunExample("", "FALSE", Settings(Item(1, "false", "echo first >> ran.txt")));

            Assert.False(File.Exists(Path.Combine(folder, "ran.txt")));
            Assert.EndsWith("exit code 0", output);
        }
    }
}
