/*
 * Merges bookmarks from a locally stored file in the Edge bookmark JSON format into the current
 * user's Edge Bookmarks file. DoMergeOperation loads both files with GetEdgeFavorite.
 * MergeBookMarkFromIE then seeds one shared IDCounter above the highest ID in the Edge tree and
 * merges the bar, other and synced roots on three parallel tasks. Added items take fresh IDs from
 * that counter, and the changed Edge tree is written back over the Bookmarks file after a backup
 * copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Log = UWPHelper;
using Constant = BookMarkSync.Constant;
using Models = BookMarkSync.Models;

namespace BookMarkConvertor
{
    public class Utilities
    {
        /// <summary>
        /// Folder of the default Edge profile under the current user's profile directory; the
        /// Bookmarks file name is appended to it with a backslash.
        /// </summary>
        public static readonly string EdgeBookMarkPath = String.Format("{0}\\AppData\\Local\\Microsoft\\Edge\\User Data\\Default", Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
        public static readonly string EdgeBookMarkName = @"Bookmarks";

        /// <summary>
        /// Source file whose contents are merged into Edge; it is read with the same JSON model as
        /// the Edge file.
        /// </summary>
        public static readonly string LocalBookMarkPath = @"C:\ProgramData\CALTETIX\FirstSetting\BookMark\BookMarks.dat";

        // インストール時に使うPreloadのIcon path
        public static readonly string PreloadIconPath = @"C:\APSETUP\Edge\icon";


        /// <summary>
        /// Groups URL bookmarks by name into a set of their addresses, so lookups can ask whether a
        /// name exists and whether an address is already under it. For example, two entries named
        /// News with a.com and b.com give News mapped to {a.com, b.com}, and a repeated address
        /// collapses into the set.
        /// </summary>
        private static Dictionary<string, HashSet<string>> BookMarkUrlToHash(List<BookMarkUrl> urls)
        {
            Dictionary<string, HashSet<string>> ret = new Dictionary<string, HashSet<string>>();
            foreach(BookMarkUrl url in urls)
            {
                if (ret.ContainsKey(url.Name) == false)
                {
                    HashSet<string> set = new HashSet<string>();
                    set.Add(url.Url);
                    ret.Add(url.Name, set);
                }
                else
                {
                    if (ret[url.Name].Contains(url.Url) == false)
                        ret[url.Name].Add(url.Url);
                }
            }
            return ret;
        }


        /// <summary>
        /// Reads and deserializes a bookmark file. A missing file yields an empty EdgeFavorite,
        /// while a read or parse error is logged and yields null, which DoMergeOperation treats as
        /// failure.
        /// </summary>
        private static EdgeFavorite GetEdgeFavorite(string path)
        {
            EdgeFavorite ef = null;
            try
            {
                if (System.IO.File.Exists(path))
                {
                    ef = Newtonsoft.Json.JsonConvert.DeserializeObject<EdgeFavorite>(System.IO.File.ReadAllText(path));
                }
                else
                {
                    ef = new EdgeFavorite();
                }
            }
            catch (Exception ex)        //EdgeBookmarkFileの読込に失敗
            {
                Log.LogFile.WriteLog("GetEdgeFavorite Error: \n" + ex, "GetEdgeFavorite");
            }
            return ef;

        }



        /// <summary>
        /// Returns the largest ID in the folder and all its descendants, recursing into subfolders;
        /// a null folder counts as 1. For example, a folder with ID 3 holding a URL with ID 9 and a
        /// subfolder whose child has ID 12 returns 12.
        /// </summary>
        public static uint GetMaxID(BookMarkDirectory dir)
        {
            if (dir == null) return 1;

            uint pMax = dir.ID;
            if (dir.Children == null || dir.Children.Count == 0) return pMax;

            foreach (BaseBookMarkInfo obj in dir.Children)
            {
                if (obj.Type == BookMarkType.Folder) pMax = Math.Max(pMax, GetMaxID((BookMarkDirectory)obj));
                else pMax = Math.Max(pMax, obj.ID);
            }
            return pMax;
        }

        /// <summary>
        /// Gives every item under the folder, at any depth, a fresh ID from the counter.
        /// </summary>
        private static void RenewChildIDs(BookMarkDirectory dir, IDCounter counter)
        {
            foreach (BaseBookMarkInfo child in dir.Children)
            {
                child.ID = counter.SelfIncrease();
                if (child.Type == BookMarkType.Folder) RenewChildIDs((BookMarkDirectory)child, counter);
            }
        }

        /// <summary>
        /// Runs the whole merge on a worker task and yields true only when the merged tree has been
        /// written to the Edge Bookmarks file. A missing source file or Edge profile folder ends it
        /// with false. A missing Bookmarks file is only logged, and the merge proceeds into an
        /// empty EdgeFavorite.
        /// </summary>
        public static Task<bool> DoMergeOperation()
        {
            return Task.Run(() =>
            {
                if (System.IO.File.Exists(LocalBookMarkPath) == false)
                {
                    Log.LogFile.WriteLog("LocalBookMarkFile doesn't exist");
                    return false;
                }

                if (System.IO.Directory.Exists(EdgeBookMarkPath) == false)
                {
                    Log.LogFile.WriteLog(String.Format("EdgeBookMarkPath doesn't exist. path: {0}", EdgeBookMarkPath));
                    return false;
                }
                if (System.IO.File.Exists(String.Format("{0}\\{1}", EdgeBookMarkPath, EdgeBookMarkName)) == false)
                {
                    Log.LogFile.WriteLog("EdgeBookMarkFile doesn't exist");
                }

                EdgeFavorite IEFav = GetEdgeFavorite(LocalBookMarkPath);
                EdgeFavorite EdgeFav = GetEdgeFavorite(String.Format("{0}\\{1}", EdgeBookMarkPath, EdgeBookMarkName));

                // Either file failing to load, or the merge failing, stops before anything is
                // written.
                if (IEFav == null || EdgeFav == null) return false;
                if (MergeBookMarkFromIE(IEFav.Roots, EdgeFav.Roots) == false) return false;

                bool ret = false;
                if (EdgeFav == null) return ret;

                try
                {
                    // File.Edit
                    string fileContent = Newtonsoft.Json.JsonConvert.SerializeObject(EdgeFav, Newtonsoft.Json.Formatting.Indented);
                    // The existing Bookmarks file is first copied to a .syncbak file beside it,
                    // overwriting any earlier backup.
                    if (System.IO.File.Exists(String.Format("{0}\\{1}", EdgeBookMarkPath, EdgeBookMarkName)))
                    { 
                        System.IO.File.Copy(String.Format("{0}\\{1}", EdgeBookMarkPath, EdgeBookMarkName), String.Format("{0}\\{1}.syncbak", EdgeBookMarkPath, EdgeBookMarkName), true);
                    }
                    using (System.IO.FileStream fs = new System.IO.FileStream(String.Format("{0}\\{1}", EdgeBookMarkPath, EdgeBookMarkName), System.IO.FileMode.OpenOrCreate))
                    {
                        //  開く
                        byte[] content = System.Text.Encoding.UTF8.GetBytes(fileContent);
                        fs.Position = 0;
                        fs.Write(content, 0, content.Length);
                        // OpenOrCreate keeps the old length, so the file is cut to the new
                        // content. If the old file held 1000 bytes and the new JSON 800, the last
                        // 200 old bytes would otherwise remain after the JSON.
                        fs.SetLength(content.Length);       // 書き込まれていない場合のfileのバグが起こる             
                        fs.Flush();
                        fs.Close();
                    }
                    ret = true;
                }
                catch(Exception ex)
                {
                    Log.LogFile.WriteLog(String.Format("DoMergeOperation Error\n: {0}", ex), "DoMergeOperation");
                }
                return ret;
            });
        }



        /// <summary>
        /// Merges the three source roots into the matching Edge roots in place. The counter starts
        /// at the highest ID across all three Edge roots, so with a maximum of 57 the first added
        /// item gets 58, and the shared locked counter gives each added item a distinct ID. An
        /// exception in any task, such as a duplicate folder name in ToDictionary, surfaces from
        /// WaitAll and makes the result false.
        /// </summary>
        private static bool MergeBookMarkFromIE(BookMarkRoot IE, BookMarkRoot Edge)
        {
            uint barMax = GetMaxID(Edge.BookmarkBar);
            uint otherMax = GetMaxID(Edge.Other);
            uint syncedMax = GetMaxID(Edge.Synced);
            IDCounter counter = new IDCounter(Math.Max(Math.Max(barMax, otherMax), syncedMax));


            Log.LogFile.WriteLog("MergeBookMarkFromIE.CompareBookMarkDirectory begin", "MergeBookMarkFromIE");
            Task taskA = Task.Run(() =>
            {
                return Edge.BookmarkBar = CompareBookMarkDirectoryOfBar(IE.BookmarkBar, Edge.BookmarkBar, counter);
            });
            Task taskB = Task.Run(() =>
            {
                return Edge.Other = CompareBookMarkDirectory(IE.Other, Edge.Other, counter);
            });
            Task taskC = Task.Run(() =>
            {
                return Edge.Synced = CompareBookMarkDirectory(IE.Synced, Edge.Synced, counter);
            });

            bool ret = false;
            try
            {
                Task.WaitAll(taskA, taskB, taskC);
                ret = true;
            }
            catch (AggregateException ex)
            {
                ret = false;
                Log.LogFile.WriteLog(String.Format("MergeBookMarkFromIE AggregateException \n: {0}", ex), "MergeBookMarkFromIE");
            }
            catch (Exception ex)
            {
                ret = false;
                Log.LogFile.WriteLog(String.Format("MergeBookMarkFromIE Exception\n: {0}", ex), "MergeBookMarkFromIE");
            }
            return ret;
        }


        /// <summary>
        /// Merges one source folder into the Edge folder, changing and returning the Edge folder.
        /// Two Edge subfolders sharing a name make ToDictionary throw. A source folder with a
        /// matching name is merged recursively. An unmatched folder, or a URL whose name is new or
        /// whose address is not yet under that name, is added as the same object with a new ID. The
        /// lookup tables are built once, so items added during the loop are not matched against
        /// later source items.
        /// </summary>
        private static BookMarkDirectory CompareBookMarkDirectory(BookMarkDirectory IE, BookMarkDirectory Edge, IDCounter counter)
        {
            // directoryはDictionaryにして構成する
            Dictionary<string, BookMarkDirectory> edgeDir = Edge.Children.Where(x => x.Type == BookMarkType.Folder).Select(x => (BookMarkDirectory)x).ToDictionary(x => x.Name);
            Dictionary<string, HashSet<string>> edgeUrl = BookMarkUrlToHash(Edge.Children.Where(x => x.Type == BookMarkType.URL).Select(x => (BookMarkUrl)x).ToList());

            foreach (BaseBookMarkInfo b in IE.Children)
            {
                // 入力読み込みファイルに存在し、通常ブラウザにも存在するとき
                if (b.Type == BookMarkType.Folder)
                {
                    BookMarkDirectory dir = (BookMarkDirectory)b;
                    if (edgeDir.ContainsKey(dir.Name))
                    {
                        // The Edge subfolder is changed in place, so the returned value is not
                        // needed here.
                        CompareBookMarkDirectory(dir, edgeDir[dir.Name], counter);
                    }
                    else
                    {
                        // A new folder gets a fresh ID, as does everything in it, and the current
                        // time as both its added and modified dates.
                        dir.ID = counter.SelfIncrease();
                        // The folder is added as is, so its whole subtree is renumbered to stay
                        // above the existing Edge IDs.
                        RenewChildIDs(dir, counter);

                        dir.DateModified = DateTime.Now;
                        dir.DateAdded = DateTime.Now;
                        Edge.Children.Add(dir);
                    }
                }
                else
                {
                    BookMarkUrl url = (BookMarkUrl)b;
                    if (!edgeUrl.ContainsKey(url.Name))         // ブックマークのNameを見る
                    {
                        // 通常ブックマークが存在しない場合は属性を更新して追加する
                        b.ID = counter.SelfIncrease();
                        Edge.Children.Add(b);
                    }
                    else if (!edgeUrl[url.Name].Contains(url.Url))
                    {
                        // A source entry under the AMAZON name with any of the three listed
                        // addresses is not added when Edge already has any of those addresses
                        // under that name, so the variants count as one bookmark.
                        if (url.Name == Constant.AMAZON && (url.Url == Constant.AMAZON_URL || url.Url == Constant.AMAZON_URL_EDGE || url.Url == Constant.AMAZON_URL_IE)
                            && (edgeUrl[url.Name].Contains(Constant.AMAZON_URL) || edgeUrl[url.Name].Contains(Constant.AMAZON_URL_EDGE) || edgeUrl[url.Name].Contains(Constant.AMAZON_URL_IE)))
                        {
                            // skip
                        }
                        else
                        {
                            // 通常ブックマークは存在するが、URLが一致しない場合
                            // 同じNameで違うURLを追加する
                            url.ID = counter.SelfIncrease();
                            Edge.Children.Add(url);
                        }
                    }

                }
            }
            return Edge;
        }

        
        /// <summary>
        /// Merges the source bookmark bar into the Edge bar without descending into folders. Each
        /// source child is cast to BookMarkUrl and added with a new ID when its name is absent from
        /// the Edge bar or its address is not listed under that name.
        /// </summary>
        private static BookMarkDirectory CompareBookMarkDirectoryOfBar(BookMarkDirectory IE, BookMarkDirectory Edge, IDCounter counter)
        {
            const string BAR_FUNCTION_NAME = "CompareBookMarkDirectoryOfBar";

            string bookmarkFilePath = String.Format("{0}\\{1}", EdgeBookMarkPath, EdgeBookMarkName);
            bool isExist = System.IO.File.Exists(bookmarkFilePath);
            Log.LogFile.WriteLog(String.Format("CompareBookMarkDirectoryOfBar Bookmark file exist: {0}", isExist), BAR_FUNCTION_NAME);            

            // directoryはDictionaryにして構成する
            Dictionary<string, BookMarkDirectory> edgeDir = Edge.Children.Where(x => x.Type == BookMarkType.Folder).Select(x => (BookMarkDirectory)x).ToDictionary(x => x.Name);
            Dictionary<string, HashSet<string>> edgeUrl = BookMarkUrlToHash(Edge.Children.Where(x => x.Type == BookMarkType.URL).Select(x => (BookMarkUrl)x).ToList());

            foreach (BaseBookMarkInfo b in IE.Children)
            {
                BookMarkUrl url = (BookMarkUrl)b;
                
                // ファイルがない場合はPreLoadの分は除外する
                if (!isExist)
                {
                    bool isPreLoad = false;
                    foreach (Models.PreloadIconModel preloadIconModel in Constant.PRELOADLIST)
                    {
                        if(System.IO.File.Exists(String.Format("{0}\\{1}", PreloadIconPath, preloadIconModel.icon))
                           && url.Name == preloadIconModel.name && url.Url == preloadIconModel.url)
                        {
                            Log.LogFile.WriteLog(String.Format("CompareBookMarkDirectoryOfBar skip the {0}", preloadIconModel.name), BAR_FUNCTION_NAME);
                            isPreLoad = true;
                            break;
                        }
                    }
                    if (!isPreLoad)
                    {
                        if (!edgeUrl.ContainsKey(url.Name) || !edgeUrl[b.Name].Contains(url.Url))
                        {
                            // 通常ブックマークが存在しない場合は属性を更新して追加する
                            b.ID = counter.SelfIncrease();
                            Edge.Children.Add(b);
                        }
                    }
                }
                else
                {
                    if (!edgeUrl.ContainsKey(url.Name) || !edgeUrl[b.Name].Contains(url.Url))
                    {
                        // 通常ブックマークが存在しない場合は属性を更新して追加する
                        b.ID = counter.SelfIncrease();
                        Edge.Children.Add(b);
                    }
                }

            }

            return Edge;
        }


    }
}
