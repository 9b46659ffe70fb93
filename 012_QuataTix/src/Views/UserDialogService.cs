/*
 * Turns a view token into a dialog: the resolver delegate gives a type, which is created through
 * its parameterless constructor and placed as the child of a new Popup. ShowAsync sizes the view
 * to the window and gives the view model in its DataContext a CloseDialog action. It then opens
 * the popup and completes only when the popup's Closed event fires, whether that comes from this
 * action or from Dispose.
 */
using System;
using System.Threading.Tasks;
using DravoNia.UI;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media.Animation;

namespace QuataTix.Views
{
    /// <summary>
    /// Shows the dialog view of a token (the type that the resolver App hands in names) in a popup
    /// over the window, until its view model closes it or the dialog is disposed.
    /// </summary>
    public sealed class UserDialogService : IUserDialogService
    {
        readonly Func<string, Type> _dialogTypeResolver;

        public UserDialogService(Func<string, Type> dialogTypeResolver)
        {
            _dialogTypeResolver = dialogTypeResolver;
        }

        public IUserDialog CreateDialog(string viewToken)
        {
            // The resolved type needs a public parameterless constructor and must be a
            // FrameworkElement, or the cast throws.
            var view = (FrameworkElement)Activator.CreateInstance(_dialogTypeResolver(viewToken));
            return new UserDialog(view);
        }

        sealed class UserDialog : IUserDialog
        {
            readonly FrameworkElement _view;
            readonly Popup _popup;

            public UserDialog(FrameworkElement view)
            {
                _view = view;
                _popup = new Popup { Child = view };
            }

            public IUserDialogViewModel ViewModel
            {
                get { return _view.DataContext as IUserDialogViewModel; }
            }

            public TransitionCollection Transitions
            {
                get { return _popup.ChildTransitions; }
                set { _popup.ChildTransitions = value; }
            }

            public IAsyncAction ShowAsync()
            {
                return ShowCoreAsync().AsAsyncAction();
            }

            async Task ShowCoreAsync()
            {
                var closed = new TaskCompletionSource<object>();
                // The handler is attached before the popup opens, so a close that comes as early
                // as OnOpened still ends the wait below.
                _popup.Closed += (sender, e) => closed.TrySetResult(null);

                var bounds = Window.Current.Bounds;
                _view.Width = bounds.Width;
                _view.Height = bounds.Height;

                // This is read once, so OnOpened and OnClosed reach the same view model. With no
                // IUserDialogViewModel as DataContext, only Dispose closes the popup.
                var viewModel = ViewModel;
                if (viewModel != null)
                {
                    viewModel.CloseDialog = () => _popup.IsOpen = false;
                }
                _popup.IsOpen = true;
                viewModel?.OnOpened();

                await closed.Task;
                viewModel?.OnClosed();
            }

            public void Dispose()
            {
                _popup.IsOpen = false;
            }
        }
    }
}
