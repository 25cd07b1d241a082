/*
 * Runs the bookmark merge and, only when it reports success, records the outcome outside the
 * process. On success it sets the registry tag through RegMgrHelper.WriteTagReg, removes the
 * auto-sync file if there is one, and makes sure the OnceMore directory and its marker file exist.
 * Exceptions are logged and swallowed, so callers only ever see a bool.
 */
using System;
using System.Threading.Tasks;
using UWPHelper;

namespace BookMarkSync.Helper
{
    public class BookmarkSyncHelper
    {
        public static async Task<bool> Sync() 
        {
            LogFile.WriteLog(string.Format("BookmarkSyncHelper.Sync begin"), "Sync");
            
            // 書き込み
            bool ret = false;
            // Exceptions stop here, and ret keeps whatever it held when the throw happened. For
            // example, if the merge returns true and the file delete then throws, Sync still
            // returns true.
            try
            {
                // Because of ConfigureAwait(false), the code after the await may continue on a
                // thread-pool thread rather than the caller's context.
                ret = await BookMarkConvertor.Utilities.DoMergeOperation().ConfigureAwait(false);

                // 正常終了
                if (ret)
                {
                    // TAGをTRUEにする
                    RegMgrHelper.WriteTagReg(true);

                    // AUTOSYNCが存在していたら削除する
                    if (System.IO.File.Exists(Constant.FILEPATH_BOOKMARK_AUTOSYNC))
                    {
                        LogFile.WriteLog(string.Format("BookmarkSyncHelper.Sync delete BookMarkAutoSync file"), "Sync");
                        System.IO.File.Delete(Constant.FILEPATH_BOOKMARK_AUTOSYNC);
                    }

                    // BookMarkSyncOnceMore ディレクトリ判定
                    if (! System.IO.Directory.Exists(Constant.BookMarkSyncOnceMorePath))
                    {
                        LogFile.WriteLog(string.Format("BookmarkSyncHelper.Sync add BookMarkSyncOnceMore Dir"), "Sync");
                        // The directory has to exist before File.Create below, which throws
                        // DirectoryNotFoundException when the parent folder is missing.
                        System.IO.Directory.CreateDirectory(Constant.BookMarkSyncOnceMorePath);
                    }

                    // BookMarkSyncOnceMore ファイル判定
                    if (!System.IO.File.Exists(string.Format("{0}\\{1}", Constant.BookMarkSyncOnceMorePath, Constant.BookMarkSyncOnceMoreName)))
                    {
                        LogFile.WriteLog(string.Format("BookmarkSyncHelper.Sync add BookMarkSyncOnceMore file"), "Sync");
                        // File.Create returns an open FileStream. Closing it at once leaves an
                        // empty marker file with no handle held on it.
                        System.IO.File.Create(string.Format("{0}\\{1}", Constant.BookMarkSyncOnceMorePath, Constant.BookMarkSyncOnceMoreName)).Close();
                    }
                }
            }
            catch (Exception ex) 
            {
                LogFile.WriteLog(string.Format("BookmarkSyncHelper.Sync failed.\t{0}", ex.Message), "Sync");
            }

            LogFile.WriteLog(string.Format("BookmarkSyncHelper.Sync end. ret={0}", ret), "Sync");
            return ret;
        }
    }
}
