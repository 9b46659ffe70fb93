/*
 * Disposable dialog with a view model, settable XAML Transitions and a ShowAsync returning
 * IAsyncAction.
 */
using System;
using Windows.Foundation;
using Windows.UI.Xaml.Media.Animation;

namespace DravoNia.UI
{
    public interface IUserDialog : IDisposable
    {
        IUserDialogViewModel ViewModel { get; }
        TransitionCollection Transitions { get; set; }

        IAsyncAction ShowAsync();
    }
}
