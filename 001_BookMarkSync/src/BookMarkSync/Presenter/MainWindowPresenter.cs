/*
 * Keeps the main window open while a process found by FindFirstSettingHelper is running, and
 * closes it once that process is gone. The constructor sets the view model's closing command,
 * which stops polling and shuts down the application. GetMsgWindow passes the view to the helper's
 * SetParent and starts a dispatcher timer. Each tick asks the helper for the process and remembers
 * the first process id it sees. The timer and the view are shut down when no process is found or
 * the id changes.
 */
using System;
using BookMarkSync.Helper;
using UWPHelper;
using GalaSoft.MvvmLight.Command;
using BookMarkSync.PresenterFramework;
using BookMarkSync.ViewModel;
using System.Windows;
using System.Windows.Threading;

namespace BookMarkSync.Presenter
{
    public class MainWindowPresenter
        : PresenterBase<MainWindow, MainWindowViewModel>
    {
        private DispatcherTimer _checkFirstSettingTimer;
        /// <summary>
        /// Zero means no process id has been recorded yet; the first tick that finds a process
        /// stores its id here.
        /// </summary>
        private int _lastProcessId;

        public bool IsFirstSettingClosed { set; get; } = false;
        public bool IsSettingOk { private set; get; } = true;

        public MainWindowPresenter(MainWindow view, MainWindowViewModel viewModel)
            : base(view, viewModel)
        {
            this.ViewModel.WindowClosingCommand
                = new RelayCommand(WindowClosing);
        }

        private void WindowClosing()
        {
            LogFile.WriteLog("WindowClosing", nameof(WindowClosing));
            
            // Stopping the timer first means no further tick can run during application shutdown.
            _checkFirstSettingTimer?.Stop();
            Application.Current?.Shutdown();
        }

        public void GetMsgWindow()
        {
            LogFile.WriteLog(nameof(GetMsgWindow), nameof(GetMsgWindow));
            // Set before the helper takes the window, so a later exit reports NOTDONE unless reset.
            Environment.ExitCode = (int)ExitCode.NOTDONE;
            FindFirstSettingHelper.Instance
                .SetParent(this.View);
            CheckFirstSetting();
        }

        private void CheckFirstSetting()
        {
            LogFile.WriteLog(nameof(CheckFirstSetting), nameof(CheckFirstSetting));
            // Repeated calls reuse the running timer instead of starting a second one. StopTimer
            // clears the field, so a later call starts a new timer.
            if (_checkFirstSettingTimer == null)
            {
                _checkFirstSettingTimer = new DispatcherTimer();
                _checkFirstSettingTimer.Tick
                    += _checkFirstSettingTimer_Tick;
                _checkFirstSettingTimer.Interval =
                    TimeSpan.FromSeconds(Constant.CHECK_FIRSTSETTING_INTERVAL_TIME);
                _checkFirstSettingTimer.Start();
            }
        }

        private void _checkFirstSettingTimer_Tick(object sender, EventArgs e)
        {
            var p = FindFirstSettingHelper.Instance
                .FindProcess();
            if (p == null)
            {
                StopTimer();
                return;
            }

            // For example, if the first tick finds id 4120, it stores 4120 and polling continues.
            // A later tick that finds 5000 stops the timer and closes the window.
            if (_lastProcessId == 0)
            {
                _lastProcessId = p.Id;
            }

            if (p.Id != _lastProcessId)
            {
                StopTimer();
                return;
            }
        }

        private void StopTimer()
        {
            _checkFirstSettingTimer?.Stop();
            // Clearing the field lets CheckFirstSetting create a new timer on its next call.
            _checkFirstSettingTimer = null;
            LogFile.WriteLog("Close.", nameof(StopTimer));
            View.Close();
        }
    }
}
