using System.Collections.Generic;
using BookMarkSync.Models;
using BookMarkSync.Node;

namespace BookMarkSync
{
    public class Constant
    {
        /// <summary>
        /// Process names, without ".exe": Edge, and the first-setting program whose window owns
        /// the hint window.
        /// </summary>
        public const string MSEDGE_PROCESSNAME = "msedge";
        public const string FIRSTSETTING_PROCESSNAME = "FirstSetting";

        /// <summary>
        /// Seconds between two checks that the first-setting program still runs.
        /// </summary>
        public const int CHECK_FIRSTSETTING_INTERVAL_TIME = 1;

        /// <summary>
        /// Three URLs of one Amazon bookmark: any of them in Edge stands for the others.
        /// </summary>
        public const string AMAZON = "Amazon";
        public const string AMAZON_URL = "https://www.amazon.co.jp/";
        public const string AMAZON_URL_EDGE = "https://www.amazon.co.jp/?ref=edge";
        public const string AMAZON_URL_IE = "http://www.amazon.co.jp/";

        /// <summary>
        /// Shortcuts preinstalled on Edge's favorites bar, each with its icon under
        /// Utilities.PreloadIconPath.
        /// </summary>
        public static readonly List<PreloadIconModel> PRELOADLIST = new List<PreloadIconModel>
        {
            new PreloadIconModel { name = AMAZON, url = AMAZON_URL_EDGE, icon = "amazon.ico" }
        };

        /// <summary>
        /// Marker files: AUTOSYNC asks for a sync and is deleted by a successful one, which makes
        /// the OnceMore file.
        /// </summary>
        public const string FILEPATH_BOOKMARK_AUTOSYNC = @"C:\ProgramData\CALTETIX\FirstSetting\BookMark\BookMarkAutoSync";
        public const string BookMarkSyncOnceMorePath = @"C:\ProgramData\CALTETIX\FirstSetting\BookMarkSyncOnceMore";
        public const string BookMarkSyncOnceMoreName = "BookMarkSyncOnceMore";

        /// <summary>
        /// The tag that a successful sync sets to 1.
        /// </summary>
        public static readonly RegistryPath REGPATH_TAG = new RegistryPath
        {
            RootKey = "HKEY_CURRENT_USER",
            Path = @"SOFTWARE\CALTETIX\FirstSetting\BookMarkSync",
            ValueName = "BookMarkSyncTag",
            Type = "REG_DWORD",
            Data = "0"
        };
    }
}
