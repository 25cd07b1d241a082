/*
 * Reads, writes and deletes registry values given as a root-key name, a subkey path and a value
 * name. Every operation first calls SetRootKey, which stores the matching hive in the shared
 * static rootKey, and then opens the subkey under it. The calls are therefore not independent:
 * each one relies on the rootKey set just before it. WriteTagReg and IsOkTagRegExist apply this to
 * the single tag value in Constant.REGPATH_TAG. Their failures become log entries and false, while
 * the lower-level methods throw.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using UWPHelper;
using BookMarkSync.Node;
using Microsoft.Win32;

namespace BookMarkSync.Helper
{
    public class RegMgrHelper
    {
        /// <summary>
        /// Holds the hive chosen by the most recent SetRootKey call and is shared by all methods.
        /// </summary>
        private static RegistryKey rootKey;

        public static void WriteTagReg(bool isWriteOk)
        {
            LogFile.WriteLog(string.Format("BookmarkSyncHelper.WriteTagReg begin. isWriteOk={0}", isWriteOk), "WriteTagReg");

            // Data is set on the result of Copy() rather than on Constant.REGPATH_TAG itself. It
            // is given as the string "1" or "0", and SetValue converts it according to the path's
            // Type.
            RegistryPath rp = Constant.REGPATH_TAG.Copy();
            rp.Data = isWriteOk ? "1" : "0";
            try
            {
                RegMgrHelper.SetValue(rp);
            }
            catch (Exception ex)
            {
                LogFile.WriteLog(string.Format("ERROR: Exception at write tag. reg=[{0}\\{1}]{2}\t{3}",
                    rp.RootKey, rp.Path, rp.ValueName, ex.Message), "WriteTagReg");
            }

            LogFile.WriteLog(string.Format("BookmarkSyncHelper.WriteTagReg end. isWriteOk={0}", isWriteOk), "WriteTagReg");
        }

        public static bool IsOkTagRegExist()
        {
            RegistryPath rp = Constant.REGPATH_TAG;

            try
            {
                // The result is true only when the value reads as 1. A missing key or value
                // throws, the exception is logged, and the method returns false.
                return (1 == RegMgrHelper.GetDWORDValue(rp.RootKey, rp.Path, rp.ValueName));
            }
            catch (Exception ex)
            {
                LogFile.WriteLog(string.Format("ERROR: Exception at get reg. reg=[{0}\\{1}]{2}\t{3}",
                    rp.RootKey, rp.Path, rp.ValueName, ex.Message), "IsOkTagRegExist");
            }
            return false;
        }

        /// <summary>
        /// レジストリ -> DWORD値 取得処理
        /// </summary>
        /// <param name="root">ルートキー</param>
        /// <param name="subKey">サブキー名\\名前..</param>
        /// <param name="valueName">キー名</param>
        /// <returns>値</returns>
        public static uint GetDWORDValue(string root, string subKey, string valueName)
        {
            // ルートキー設定
            SetRootKey(root);
            
            // 目的のサブキー開く
            using (RegistryKey queryKey = rootKey.OpenSubKey(subKey))
            {
                // A missing subkey throws rather than returning a default, and callers are
                // expected to catch it.
                if (queryKey == null)
                {
                    throw new ExceptionKeyNotFound();
                }

                //  キー値とレジストリ型取得
                object value = queryKey.GetValue(valueName);
                if (value == null)
                {
                    throw new ExceptionValueNotFound();
                }
                // 数値に変換
                return Convert.ToUInt32(value);
            }
        }

        /// <summary>
        /// レジストリ -> 文字列扱いの値 取得処理
        /// </summary>
        /// <param name="root">ルートキー</param>
        /// <param name="subKey">サブキー名\\名前..</param>
        /// <param name="valueName">キー名</param>
        /// <returns>値</returns>
        public static string GetStringValue(string root, string subKey, string valueName)
        {
            // ルートキー設定
            SetRootKey(root);

            // 目的のサブキー開く
            using (RegistryKey queryKey = rootKey.OpenSubKey(subKey,
                    RegistryKeyPermissionCheck.ReadSubTree,
                    RegistryRights.QueryValues))
            {
                // The subkey is opened read-only with only QueryValues rights, and the value is
                // returned through ToString whatever its registry type.
                if (queryKey == null)
                {
                    throw new ExceptionKeyNotFound();
                }

                //  キー値とレジストリ型取得
                object value = queryKey.GetValue(valueName);
                if (value == null)
                {
                    throw new ExceptionValueNotFound();
                }

                // 文字列に変換
                return value.ToString();
            }
        }

        /// <summary>
        /// レジストリへの値 書込処理
        /// </summary>
        /// <param name="registry">書込対象のレジストリ情報</param>
        public static void SetValue(RegistryPath registry)
        {
            // ルートキー設定
            SetRootKey(registry.RootKey);

            // 目的のサブキー開く
            RegistryKey queryKey = rootKey.OpenSubKey(registry.Path, true);
            // Holds the handle from CreateSubKey so the finally block can close it as well as the
            // reopened writable key.
            RegistryKey createdKey = null;
            // A subkey that is missing is created and then opened again for writing, because
            // OpenSubKey without write access cannot set values.
            if (queryKey == null)
            {
                // なかったら作成
                createdKey = rootKey.CreateSubKey(registry.Path);
                if (createdKey != null)
                {
                    // 作成できていれば取得しなおし
                    queryKey = rootKey.OpenSubKey(registry.Path, true);
                }
            }

            try
            {
                // 型チェック
                RegistryValueKind kind = RegistryValueKind.None;
                object setValue = null;

                // The type is compared after upper-casing, so "reg_dword" also matches. Data is
                // parsed with Convert.ToUInt32, so "1" becomes 1 and non-numeric text throws
                // FormatException.
                if ("REG_DWORD" == registry.Type.ToUpper())
                {
                    setValue = Convert.ToUInt32(registry.Data);
                    kind = RegistryValueKind.DWord;
                }
                if ("REG_SZ" == registry.Type.ToUpper())
                {
                    setValue = registry.Data;
                    kind = RegistryValueKind.String;
                }

                // 未知の型だったら例外
                if (RegistryValueKind.None == kind)
                {
                    // Only REG_DWORD and REG_SZ are accepted. The type check and the conversion
                    // run before the null check on queryKey, so bad input throws even when the key
                    // could not be opened.
                    throw new ExceptionInvalidKeyType();
                }

                if (null != queryKey)
                {
                    // 値セット
                    queryKey.SetValue(registry.ValueName, setValue, kind);
                }
                else
                {
                    // When the key could neither be opened nor created, nothing is written and the
                    // only trace is this log line.
                    LogFile.WriteLog("queryKey is null in SetValue", "SetValue");
                }
            }
            finally
            {
                // Both handles are closed in the finally block, so they are released even when a
                // conversion throws.
                queryKey?.Close();
                createdKey?.Close();
            }
        }

        /// <summary>
        /// レジストリ -> 削除処理
        /// </summary>
        /// <param name="registry">削除対象のレジストリ情報</param>
        public static void DeleteValue(RegistryPath registry)
        {
            // ルートキー設定
            SetRootKey(registry.RootKey);

            // 目的のサブキー開く
            using (RegistryKey queryKey = rootKey.OpenSubKey(registry.Path, true))
            {
                // Both the subkey and the value must exist. Otherwise a specific exception is
                // thrown and nothing is deleted.
                if (queryKey == null)
                {
                    throw new ExceptionKeyNotFound();
                }

                //  キー値とレジストリ型取得
                object value = queryKey.GetValue(registry.ValueName);
                if (value == null)
                {
                    throw new ExceptionValueNotFound();
                }

                // キー削除
                queryKey.DeleteValue(registry.ValueName);
            }
        }

        /// <summary>
        /// 文字列分解
        /// </summary>
        /// <param name="key">分解したい文字列</param>
        /// <param name="root">受け渡す文字列(ルートキー)</param>
        /// <param name="subKey">受け渡す文字列(サブキー)</param>
        private static void SplitKey(string key, ref string root, ref string subKey)
        {
            // ルートキー\サブキー\名前 とついでくるので
            string[] splitKey = key.Split('\\');
            // The first segment sets rootKey through SetRootKey. Each later segment is appended to
            // subKey with a trailing backslash, so "HKCU\Software\App" adds "Software\App\" to
            // whatever subKey already held. The root parameter is not assigned.
            for (int keyIndex = 0; keyIndex < splitKey.Length; keyIndex++)
            {
                if (keyIndex == 0)
                {
                    // ルートキー処理
                    SetRootKey(splitKey[keyIndex]);
                }
                else
                {
                    // サブキー処理なのでサブキーの変数に連結してく
                    subKey = subKey + splitKey[keyIndex] + @"\";
                }
            }
        }

        /// <summary>
        /// レジストリのプロパティのルートキーの設定処理
        /// </summary>
        /// <param name="key">
        /// ルートキーの文字列
        /// 例：HKLM、HKEY_LOCAL_MACHINE
        /// </param>
        /// <returns>成功/失敗</returns>
        private static bool SetRootKey(string key)
        {
            // わかりやすいように
            if (("HKEY_CLASSES_ROOT" == key) || ("HKCR" == key))
            {
                // Both the full hive name and its short form are accepted, and the comparison is
                // case-sensitive.
                rootKey = Registry.ClassesRoot;
            }
            else if (("HKEY_CURRENT_CONFIG" == key) || ("HKCC" == key))
            {
                rootKey = Registry.CurrentConfig;
            }
            else if (("HKEY_CURRENT_USER" == key) || ("HKCU" == key))
            {
                rootKey = Registry.CurrentUser;
            }
            else if (("HKEY_LOCAL_MACHINE" == key) || ("HKLM" == key))
            {
                rootKey = Registry.LocalMachine;
            }
            else if (("HKEY_PERFORMANCE_DATA" == key) || ("HKPD" == key))
            {
                rootKey = Registry.PerformanceData;
            }
            else if (("HKEY_USERS" == key) || ("HKU" == key))
            {
                rootKey = Registry.Users;
            }
            else
            {
                // どれにもあてはまらんかったら失敗
                return false;
            }
            return true;
        }

        /// <summary>
        /// レジストリキー存在チェック
        /// </summary>
        /// <param name="root">ルートキー</param>
        /// <param name="path">サブキー</param>
        /// <returns>存在している場合 TRUE</returns>
        public static bool IsKeyExist(string root, string path)
        {
            // Unlike the other methods, this one checks SetRootKey's result, so an unknown root
            // name gives false instead of opening a subkey under a previously chosen hive.
            if (SetRootKey(root))
            {
                // キーを開く
                using (RegistryKey key = rootKey.OpenSubKey(path))
                {
                    if (key != null)
                    {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

    }
}
