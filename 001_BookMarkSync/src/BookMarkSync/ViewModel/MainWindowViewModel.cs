/*
 * View model exposing the window-closing command, which MainWindowPresenter assigns in its
 * constructor.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace BookMarkSync.ViewModel
{
    public class MainWindowViewModel : ViewModelBase
    {
        #region Relaycommand
        public RelayCommand WindowClosingCommand { get; set; }
        #endregion

        public MainWindowViewModel()
        {
        }
    }
}
