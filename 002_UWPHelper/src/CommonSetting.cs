/*
 * Decides and drives first sign-in setup from an OOBE choices XML file: each check copies the
 * system file into Documents, reads one checkbox entry, deletes the copy, and maps its true or
 * false text to silent or UI mode. In silent mode FirstSigninProcess runs the configured
 * category's items through ApplicationAction.Apply in RunOrder. set() applies one item at a time
 * under a static lock, builds result messages and hands the serialized category to a callback.
 * Item state lives in the shared UWPInterface data holder, where SettingStatus false means
 * configured. GetUserCustomFilePath must run before isMacfeeChecked, since it sets the flag that
 * method reads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Threading;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UWPHelper
{
    /// <summary>
    /// 全局枚举定义
    /// </summary>
    public class CommonSetting
    {
        /// <summary>
        /// Starts true, so isMacfeeChecked treats the run as a first sign-in until
        /// GetUserCustomFilePath has run once. That method sets it true when the local user custom
        /// file is missing and false when the file exists. It never changes it again after the path
        /// is cached.
        /// </summary>
        public bool _isFirstSignin = true;
        /// <summary>
        /// OOBE模式
        /// </summary>
        public enum OOBEChoicesState
        {
            UNKNOWN,        /// 未知(文件错误或者文件不存在)
            UI_MODE,        /// 界面操作模式
            SILENT_MODE     /// 静默模式
        };
                
        /// <summary>
        /// UWPHelper实行过程错误码
        /// </summary>
        public enum ErrorCode
        {
            USUAL = -1,          /// 该状态为确认框点击出现问题后的状态，没有其它含义
            NOERR = 0,          /// 没有错误
            UNKNOWN = 10,       /// 未知  
            /// <summary>
            /// Numbering continues implicitly from UNKNOWN = 10, so NOSETUP is 11 and NETWORKERR is
            /// 12. ApplyOccasion_APNAVI_IBCONNECT_LAVIEVOICE tests result codes against NOSETUP,
            /// and ApplyOccasion_IsEdgeOpenApp tests them against USUAL (-1).
            /// </summary>
            NOSETUP,            /// 未插入网线
            NETWORKERR          /// 网络错误
        };
                
        /// <summary>
        /// 前提条件：
        /// 1、已进入系统桌面
        /// 2、未勾选静默安装或者已勾选静默安装但是当前Mode仍为UI操作模式，需要激活Silent
        /// mode的状态
        /// </summary>
        public void ShowForeground()
        {
            // Looks up the top-level window whose caption equals the configured application title.
            // When no such window exists the handle is IntPtr.Zero and nothing is brought forward.
            IntPtr hWnd = Win32API.FindWindowByCaption(IntPtr.Zero, UWPInterface.GetInstance().constant.ApplicationTitle);
            if (hWnd != IntPtr.Zero)
            {
                ShowWindowForeground(hWnd);
            }
        }
        
        /// <summary>
        /// 判断Tablet模式
        /// </summary>
        /// <returns></returns>
        public bool IsTabletMode()
        {
            // Defaults to 0, so only a stored value of exactly 1 reports tablet mode. Any other
            // number, or a registry read that throws because the key or value is absent, yields
            // false.
            uint tabletMode = 0;

            try
            {
                tabletMode = RegMgr.GetDWORDValue("HKEY_CURRENT_USER", @"SOFTWARE\Microsoft\Windows\CurrentVersion\ImmersiveShell\", "TabletMode");
            }
            catch
            {
                // 未找到
                return false;
            }

            if (tabletMode == 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 将窗口置于最前面
        /// </summary>
        /// <param name="hWnd">窗口句柄</param>
        public void ShowWindowForeground(IntPtr hWnd)
        {
            // In tablet mode the window is only activated. The restore, the thread-input attach
            // and the z-order fallback below are used only outside tablet mode.
            if (IsTabletMode())
            {
                Win32API.SetForegroundWindow(hWnd);
                return;
            }

            // Insert-after handles for SetWindowPos, used as a pair below. The first raises the
            // window above all non-topmost windows, and the second clears that topmost status
            // again while keeping the new z-position.
            IntPtr HWND_TOPMOST = new IntPtr(-1);
            IntPtr HWND_NOTOPMOST = new IntPtr(-2);
            // WM_SYSCOMMAND 最小化だったら元に戻す
            if (Win32API.IsIconic(hWnd))
            {
                // PostMessage only queues the request and returns without waiting, so the restore
                // may still be pending when the activation steps below run.
                Win32API.PostMessage(hWnd, 274, (IntPtr)61728, IntPtr.Zero);
            }
            // カレントスレッドのスレッドＩＤを取得する
            IntPtr foregroundWindow = Win32API.GetForegroundWindow();
            // Thread id of the calling thread. It is the first argument to both AttachThreadInput
            // calls, so the attach here and the detach at the end act on the same pair.
            uint currentThreadId = Win32API.GetCurrentThreadId();

            uint foregroundProcessId = 0;
            // The out value is the ID of the process that owns the foreground window, and it is
            // what AttachThreadInput is given below as the thread to join.
            Win32API.GetWindowThreadProcessId(foregroundWindow, out foregroundProcessId);
            // The attach is undone at the end of this method with the same two ids. A return added
            // between here and there would skip the detach and leave the input states joined.
            Win32API.AttachThreadInput(currentThreadId, foregroundProcessId, true);
            // 窓前置化、これで取れない場合
            if (!Win32API.SetForegroundWindow(hWnd))
            {
                // 最前列窗口置顶
                Win32API.SetWindowPos(hWnd, HWND_TOPMOST, 0, 0, 0, 0, Win32API.SetWindowPosFlags.SWP_NOSIZE | Win32API.SetWindowPosFlags.SWP_NOMOVE | Win32API.SetWindowPosFlags.SWP_NOACTIVATE);
                // 再设置为非最上层窗口
                Win32API.SetWindowPos(hWnd, HWND_NOTOPMOST, 0, 0, 0, 0, Win32API.SetWindowPosFlags.SWP_NOSIZE | Win32API.SetWindowPosFlags.SWP_NOMOVE | Win32API.SetWindowPosFlags.SWP_NOACTIVATE);
            }
            // AttachThreadInput 自由に
            Win32API.AttachThreadInput(currentThreadId, foregroundProcessId, false);
        }
                
        /// <summary>
        /// 网络检测
        /// </summary>
        /// <returns>确认网络是否已连接</returns>
        internal bool CheckNetworkAvailable()
        {
            // Stays false when the query throws, so an error reads as no network. The outcome is
            // logged on every call, whether it came from the query or from the exception path.
            bool retValue = false;
            try
            {
                retValue = NetworkInterface.GetIsNetworkAvailable();
            }
            catch (Exception ex)
            {
                LogFile.WriteLog("Exception in CheckNetworkAvailable()\t" + ex.ToString());
            }

            LogFile.WriteLog(string.Format(" CheckNetworkAvailable: retValue={0}", retValue));
            return retValue;
        }

        /// <summary>
        /// 拷贝文件
        /// </summary>
        /// <param name="srcFile">源文件目录</param>
        /// <param name="desFile">目标文件目录</param>
        /// <returns></returns>
        private bool CopyFile(string srcFile, string desFile)
        {
            bool isCopySuccess = false;
            // Returns true only when a copy actually happens. Null or empty paths, a missing
            // source, an existing destination, or any logged exception all give false, and an
            // existing destination file is left as it is.
            if (string.IsNullOrEmpty(srcFile) || string.IsNullOrEmpty(desFile))
            {
                return isCopySuccess;
            }
            try
            {
                if (File.Exists(srcFile))
                {
                    // 規定ファイルのためのディレクトリ作成
                    string[] filePath = desFile.Split('\\');
                    string folderPath = string.Empty;
                    // ファイル名を抜いて、ディレクトリが存在しなかったとき、作成
                    for (int i = 0; i < filePath.Length - 1; i++)
                    {
                        folderPath += filePath[i];
                        folderPath += "\\";
                    }

                    // A freshly created folder cannot already hold the destination, so no
                    // existence check is needed here. File.Copy without the overwrite flag throws
                    // when the target exists, and the else branch avoids that by checking first.
                    if (!Directory.Exists(folderPath))
                    {
                        Directory.CreateDirectory(folderPath);
                        File.Copy(srcFile, desFile);
                        isCopySuccess = true;
                    }
                    else
                    {
                        // 初回処理
                        if (!File.Exists(desFile))
                        {
                            File.Copy(srcFile, desFile);
                            isCopySuccess = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogFile.WriteLog("Exception in CopyFile\t" + ex.ToString());
            }
            return isCopySuccess;
        }

        /// <summary>
        /// 全ユーザ設定ファイルのパスを取得する
        /// </summary>
        /// <returns>
        /// 全ユーザ設定ファイルのパス
        /// </returns>
        public string GetAllUserFilePath()
        {
            // Empty means not yet computed. The path is built once from DPWorkPath and
            // AllUserFileSrc and then reused. Unlike GetUserCustomFilePath, nothing here checks
            // for the file or copies it.
            if (string.IsNullOrEmpty(_allUserFilePath))
            {
                // 資源フォルダ中の全ユーザ設定ファイルのパスを設定してください。
                string desFilePath = UWPInterface.GetInstance().constant.DPWorkPath + UWPInterface.GetInstance().constant.AllUserFileSrc;
                _allUserFilePath = desFilePath;
            }
            return _allUserFilePath;
        }

        /// <summary>
        /// ユーザカスタマイズ設定ファイルをローカルに格納する
        /// </summary>
        /// <returns>
        /// ユーザカスタマイズ設定ファイルのパス
        /// </returns>
        public string GetUserCustomFilePath()
        {
            // Computed only on the first call. Later calls return the cached path without checking
            // the file again, so _isFirstSignin reflects what that first call saw.
            if (string.IsNullOrEmpty(_userCustomFilePath))
            {
                // 資源フォルダ中のユーザカスタマイズ設定ファイルのパスを設定してください。
                string srcFilePath = UWPInterface.GetInstance().constant.DPWorkPath + UWPInterface.GetInstance().constant.UserCustomFileSrc;
                // Localに保存するユーザカスタマイズ設定ファイルのパスを設定してください。
                string desFilePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + UWPInterface.GetInstance().constant.UserCustomFileDest;

                LogFile.WriteLog(string.Format("UserCustomFile path={0}", desFilePath));
                // A missing local copy marks this as the first sign-in and seeds the file from the
                // resource folder. CopyFile's return value is not checked, and the path is cached
                // either way.
                if (!File.Exists(desFilePath))
                {
                    LogFile.WriteLog("UserCustomFile not exist, _isFirstSignin = true");
                    _isFirstSignin = true;
                    CopyFile(srcFilePath, desFilePath);
                    _userCustomFilePath = desFilePath;
                }
                else
                {
                    // An existing local copy means an earlier run already created it, so this is
                    // not the first sign-in.
                    _isFirstSignin = false;
                    _userCustomFilePath = desFilePath;
                }
            }
            return _userCustomFilePath;
        }

        /// <summary>
        /// 实现首登过程的MCAFFE检查
        /// </summary>
        /// <returns></returns>
        public bool isMacfeeChecked()
        {
            // Reads the whole process command line as one string, and the check below is a plain
            // substring match. FirstSigninProcess relaunches the app with SecondCmdLine as its
            // argument, so a relaunched run enters this branch even when _isFirstSignin is false.
            string cmdLine = Marshal.PtrToStringUni(Win32API.GetCommandLine());
            // MORE なか首登入口
            if (_isFirstSignin || cmdLine.Contains(UWPInterface.GetInstance().constant.SecondCmdLine))
            {
                // 原始OOBE档拷贝到Mydocument中
                CopyOobeFileToDocuments(UWPInterface.GetInstance().constant.SysOOBEFilePath);
                // 获取OOBE的UserChoices档，并读取
                string localOobeFilePath = GetLocalOobeFilePath();
                // Parses whatever file is at the local path, whether or not the copy above
                // returned true. It then deletes that file before inspecting the result, so no
                // copy stays in Documents after this branch.
                if (File.Exists(localOobeFilePath))
                {
                    // 读取OOBE值，为了判断MCAFFE 是否勾选
                    CheckBoxInfo itemData = GetOobeSettingData(localOobeFilePath, UWPInterface.GetInstance().constant.OobeRcdSettingCheckboxNumber2);
                    // 删除Document 中的备份OOBE档
                    DeleteOobeFileFromDocuments(localOobeFilePath);
                    // True only when the OobeRcdSettingCheckboxNumber2 entry exists and its value
                    // reads true in any letter case. False, any other text, or a parse failure all
                    // lead to false.
                    if (itemData != null && GetRcdSettingMode(itemData) == OOBEChoicesState.SILENT_MODE)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        
        /// <summary>
        /// 判断是否是静默安装
        /// mode = true: 非静默安装
        /// mode = false: 静默安装
        /// </summary>
        public bool IsUIMode()
        {
            // Defaults to UI mode. The OOBE file is consulted only while the local user custom
            // file is absent, and once that file exists this always returns true. The path is
            // built directly here, so neither the cached path nor _isFirstSignin is touched.
            bool mode = true;
            //非初回登陆
            if (!File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + UWPInterface.GetInstance().constant.UserCustomFileDest))
            {
                // Unlike isMacfeeChecked, the file is parsed only when this copy succeeds, and the
                // entry read is OobeRcdSettingCheckboxNumber rather than
                // OobeRcdSettingCheckboxNumber2.
                if (CopyOobeFileToDocuments(UWPInterface.GetInstance().constant.SysOOBEFilePath))
                {
                    // 获取OOBE的UserChoices档，并读取
                    string localOobeFilePath = GetLocalOobeFilePath();
                    // 读取OOBE值，为了判断MCAFFE 是否勾选
                    CheckBoxInfo itemData = GetOobeSettingData(localOobeFilePath, UWPInterface.GetInstance().constant.OobeRcdSettingCheckboxNumber);
                    // 删除Document 中的备份OOBE档
                    DeleteOobeFileFromDocuments(localOobeFilePath);
                    if (itemData != null && GetRcdSettingMode(itemData) == OOBEChoicesState.SILENT_MODE)
                    {
                        mode = false;
                    }
                }
            }
            return mode;
        }

        /// <summary>
        /// OOBE原始档拷贝到Documents中
        /// </summary>
        public bool CopyOobeFileToDocuments(string oobeFilePath)
        {
            bool isCopySuccess = false;
            if (string.IsNullOrEmpty(oobeFilePath))
            {
                return isCopySuccess;
            }
            // The destination comes from GetLocalOobeFilePath, the same path every caller later
            // parses and deletes, so the copy, the read and the delete all act on one file.
            string desOobeFile = GetLocalOobeFilePath();

            try
            {
                // A missing source returns false and leaves any existing local copy where it is.
                if (File.Exists(oobeFilePath))
                {
                    // File.Copy without the overwrite flag throws when the target exists, so a
                    // leftover copy from an earlier call is removed first.
                    if (File.Exists(desOobeFile))
                    {
                        File.Delete(desOobeFile);
                    }
                    // OOBE处理作成したファイルを$env:USERPROFILE\Documentsにコピーしてください
                    File.Copy(oobeFilePath, desOobeFile);
                    isCopySuccess = true;
                }
            }
            catch (Exception ex)
            {
                LogFile.WriteLog("Exception in CopyOobeFileToDocuments\t" + ex.ToString());
            }
            return isCopySuccess;
        }

        /// <summary>
        /// 获取OOBE的UserChoices档,位置在Documents中
        /// </summary>
        /// <returns></returns>
        public string GetLocalOobeFilePath()
        {
            // Personal is the user's Documents folder. The UserChoicesFilename constant is
            // appended after one backslash, and every OOBE read in this class goes through this
            // path.
            return Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\" + UWPInterface.GetInstance().constant.UserChoicesFilename;
        }

        /// <summary>
        /// 用XML解析工具获取OOBE内容，
        /// filepath：需要解析的OOBE内容，
        /// checkboxNumber：为解析的具体checkbox的number,OobeRcdSettingCheckboxNumber 检查静默安装，OobeRcdSettingCheckboxNumber2检查MCAFFEE是否已勾选由于更改了XML结构造成checkboxNumber的变化
        /// </summary>
        /// <param name="filepath">解析OOBE对象的地址</param>
        /// <param name="checkboxNumber">VALUE为TRUE时静默安装，FALSE时非静默安装</param>
        /// <returns></returns>
        public CheckBoxInfo GetOobeSettingData(string filepath, string checkboxNumber)
        {
            CheckBoxInfo itemData = null;
            // Returns null for an empty path, a missing file, no descendant named checkboxNumber,
            // or any load or parse exception, which is logged.
            if (string.IsNullOrEmpty(filepath))
            {
                return itemData;
            }

            if (File.Exists(filepath))
            {
                try
                {
                    XDocument xdoc = XDocument.Load(filepath);

                    // The query walks the root element OOBE, then its child OEMDATA, then every
                    // descendant whose name equals checkboxNumber, and keeps the first. If OOBE or
                    // OEMDATA is absent, Element returns null and the next call throws
                    // NullReferenceException. A matched entry lacking LABEL or VALUE throws the
                    // same way, and both cases end in the catch below, so the caller gets null.
                    if (xdoc != null)
                    {
                        // レイアウトファイルから値を転記する
                        itemData = xdoc.Element(UWPInterface.GetInstance().constant.OOBE)
                                       .Element(UWPInterface.GetInstance().constant.OEMDATA)
                                       .Descendants(checkboxNumber)
                                       .Select(itemXml => new CheckBoxInfo()
                                       {
                                           label = itemXml.Element(UWPInterface.GetInstance().constant.LABEL).Value,
                                           value = itemXml.Element(UWPInterface.GetInstance().constant.VALUE).Value,
                                       })
                                       .FirstOrDefault();
                    }
                }
                catch (Exception ex)
                {
                    LogFile.WriteLog("Exception in GetOobeSettingData\t" + ex.ToString());
                }
            }
            return itemData;
        }

        /// <summary>
        /// 删除從Document目录下的OOBE档
        /// </summary>
        /// <param name="filepath">OOBE档本地地址</param>
        public void DeleteOobeFileFromDocuments(string filepath)
        {
            // A null or empty path is a no-op. File.Delete does not throw for a file that is
            // already gone, and other failures are logged and swallowed, so callers need no
            // handling of their own.
            if (string.IsNullOrEmpty(filepath))
            {
                return;
            }
            try
            {
                File.Delete(filepath);
            }
            catch (Exception ex)
            {
                LogFile.WriteLog("Exception in DeleteOobeFileFromDocuments\t" + ex.ToString());
            }
        }

        /// <summary>
        /// 获取OOBE中是否勾选了静默安装选框
        /// </summary>
        /// <param name="settingData">OOBE XML Parser</param>
        /// <returns></returns>
        public OOBEChoicesState GetRcdSettingMode(CheckBoxInfo settingData)
        {
            // Maps the checkbox text case-insensitively: false gives UI_MODE, true gives
            // SILENT_MODE, and anything else, an empty value or a null argument stays UNKNOWN.
            // Example: True upper-cases to TRUE and yields SILENT_MODE. The value comes from
            // XElement.Value, which is never null.
            OOBEChoicesState modeState = OOBEChoicesState.UNKNOWN;
            if (settingData != null)
            {
                if (settingData.value.ToUpper().Equals("FALSE"))
                {
                    modeState = OOBEChoicesState.UI_MODE;
                }
                if (settingData.value.ToUpper().Equals("TRUE"))
                {
                    modeState = OOBEChoicesState.SILENT_MODE;
                }
            }

            return modeState;
        }

        /// <summary>
        /// 判断运行过程是否是从注册表的启动项开启的，方便判断再次开启首登
        /// </summary>
        /// <returns></returns>
        public bool IsAppStartFromRegRun()
        {
            // True when AutoStartCmd appears anywhere in the raw command line. The match is a
            // case-sensitive substring test, and a hit is logged.
            bool isRegRun = false;
            string cmdLine = Marshal.PtrToStringUni(Win32API.GetCommandLine());
            if (cmdLine.Contains(UWPInterface.GetInstance().constant.AutoStartCmd))
            {
                isRegRun = true;
                   LogFile.WriteLog("*** CmdLine is -autostart");
            }
            return isRegRun;
        }

        /// <summary>
        /// 是否全部软件已configure
        /// </summary>
        /// <param name="categoryTitle">category标题</param>
        /// <returns></returns>
        public bool IsAllAppConfigured(string categoryTitle)
        {
            bool isAllConfigured = false;
            // False when the title is empty or no category list is loaded. An app counts as
            // configured when its SettingStatus is false, which is the value stored after a NOERR
            // result.
            if (string.IsNullOrEmpty(categoryTitle) || UWPInterface.GetInstance().GetDataHolder().ConfigureFileData.CategoryList == null)
            {
                return isAllConfigured;
            }
                     
            foreach (Category categoryItem in UWPInterface.GetInstance().GetDataHolder().ConfigureFileData.CategoryList)
            {
                // Every category with a matching title is examined, and no later match resets the
                // result to false, so one fully configured match is enough. A matching category
                // with no applications counts as fully configured, since 0 equals 0.
                if (categoryItem.Title.Equals(categoryTitle))
                {
                    int configuredCount = 0;
                    foreach (Appliction itemApp in categoryItem.Applications)
                    {
                        if (!itemApp.SettingStatus)
                        {
                            configuredCount++;
                        }
                    }
                    // Example: three apps with SettingStatus false, true and false give
                    // configuredCount 2. That is not 3, so the result stays false.
                    if (configuredCount == categoryItem.Applications.Count)
                    {
                        isAllConfigured = true;
                    }
                }
            }
            return isAllConfigured;
        }
        
        /// <summary>
        /// 第一次登陆需要执行的操作
        /// </summary>
        public void FirstSigninProcess(bool manualFlag)
        {
            LogFile.WriteLog("FirstSigninProcess start");
                   
            // Returns to the caller without exiting unless the OOBE entry reads SILENT_MODE. An
            // UNKNOWN mode from a missing or unreadable file is handled the same as UI mode.
            if (GetCurrentOobeMode() != OOBEChoicesState.SILENT_MODE)
            {
                return;
            }
            LogFile.WriteLog("mode == OOBEChoicesState.SILENT_MODE");
            
            // 静默安装过程，处理SignIn
            bool createdNew;
            // Requests initial ownership of a named system mutex. createdNew is true only when
            // this call created it, and only then does this thread own it. A second instance sees
            // false and skips the silent pass unless manualFlag forces it.
            var mutex = new Mutex(true, UWPInterface.GetInstance().constant.SilentModeMutex, out createdNew);
            if (createdNew || manualFlag)
            {
                // Blocks the calling thread until the whole silent pass has finished, including
                // every item's Runwait delay. The status checks below therefore see the final
                // SettingStatus values.
                Task.Run(async () => {
                    await this.ItemSilentConfiguration();
                }).Wait();

                // 首登监控项目全部执行完毕，释放Mutex
                if (createdNew)
                {
                    // Only the owner may release. A process that entered through manualFlag
                    // without creating the mutex does not own it, and ReleaseMutex would throw for
                    // it.
                    mutex.ReleaseMutex();
                }

                // フォルダ首登失败后再次手动运行或者注册表中的强制开启,或者从注册表的启动项开启
                if (manualFlag)
                {
                    // With manualFlag the process relaunches itself with SecondCmdLine and
                    // terminates, whatever the configuration result. The new instance's command
                    // line then contains the SecondCmdLine text that isMacfeeChecked looks for.
                    LogFile.WriteLog("reboot RCD");

                    Process.Start(AppDomain.CurrentDomain.BaseDirectory + UWPInterface.GetInstance().constant.AppProcessName, UWPInterface.GetInstance().constant.SecondCmdLine);
                    LogFile.WriteLog("IsAllAppConfigured:False FirstSigninProcess end. Environment.Exit.");
                    Process.GetCurrentProcess().Kill();
                    Environment.Exit(0);
                }
                // If any item in the configured category still has SettingStatus true, the app is
                // relaunched the same way and this process terminates.
                if (!IsAllAppConfigured(UWPInterface.GetInstance().constant.categoryName))
                {
                    LogFile.WriteLog("reboot RCD");

                    // 强制开启RCD
                    Process.Start(AppDomain.CurrentDomain.BaseDirectory + UWPInterface.GetInstance().constant.AppProcessName, UWPInterface.GetInstance().constant.SecondCmdLine);
                    LogFile.WriteLog("IsAllAppConfigured:False FirstSigninProcess end. Environment.Exit.");
                    Process.GetCurrentProcess().Kill();
                    Environment.Exit(0);
                }
            }

            // 非静默安装或首登结束
            if (!manualFlag)
            {
                // Reached in silent mode when another instance already held the mutex, or when
                // every item in the category is configured, and the process exits here.
                LogFile.WriteLog("FirstSigninProcess end. Environment.Exit.");
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// 获取OOBE的mode，静默安装模式还是非静默安装模式
        /// </summary>
        /// <returns></returns>
        public OOBEChoicesState GetCurrentOobeMode()
        {
            // Copies the system OOBE file into Documents, reads the OobeRcdSettingCheckboxNumber
            // entry, and deletes the copy again. UNKNOWN is returned when the copy fails or the
            // entry is missing, and the chosen mode is logged on every call.
            OOBEChoicesState modeState = OOBEChoicesState.UNKNOWN;
            // OOBE処理作成したファイルを$env:USERPROFILE\Documentsにコピーしてください
            if (CopyOobeFileToDocuments(UWPInterface.GetInstance().constant.SysOOBEFilePath))
            {
                LogFile.WriteLog("CopyOobeFileToDocuments");

                // OOBE処理作成したファイルを読み込んでください
                string localOobeFilePath = GetLocalOobeFilePath();
                // 取读OOBE内容
                CheckBoxInfo itemData = GetOobeSettingData(localOobeFilePath, UWPInterface.GetInstance().constant.OobeRcdSettingCheckboxNumber);
                // OOBEファイルを削除してください
                DeleteOobeFileFromDocuments(localOobeFilePath);
                if (itemData != null)
                {
                    modeState = GetRcdSettingMode(itemData);
                }
            }
            LogFile.WriteLog(string.Format("mode == {0}", modeState.ToString()));

            return modeState;
        }

        /// <summary>
        /// 静默安装过程,RCD存在会重启之前如果有正在执行的应用程序会出现卡顿极端情况
        /// </summary>
        /// <returns></returns>
        protected async Task ItemSilentConfiguration()
        {
            LogFile.WriteLog("***");
            try
            {
                if (UWPInterface.GetInstance().GetDataHolder().ConfigureFileData.CategoryList != null)
                {
                    foreach (Category category in UWPInterface.GetInstance().GetDataHolder().ConfigureFileData.CategoryList)
                    {
                        if (category.Title.Equals(UWPInterface.GetInstance().constant.categoryName))
                        {
                            // Only categories titled categoryName are processed, their
                            // applications sorted by ascending RunOrder. OrderBy is a stable sort,
                            // so items with equal RunOrder keep their list order.
                            List<Appliction> sortedApplications = category.Applications.OrderBy(tempApp => tempApp.RunOrder).ToList();
                            foreach (Appliction itemApp in sortedApplications)
                            {
                                // Items that ApplicationAction.IsEdgeOpenApp reports are skipped
                                // when there is no network, and their SettingStatus stays
                                // unchanged. Because of the short-circuit, the network check runs
                                // only for those items.
                                if (ApplicationAction.IsEdgeOpenApp(itemApp.itemid) && !CheckNetworkAvailable())
                                {
                                    LogFile.WriteLog("In silent mode, filter 121Ware/PhotoPlan/AISetting/LAVIEUnite item.");
                                    continue;
                                }
                                // Only items whose silentexclude text is exactly false in lower
                                // case are run. Any other value, including False with a capital
                                // letter, keeps the item out of the silent pass.
                                if (itemApp.silentexclude.Equals("false"))
                                {
                                    // result starts at NOERR (0) here, while set() starts it at
                                    // UNKNOWN (10).
                                    int result = 0;
                                    bool isRunas = false;
                                    // Apply gets false as its first flag and the item's
                                    // waitforexit setting as its third. set() fills those two
                                    // positions from runas and from waitforexit.
                                    if (itemApp.waitforexit=="true")
                                    {
                                        isRunas = true;
                                    }
                                    ApplicationAction.Apply(false, ref result, isRunas, itemApp.itemid, itemApp.ApplictionData);
                                    // NOERR stores SettingStatus false (configured) and any other
                                    // code stores true. IsAllAppConfigured and
                                    // FindAppItemWithTitle both read that convention, and this
                                    // pass collects no result messages.
                                    if (result == (int)CommonSetting.ErrorCode.NOERR)
                                    {
                                        // 安装进度（Busy，Available）
                                        this.SetSettingStatus(category.Applications, itemApp, false);
                                    }
                                    else
                                    {
                                        this.SetSettingStatus(category.Applications, itemApp, true);
                                    }

                                    // Runwait is parsed as milliseconds for Task.Delay. A
                                    // non-numeric value throws FormatException, which the outer
                                    // catch logs, and the pass ends for all remaining items.
                                    await Task.Delay(Convert.ToInt32(itemApp.Runwait));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogFile.WriteLog("Exception in ItemSilentConfiguration\t" + ex.ToString());
            }
        }

        /// <summary>
        /// 获取内存数据是否在被处理
        /// </summary>
        /// <returns></returns>
        public bool IsAppsInBeingProcessed()
        {
            // A plain flag with no locking. This class reads and writes it only through these two
            // accessors and never sets it on its own.
            return this._appsInBeingProcessed;
        }

        /// <summary>
        /// 设置内存数据是在被处理
        /// </summary>
        /// <param name="InBeingProcessed"></param>
        public void SetAppsInBeingProcessed(bool InBeingProcessed)
        {
            this._appsInBeingProcessed = InBeingProcessed;
        }

        /// <summary>
        /// 返回错误Result错误信息即登陆成功拼接字符串
        /// </summary>
        /// <returns></returns>
        public string GetResultMsg()
        {
            // Returns everything appended by SetResultMsg since the last ClearResultMsg.
            return this._SettingMsg;
        }

        /// <summary>
        /// 拼接错误Result错误信息即登陆成功拼接字符串
        /// </summary>
        /// <param name="SettingMsg">结果结果</param>
        public void SetResultMsg(string SettingMsg)
        {
            // Appends rather than replaces. set() calls this once per call, even when no item was
            // found, and in that case an empty string is added.
            _SettingMsg += SettingMsg;
        }

        /// <summary>
        /// 清空Result错误信息即登陆成功拼接字符串
        /// </summary>
        public void ClearResultMsg()
        {
            _SettingMsg = "";
        }

        /// <summary>
        /// 过程锁，限定只有一个Task，UWPHelper在执行
        /// </summary>
        protected static readonly object SynObject = new object();

        /// <summary>
        /// 执行指定APP的设置
        /// </summary>
        /// <param name="title">標題</param>
        /// <param name="callback">アクション</param>
        public void set(string title, Action<string, string> callback)
        {
            // The lock object is static, so set() calls on every instance run one at a time. The
            // Runwait sleep and the callback made from UpdateUI both happen while it is held.
            lock (SynObject)
            {
                Appliction itemApp = null;
                Category categoryItem = null;
                List<string> appSettingMsg = new List<string>();
                // Only items whose SettingStatus is true are found, meaning items not yet
                // configured or failed before. An already configured item yields null, so nothing
                // is applied and only an empty message is appended below.
                itemApp = FindAppItemWithTitle(title, out categoryItem);
                if (itemApp != null)
                {
                    int result = (int)ErrorCode.UNKNOWN;
                    try
                    {
                        bool isRunas = false;
                        bool waitforexit = false;
                        if (itemApp.runas == "true")
                        {
                            isRunas = true;
                        }
                        if (itemApp.waitforexit == "true")
                        {
                            waitforexit = true;
                        }
                        ApplicationAction.Apply(isRunas, ref result, waitforexit, itemApp.itemid, itemApp.ApplictionData);
                        // Runwait is milliseconds. A non-numeric value throws here after Apply has
                        // already run, and result then keeps the value Apply wrote.
                        Thread.Sleep(Convert.ToInt32(itemApp.Runwait));
                    }
                    catch (Exception ex)
                    {
                        LogFile.WriteLog("Exception in OnApplyButton_Click\t" + ex.ToString());
                    }
                    finally
                    {
                        // This runs even when Apply throws. result then stays UNKNOWN, so the item
                        // is recorded as failed.
                        appSettingMsg = this.ApplyOccasionDispatcher(itemApp, result, categoryItem);
                        // 终止符 no matter true or false, notice HelpWin.
                        this.UpdateUI(title, callback);
                    }
                }

                // 返回ErrorCode错误信息即登陆成功拼接字符串
                this.SetResultMsg(this.SetFinishedBorderAppMsg(appSettingMsg));
            }
        }

        /// <summary>
        /// CategoryContent的Item的设置后数据转化写入XML
        /// </summary>
        /// <param name="title">標題</param>
        /// <param name="callback">アクション</param>
        public virtual void UpdateUI(string title, Action<string, string> callback)
        {
            Category tempCategory = null;
            // If several categories share the title, the last one wins, because the loop does not
            // stop at the first match. The whole category, with every app's current SettingStatus,
            // is serialized to XML and passed to the callback together with the title of the item
            // just processed.
            if (UWPInterface.GetInstance().GetDataHolder().ConfigureFileData.CategoryList != null)
            {
                // 获取最先的Message放送块（SatarUpAppMsg）
                foreach (Category categoryItem in UWPInterface.GetInstance().GetDataHolder().ConfigureFileData.CategoryList)
                {
                    if (categoryItem.Title.Equals(UWPInterface.GetInstance().constant.categoryName))
                    {
                        tempCategory = categoryItem;
                    }
                }
            }
            // 确认错误信息后，更新界面中的放送块信息
            // message信息
            var serializer = new XmlSerializer(typeof(Category));
            var sw = new StringWriter();
            serializer.Serialize(sw, tempCategory);
            callback.Invoke(title, sw.ToString());
            
            sw.Close();
        }

        /// <summary>
        /// 格式化SetFinishedAppReturnMsg
        /// </summary>
        /// <param name="msgs">メッセージ</param>
        /// <returns>メッセージ拼接字符串</returns>
        protected string SetFinishedBorderAppMsg(IEnumerable<string> msgs)
        {
            // Joins the messages, each followed by a newline. Example: A and B give A, newline, B,
            // newline, and an empty list gives an empty string.
            if (msgs == null)
            {
                return "";
            }

            List<string> appMessages = msgs.ToList();
            string refinedAppMessages = string.Empty;
            if (appMessages != null)
            {
                foreach (string itemMessage in appMessages)
                {
                    refinedAppMessages += itemMessage;
                    refinedAppMessages += "\n";
                }
            }
            return refinedAppMessages;
        }

        /// <summary>
        /// 设置APP的设置状态
        /// </summary>
        /// <param name="applications">アプリケーション</param>
        /// <param name="appItem">设置后JS调用过来的appItem</param>
        /// <param name="settingStatus">設定フラグ</param>
        protected void SetSettingStatus(List<Appliction> applications, Appliction appItem, bool settingStatus)
        {
            // Matches by ApplictionData.Title, so every app in the list that shares the title
            // receives the same status.
            LogFile.WriteLog(String.Format("{0} SettingStatus to {1}", appItem.itemid, settingStatus));
            foreach (Appliction tempItem in applications)
            {
                if (tempItem.ApplictionData.Title == appItem.ApplictionData.Title)
                {
                    tempItem.SettingStatus = settingStatus;
                }
            }
        }

        /// <summary>
        /// メッセージを調整します
        /// </summary>
        /// <param name="originalMsg">オリジナルメッセージ</param>
        /// <returns>调整后的Message</returns>
        protected string ModifyAppMessages(string originalMsg)
        {
            string retMsg = string.Empty;
            if (!string.IsNullOrEmpty(originalMsg))
            {
                // Turns each two-character sequence backslash then n, as stored in configuration
                // text, into a real line break and drops empty pieces. Example: A, backslash-n, B
                // yields A, line break, B. Two sequences in a row split into A, empty, B and give
                // the same result, and a trailing sequence leaves one line break. Text without the
                // sequence is returned unchanged, and null or empty gives empty.
                if (originalMsg.Contains("\\n"))
                {
                    string[] tempMsgs = originalMsg.Split(new string[] { "\\n" }, StringSplitOptions.None);
                    for (int i = 0; i < tempMsgs.Count(); i++)
                    {
                        if (i != (tempMsgs.Count() - 1) && !string.IsNullOrEmpty(tempMsgs[i]))
                        {
                            retMsg += tempMsgs[i] + "\n";
                        }
                        else if (!string.IsNullOrEmpty(tempMsgs[i]))
                        {
                            retMsg += tempMsgs[i];
                        }
                    }
                }
                else
                {
                    retMsg = originalMsg;
                }
            }
            return retMsg;
        }

        /// <summary>
        /// 是否显示Checkbox
        /// </summary>
        /// <returns></returns>
        public bool ShowCheckbox()
        {
            // Reads the flag from the shared data holder's configFac on every call. Nothing is
            // cached here.
            return UWPInterface.GetInstance().GetDataHolder().configFac.ShowCheckbox;
        }

        /// <summary>
        /// Category下的指定的app item
        /// </summary>
        /// <param name="title">タイトル</param>
        /// <param name="categoryItem">カテゴリ</param>
        /// <param name="settingStatus">ステータス</param>
        /// <returns>category中指定的itemApp</returns>
        private Appliction FindAppItemWithTitle(string title, out Category categoryItem, bool settingStatus = true)
        {
            Appliction findAppItem = null;
            categoryItem = null;
            // The search does not stop at the first hit, so when several items match, the last one
            // found and its category are returned. categoryItem stays null whenever the result is
            // null.
            if (UWPInterface.GetInstance().GetDataHolder().ConfigureFileData.CategoryList != null)
            {
                foreach (Category tempCategory in UWPInterface.GetInstance().GetDataHolder().ConfigureFileData.CategoryList)
                {
                    if (tempCategory.Title.Equals(UWPInterface.GetInstance().constant.categoryName))
                    {
                        foreach (Appliction tempApp in tempCategory.Applications)
                        {
                            if (tempApp.ApplictionData.Title == title && tempApp.SettingStatus == settingStatus)
                            {
                                findAppItem = tempApp;
                                categoryItem = tempCategory;
                            }
                        }
                    }
                }
            }
            return findAppItem;
        }

        /// <summary>
        /// 静默安装后返回回来的应用状态
        /// </summary>
        /// <param name="appItem">app项目</param>
        /// <param name="resultCode">退出码</param>
        /// <param name="categoryItem">カテゴリ</param>
        /// <returns></returns>
        private List<string> ApplyOccasionDispatcher(Appliction appItem, int resultCode, Category categoryItem)
        {
            /// 本地如果设置过第一条Message不为空，下面就需要插入第一条Setup success! Start Window Update Msg
            List<string> appSettingMsg = new List<string>();
            // 执行设置后的相关事件(Dispatcher.CurrentDispatcher确保同一个Thread)
            Dispatcher.CurrentDispatcher.Invoke(() =>
            {
                // Dispatcher.CurrentDispatcher belongs to the calling thread, so Invoke runs this
                // block synchronously on that thread. On failure, all four handlers are called and
                // each checks the item id itself. The last handler skips ids 1, 2, 3, 8, 13, 14
                // and edge-open items, so those do not also get the generic failure message.
                if (resultCode != (int)ErrorCode.NOERR)
                {
                    // 设置失败状态
                    this.SetSettingStatus(categoryItem.Applications, appItem, true);
                    // 1. APNAVI
                    // 以下itemid = APNAVI, Flash, AppBundler, IBConnect, LAVIEVoice, 需要显示Infomation Prompt 
                    ApplyOccasion_APNAVI_IBCONNECT_LAVIEVOICE(appItem, resultCode, ref appSettingMsg);

                    // 2. APInstall
                    ApplyOccasion_APINST(appItem, resultCode, ref appSettingMsg);

                    // 3. 121_Ware,PhotoPlan,AI_Setting,LAVIEUnite
                    ApplyOccasion_IsEdgeOpenApp(appItem, resultCode, ref appSettingMsg);

                    // 4. else
                    ApplyOccasion_else(appItem, resultCode, ref appSettingMsg);
                }
                else
                {
                    // On success the item is marked configured. A message is added only when the
                    // item defines a non-empty Message, after ModifyAppMessages turns its
                    // backslash-n sequences into line breaks.
                    this.SetSettingStatus(categoryItem.Applications, appItem, false);
                    // 检查JSON配置文件是否存在Message信息
                    if (!string.IsNullOrEmpty(appItem.ApplictionData.SetDatas.Message))
                    {
                        string szMsg = string.Empty;
                        // 当appItem.ApplictionData.SetDatas.Message的Message不为空时，相关防护处理，可能JSON文件未定义preseterrmsg_content preseterrmsg_content的默认值true（什么都不做）
                        szMsg = ModifyAppMessages(appItem.ApplictionData.SetDatas.Message);
                        appSettingMsg.Add(szMsg);
                    }
                }
                return appSettingMsg;
            });
            // This is the list the lambda filled. The value Invoke itself returns is not used.
            return appSettingMsg;
        }

        /// <summary>
        /// 针对调用DP中的指定的App的Error信息汇总.注：Apli_APNAVI，Ib_Connect，Flash，AppBundler，Voice这几个调用APNAVI，
        /// </summary>
        /// <param name="appItem">app项目</param>
        /// <param name="resultCode">退出码</param>
        /// <param name="appSettingMsg">応答メッセージ</param>
        private void ApplyOccasion_APNAVI_IBCONNECT_LAVIEVOICE(Appliction appItem, int resultCode, ref List<string> appSettingMsg)
        {
            // Every handler returns early for NOERR or a null item, so each one is a no-op on
            // success even if it is called directly.
            if (resultCode == (int)ErrorCode.NOERR || appItem == null)
            {
                return;
            }
            // 1:APNAVI,2:Flash,8:AppBundler,14:Ib_Connect,13:LAVIEVoice 
            if (appItem.itemid == 1 || appItem.itemid == 2 || appItem.itemid == 8 || appItem.itemid == 13 || appItem.itemid == 14)
            {
                // 不可用终端(PCがシステムに設定されていない。再実行してください。)
                if (resultCode == (int)ErrorCode.NOSETUP)
                {
                    // Code 11 (NOSETUP) selects preseterrmsg_content. Any other nonzero code, such
                    // as 10 or 12, selects failedmsg.
                    appSettingMsg.Add(appItem.ApplictionData.SetDatas.preseterrmsg_content);
                }
                else
                {
                    appSettingMsg.Add(appItem.ApplictionData.SetDatas.failedmsg);
                }
            }
        }

        /// <summary>
        /// 针对DP中的指定的App的Error信息汇总,注：APInstall 3
        /// </summary>
        /// <param name="appItem">app项目</param>
        /// <param name="resultCode">退出码</param>
        /// <param name="appSettingMsg">応答メッセージ</param>
        private void ApplyOccasion_APINST(Appliction appItem, int resultCode, ref List<string> appSettingMsg)
        {
            if (resultCode == (int)ErrorCode.NOERR || appItem == null)
            {
                return;
            }
            // => 3
            if (appItem.itemid == 3)
            {
                // Only apps not yet installed are counted, so installed entries take up no bit
                // position.
                int tempCount = 0;
                // search app install failed result in the APInstall result(APInstall.Instance.cmdStringTemp).
                foreach (KeyValuePair<long, DBAppInfo> keyValuePair in APInstall.Instance.appList)
                {
                    // install or not
                    if (!keyValuePair.Value.isinstalled)
                    {
                        // The result code is a bit mask over apps not yet installed, in appList
                        // order. Bit n set means the nth such app failed. For example, resultCode 5
                        // (binary 101) marks the first and third as failed.
                        int appBit = (int)Math.Pow(2, tempCount);
                        // install failed
                        if ((resultCode & appBit) > 0)
                        {
                            // Each not-yet-installed app adds exactly one line: failedmsg when its
                            // bit is set, Message otherwise, with %APNAME% replaced by that app's
                            // apname.
                            string szMsg = appItem.ApplictionData.SetDatas.failedmsg;
                            szMsg = szMsg.Replace("%APNAME%", keyValuePair.Value.apname);
                            appSettingMsg.Add(szMsg);
                        }
                        // install succeed
                        if ((resultCode & appBit) == 0)
                        {
                            string szMsg = appItem.ApplictionData.SetDatas.Message;
                            szMsg = szMsg.Replace("%APNAME%", keyValuePair.Value.apname);
                            appSettingMsg.Add(szMsg);
                        }
                        tempCount++;
                    }
                }
            }
        }

        /// <summary>
        /// 针对DP中的指定的App的Error信息汇总,注：121_Ware,AI_Setting,LAVIEUnite不存在
        /// </summary>
        /// <param name="appItem">app項目</param>
        /// <param name="resultCode">退出码</param>
        /// <param name="appSettingMsg">応答メッセージ</param>
        private void ApplyOccasion_IsEdgeOpenApp(Appliction appItem, int resultCode, ref List<string> appSettingMsg)
        {
            if (resultCode == (int)ErrorCode.NOERR || appItem == null)
            {
                return;
            }
            // Edge-open items map USUAL (-1) to preseterrmsg_content and every other nonzero code
            // to failedmsg.
            if (ApplicationAction.IsEdgeOpenApp(appItem.itemid))
            {
                // 121_Ware アプリの描画初期化ができません。 再実行してください。
                if (resultCode == (int)ErrorCode.USUAL)
                {
                    appSettingMsg.Add(appItem.ApplictionData.SetDatas.preseterrmsg_content);
                }
                else
                {
                    appSettingMsg.Add(appItem.ApplictionData.SetDatas.failedmsg);
                }
            }
        }

        /// <summary>
        /// 4.else,除了1,2,3,8,13,14,121_Ware,AI_Setting,LAVIEUnite
        /// </summary>
        /// <param name="appItem">app項目</param>
        /// <param name="resultCode">退出码</param>
        /// <param name="appSettingMsg">応答メッセージ</param>
        private void ApplyOccasion_else(Appliction appItem, int resultCode, ref List<string> appSettingMsg)
        {
            if (resultCode == (int)ErrorCode.NOERR || appItem == null)
            {
                return;
            }
            // These ids get their messages in ApplyOccasion_APNAVI_IBCONNECT_LAVIEVOICE or
            // ApplyOccasion_APINST, so they are skipped here.
            if (appItem.itemid == 1 || appItem.itemid == 2 || appItem.itemid == 8 || appItem.itemid == 3 || appItem.itemid == 13 || appItem.itemid == 14)
            {
                return;
            }
            if (ApplicationAction.IsEdgeOpenApp(appItem.itemid))
            {
                return;
            }
            // Every remaining failed item gets its failedmsg, whatever the nonzero code.
            appSettingMsg.Add(appItem.ApplictionData.SetDatas.failedmsg);
        }

        /// <summary>
        /// 内存id与RCD,Ware等制箱的相应id是否存在冲突
        /// </summary>
        protected bool _appsInBeingProcessed;

        /// <summary>
        /// 登陆成功拼接字符串
        /// </summary>
        protected string _SettingMsg = "";

        /// <summary>
        /// Cache for GetAllUserFilePath; empty means not yet computed.
        /// </summary>
        protected string _allUserFilePath = "";

        /// <summary>
        /// Cache for GetUserCustomFilePath. Once it is non-empty, the file check and first-sign-in
        /// detection are not repeated.
        /// </summary>
        protected string _userCustomFilePath = "";

        /// <summary>
        /// OOBE内容具体label value赋值
        /// </summary>
        public class CheckBoxInfo
        {
            /// <summary>
            /// Text of the matched entry's LABEL child element.
            /// </summary>
            public string label;
            /// <summary>
            /// Text of the VALUE child element. GetRcdSettingMode compares it case-insensitively
            /// with true and false.
            /// </summary>
            public string value;
        }
    }
}
