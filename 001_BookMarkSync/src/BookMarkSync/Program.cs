using System;
using System.Windows;
using BookMarkSync.Helper;
using BookMarkSync.Presenter;
using BookMarkSync.PresenterFramework;
using BookMarkSync.ViewModel;

namespace BookMarkSync
{
    public class Program
    {
        /// <summary>
        /// With Edge open only the hint window is shown; otherwise the preset bookmarks are merged
        /// into Edge's. No WPF type is named here, so the sync also runs where WPF does not.
        /// </summary>
        [STAThread]
        public static int Main()
        {
            if (FindNewMsEdgeHelper.Instance.IsEdgeOpened())
            {
                ShowHint();
                return Environment.ExitCode;
            }
            return (int)(BookmarkSyncHelper.Sync().Result ? ExitCode.SUCCESS : ExitCode.ERROR);
        }

        /// <summary>
        /// Runs the hint window until it closes. GetMsgWindow sets the exit code to NOTDONE.
        /// </summary>
        private static void ShowHint()
        {
            Application app = new Application();
            MainWindow window = new MainWindow();
            MainWindowPresenter presenter = new MainWindowPresenter(window, new MainWindowViewModel());
            PresenterLocator.Register(nameof(MainWindowPresenter), presenter);
            presenter.GetMsgWindow();
            app.Run(window);
            PresenterLocator.Unregister(nameof(MainWindowPresenter));
        }
    }
}
