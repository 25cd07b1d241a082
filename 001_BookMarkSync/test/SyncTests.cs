/*
 * Drives Program.Main end to end: each test writes an Edge Bookmarks file and a preset under the
 * paths Utilities names, runs the sync, and reads the merged file back as JSON. The constructor
 * clears every file, folder and registry value a previous run may leave, so each test starts with
 * no Edge file, no preset, no markers and no done tag. The builders shape nodes like Edge's, with
 * string ids and dates, so round-trip comparisons can be exact.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BookMarkConvertor;
using BookMarkSync.Helper;
using BookMarkSync.Models;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BookMarkSync.Tests
{
    /// <summary>
    /// The sync through the program's start, on a preset and an Edge file written here. The test
    /// host's HOME is a temporary folder (test.runsettings) and serves as working directory, where
    /// the preset's Windows path is one literal file name.
    /// </summary>
    public class SyncTests
    {
        /// <summary>
        /// The Edge file's full path; the sync's backup is this path with ".syncbak" appended.
        /// </summary>
        private static readonly string bookmarks = string.Format("{0}\\{1}", Utilities.EdgeBookMarkPath, Utilities.EdgeBookMarkName);
        /// <summary>
        /// The marker file that a successful sync creates.
        /// </summary>
        private static readonly string onceMore = string.Format("{0}\\{1}", Constant.BookMarkSyncOnceMorePath, Constant.BookMarkSyncOnceMoreName);

        /// <summary>
        /// xUnit builds a new instance for every test, so this reset runs before each one.
        /// </summary>
        public SyncTests()
        {
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            Directory.CreateDirectory(home);
            // The preset's relative name resolves against this directory.
            Directory.SetCurrentDirectory(home);
            foreach (string file in new[] { bookmarks, bookmarks + ".syncbak", Utilities.LocalBookMarkPath, Constant.FILEPATH_BOOKMARK_AUTOSYNC, onceMore })
            {
                File.Delete(file);
            }
            // Removing the whole profile folder lets a test start with no Edge folder at all.
            if (Directory.Exists(Utilities.EdgeBookMarkPath))
            {
                Directory.Delete(Utilities.EdgeBookMarkPath, true);
            }
            // CreateSubKey opens or creates the key; DeleteValue with false ignores a missing
            // value, so the done tag starts absent.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Constant.REGPATH_TAG.Path))
            {
                key.DeleteValue(Constant.REGPATH_TAG.ValueName, false);
            }
        }

        private static JObject Url(uint id, string name, string url)
        {
            // Ids and dates are strings, as Edge writes them, so DeepEquals can check they come
            // back unchanged.
            return new JObject { ["date_added"] = "13300000000000000", ["id"] = id.ToString(), ["name"] = name, ["type"] = "url", ["url"] = url };
        }

        private static JObject Folder(uint id, string name, params JObject[] children)
        {
            // The date_modified of "0" lets a folder the sync leaves alone be recognised by its
            // untouched string.
            return new JObject { ["children"] = new JArray(children), ["date_added"] = "13300000000000000", ["date_modified"] = "0", ["id"] = id.ToString(), ["name"] = name, ["type"] = "folder" };
        }

        private static JObject Tree(JObject bar, JObject other, JObject synced)
        {
            return new JObject { ["roots"] = new JObject { ["bookmark_bar"] = bar, ["other"] = other, ["synced"] = synced }, ["version"] = 1 };
        }

        private static void WriteEdge(JObject tree)
        {
            // The profile folder must exist before the file can be written.
            Directory.CreateDirectory(Utilities.EdgeBookMarkPath);
            File.WriteAllText(bookmarks, tree.ToString());
        }

        private static JObject Sync(JObject preset)
        {
            File.WriteAllText(Utilities.LocalBookMarkPath, preset.ToString());
            // Main shows only the hint when Edge is open, so these tests assume no Edge process in
            // the session.
            Assert.Equal((int)ExitCode.SUCCESS, Program.Main());
            return JObject.Parse(File.ReadAllText(bookmarks));
        }

        private static IEnumerable<string> Entries(JToken folder)
        {
            // Folders have no url, so a folder named Tools yields "Tools " with a trailing space.
            return folder["children"].Select(c => c["name"] + " " + c["url"]);
        }

        [Fact]
        public void SyncMergesThePresetIntoEdgeAndMarksItDone()
        {
            // guid and meta_info are not modelled, so they travel only through the extension data.
            JObject news = Url(5, "News", "https://news.example/");
            news["guid"] = "00000000-0000-4000-a000-000000000005";
            news["meta_info"] = new JObject { ["power_bookmark_meta"] = "" };
            JObject edge = Tree(Folder(1, "Favorites bar", news), Folder(2, "Other favorites"), Folder(3, "Mobile favorites"));
            edge["checksum"] = "0123456789abcdef";
            WriteEdge(edge);
            // The AUTOSYNC marker is expected to be gone after the sync.
            File.WriteAllText(Constant.FILEPATH_BOOKMARK_AUTOSYNC, "");
            // Read before the sync to compare against the backup it makes.
            string before = File.ReadAllText(bookmarks);

            JObject merged = Sync(Tree(Folder(1, "bar", Url(7, "Mail", "https://mail.example/")), Folder(2, "other"), Folder(3, "synced")));

            // Preset entries are appended after the ones Edge already has.
            Assert.Equal(new[] { "News https://news.example/", "Mail https://mail.example/" }, Entries(merged["roots"]["bookmark_bar"]));
            // Fields the program does not model, and id and date strings, are written back as read.
            Assert.True(JToken.DeepEquals(news, merged["roots"]["bookmark_bar"]["children"][0]));
            Assert.True(JToken.DeepEquals(edge["roots"]["other"], merged["roots"]["other"]));
            Assert.Equal("0123456789abcdef", (string)merged["checksum"]);
            Assert.Equal(1, (int)merged["version"]);
            Assert.Equal(before, File.ReadAllText(bookmarks + ".syncbak"));
            Assert.True(RegMgrHelper.IsOkTagRegExist());
            Assert.False(File.Exists(Constant.FILEPATH_BOOKMARK_AUTOSYNC));
            Assert.True(Directory.Exists(Constant.BookMarkSyncOnceMorePath));
            Assert.True(File.Exists(onceMore));
        }

        [Fact]
        public void NewIdsStartAboveTheHighestEdgeIdAndReachIntoNewFolders()
        {
            // Edge's highest id, 57, sits two folders deep, so the search for it must walk the
            // whole tree.
            WriteEdge(Tree(Folder(1, "bar"), Folder(2, "other", Folder(40, "Deep", Url(57, "Old", "https://old.example/"))), Folder(3, "synced")));

            // The preset reuses ids 2, 40 and 57; its six new nodes (A, B, New, C, Sub, D) must
            // still get fresh ids.
            JObject merged = Sync(Tree(Folder(1, "bar", Url(2, "A", "https://a.example/")), Folder(2, "other", Url(3, "B", "https://b.example/")),
                Folder(3, "synced", Folder(4, "New", Url(57, "C", "https://c.example/"), Folder(40, "Sub", Url(5, "D", "https://d.example/"))))));

            // Recursive descent gathers every id; removing Edge's own leaves exactly the new ones.
            // All are two digits, so string order equals numeric order.
            string[] ids = merged.SelectTokens("$..id").Select(id => (string)id).Except(new[] { "1", "2", "3", "40", "57" }).ToArray();
            Assert.Equal(new[] { "58", "59", "60", "61", "62", "63" }, ids.OrderBy(id => id));
        }

        [Fact]
        public void SameNameAndUrlIsSkippedOtherUrlIsAddedAndFoldersMerge()
        {
            WriteEdge(Tree(Folder(1, "bar"), Folder(2, "other", Url(4, "News", "https://news.example/"), Folder(5, "Tools", Url(6, "Maps", "https://maps.example/"))), Folder(3, "synced")));

            // News with the same url is a duplicate, News with another url is new, and Tools
            // matches Edge's folder by name.
            JObject merged = Sync(Tree(Folder(1, "bar"),
                Folder(2, "other", Url(7, "News", "https://news.example/"), Url(8, "News", "https://news2.example/"),
                    Folder(9, "Tools", Url(10, "Maps", "https://maps.example/"), Url(11, "Docs", "https://docs.example/"))),
                Folder(3, "synced")));

            JToken other = merged["roots"]["other"];
            // The merged Tools keeps its place, and the second News goes after it.
            Assert.Equal(new[] { "News https://news.example/", "Tools ", "News https://news2.example/" }, Entries(other));
            // Inside the merged folder, Maps is skipped and Docs is appended.
            Assert.Equal(new[] { "Maps https://maps.example/", "Docs https://docs.example/" }, Entries(other["children"][1]));
        }

        [Fact]
        public void AmazonUrlVariantsCountAsOne()
        {
            // Edge holds the IE url in other and the plain url in synced.
            WriteEdge(Tree(Folder(1, "bar"), Folder(2, "other", Url(4, Constant.AMAZON, Constant.AMAZON_URL_IE)), Folder(3, "synced", Url(5, Constant.AMAZON, Constant.AMAZON_URL))));

            // The Edge-variant url in other counts as the existing entry, while the help page is
            // no variant and is added to synced.
            JObject merged = Sync(Tree(Folder(1, "bar"),
                Folder(2, "other", Url(6, Constant.AMAZON, Constant.AMAZON_URL_EDGE)),
                Folder(3, "synced", Url(7, Constant.AMAZON, "https://www.amazon.co.jp/gp/help/"))));

            Assert.Single(merged["roots"]["other"]["children"]);
            Assert.Equal(2, merged["roots"]["synced"]["children"].Count());
        }

        [Fact]
        public void PreinstalledShortcutIsLeftOffTheBarOnlyWhenEdgeHasNoBookmarks()
        {
            // The icon file is created so the shortcut qualifies as a preinstalled one.
            PreloadIconModel shortcut = Constant.PRELOADLIST[0];
            File.WriteAllText(string.Format("{0}\\{1}", Utilities.PreloadIconPath, shortcut.icon), "");
            JObject preset = Tree(Folder(1, "bar", Url(2, shortcut.name, shortcut.url), Url(3, "Mail", "https://mail.example/")), Folder(2, "other"), Folder(3, "synced"));
            // The profile folder exists but holds no Bookmarks file, so the sync starts from the
            // empty default tree.
            Directory.CreateDirectory(Utilities.EdgeBookMarkPath);

            JObject made = Sync(preset);
            // With no Edge file, the shortcut is dropped and only Mail is placed on the bar.
            Assert.Equal(new[] { "Mail https://mail.example/" }, Entries(made["roots"]["bookmark_bar"]));
            Assert.Equal(1, (int)made["version"]);
            // The default roots are written as folders, and the file as version 1.
            Assert.Equal("folder", (string)made["roots"]["synced"]["type"]);

            WriteEdge(Tree(Folder(1, "bar"), Folder(2, "other"), Folder(3, "synced")));
            // The same preset against an existing, empty Edge file keeps the shortcut.
            JObject merged = Sync(preset);
            Assert.Equal(new[] { shortcut.name + " " + shortcut.url, "Mail https://mail.example/" }, Entries(merged["roots"]["bookmark_bar"]));
        }

        /// <summary>
        /// Each case must fail with ERROR, leave the Edge file exactly as it was (or still absent),
        /// and set no done tag.
        /// </summary>
        [Theory]
        [InlineData("no preset file")]
        [InlineData("no Edge profile folder")]
        [InlineData("unreadable preset")]
        [InlineData("folder on the preset bar")]
        [InlineData("two Edge folders of one name")]
        public void RefusalLeavesBookmarksAsTheyWere(string refusal)
        {
            if (refusal != "no Edge profile folder")
            {
                // The second folder under other is named Tools only in the duplicate-name case.
                WriteEdge(Tree(Folder(1, "bar"), Folder(2, "other", Folder(4, "Tools"), Folder(5, refusal == "two Edge folders of one name" ? "Tools" : "Docs")), Folder(3, "synced")));
            }
            JObject preset = Tree(Folder(1, "bar", refusal == "folder on the preset bar" ? Folder(6, "Sub") : Url(6, "Mail", "https://mail.example/")), Folder(2, "other"), Folder(3, "synced"));
            if (refusal != "no preset file")
            {
                // Invalid JSON gives the unreadable case.
                File.WriteAllText(Utilities.LocalBookMarkPath, refusal == "unreadable preset" ? "{ not json" : preset.ToString());
            }
            // Null stands for no Edge file, so the check also holds when none existed.
            string before = File.Exists(bookmarks) ? File.ReadAllText(bookmarks) : null;

            Assert.Equal((int)ExitCode.ERROR, Program.Main());
            Assert.Equal(before, File.Exists(bookmarks) ? File.ReadAllText(bookmarks) : null);
            Assert.False(RegMgrHelper.IsOkTagRegExist());
        }
    }
}
