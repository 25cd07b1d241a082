using System.Windows;

namespace BookMarkSync
{
    /// <summary>
    /// The hint window that asks to close Edge; MainWindowPresenter drives it.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
