/*
 * Contract the locator uses to set up, tear down and expose presenter views.
 */
using System.Windows;

namespace BookMarkSync.PresenterFramework
{
    public interface IPresenter
    {
        void Initialize();
        void CleanUp();
        FrameworkElement GetView();
    }
}
