/*
 * Base for presenters that hold a typed view and view model. Initialize makes the view model the
 * view's DataContext, and CleanUp undoes this and releases both objects.
 */
using System.Windows;
using GalaSoft.MvvmLight;

namespace BookMarkSync.PresenterFramework
{
    public abstract class PresenterBase <TView, TViewModel> : IPresenter
        where TView : FrameworkElement
        where TViewModel : ViewModelBase
    {
        public PresenterBase()
        {
        }

        public PresenterBase(FrameworkElement view, ViewModelBase viewModel)
        {
            // The as casts give null on a type mismatch, so Initialize would then throw on the
            // null View.
            View = view as TView;
            ViewModel = viewModel as TViewModel;
        }

        public virtual TView View { get; private set; }
        public virtual TViewModel ViewModel { private set; get; }

        public virtual void Initialize()
        {
            View.DataContext = ViewModel;
        }

        public virtual void CleanUp()
        {
            if(ViewModel != null)
            {
                ViewModel.Cleanup();
                // Clearing the references makes a second CleanUp call do nothing.
                ViewModel = default(TViewModel);
            }

            if(View != null)
            {
                View.DataContext = null;
                View = default(TView);
            }
        }

        public FrameworkElement GetView()
        {
            return View;
        }
    }
}
