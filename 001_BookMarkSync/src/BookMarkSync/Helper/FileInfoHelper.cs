/*
 * Thin wrappers over System.IO that log a missing path and return null instead of throwing, plus a
 * conversion of a date to milliseconds since 1970-01-01. Callers must check for null before using
 * the arrays or the FileInfo.
 */
using System;
using System.IO;
using Log = UWPHelper;

namespace BookMarkSync.Helper
{
    public class FileInfoHelper
    {
        /// <summary>
        /// FileInfo取得
        /// </summary>
        /// <param name="filePath">ファイルフルパス</param>
        /// <returns>存在した場合、FileInfoを返す。存在しない場合はNullを返す</returns>
        public static FileInfo GetFileInfo(string filePath) 
        {
            // The file is checked before the FileInfo is built, so a missing file gives null
            // rather than a FileInfo whose Exists is false.
            if (!File.Exists(filePath))
            {
                Log.LogFile.WriteLog(filePath + " is not found", "GetFileInfo");
                return null;
            }

            return new FileInfo(filePath);
        }

        /// <summary>
        /// FileInfoArray取得
        /// </summary>
        /// <param name="dirPath">ディレクトリフルパス</param>
        /// <returns>存在した場合、FileInfo配列を返す。存在しない場合はNullを返す</returns>
        public static FileInfo[]  GetFiles(string dirPath, string filter="") 
        {
            if (!Directory.Exists(dirPath))
            {
                Log.LogFile.WriteLog(dirPath + " is not found", "GetFiles");
                return null;
            }

            // 取得
            DirectoryInfo di = new DirectoryInfo(dirPath);
            // A null or empty filter lists every file. Anything else is passed on as a search
            // pattern such as "*.json".
            if (!string.IsNullOrEmpty(filter))
            {
                return di.GetFiles(filter);
            }

            return di.GetFiles();
        }

        /// <summary>
        /// DirectoryInfoArray取得
        /// </summary>
        /// <param name="dirPath">ディレクトリフルパス</param>
        /// <returns>存在した場合、DirectoryInfo配列を返す。存在しない場合はNullを返す</returns>
        public static DirectoryInfo[] GetDirectories(string dirPath, string filter="") 
        {
            if (!Directory.Exists(dirPath))
            {
                Log.LogFile.WriteLog(dirPath + " is not found", "GetDirectories");
                return null;
            }

            // 取得
            DirectoryInfo di = new DirectoryInfo(dirPath);
            // The filter works the same way as in GetFiles, but matches subdirectory names.
            if (!string.IsNullOrEmpty(filter))
            {
                return di.GetDirectories(filter);
            }

            return di.GetDirectories();
        }

        /// <summary>
        /// UTC指定日時と、1970/1/1 00:00:00  のUTCとのミリ秒差生成
        /// </summary>
        /// <param name="date">UTC日時</param>
        /// <returns>ミリ秒差生成文字列</returns>
        public static string CalMillisecondFrom1970(DateTime date)
        {
            // The ticks between the two dates are divided by 10,000 ticks per millisecond, and the
            // integer division truncates toward zero. For example, 1970-01-01 00:00:01 is
            // 10,000,000 ticks past the epoch, which gives "1000". The Kind of date is not
            // checked, and dates before 1970 produce a negative string.
            return ((date.Ticks - new DateTime(1970, 1, 1, 0, 0, 0, 0).Ticks) / TimeSpan.TicksPerMillisecond).ToString();
        }

    }
}
