/*
 * Teacher quick-login dialog: a teacher list with a reload command, an async impersonate command
 * taking the chosen UserTag, cancel, a nested confirmation dialog view model, process and progress
 * states, and an optional message.
 */
using System.Collections.Generic;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Cards.Metadata;

namespace QuataTix.ViewModels
{
    public interface ITeacherQuickLoginDialogViewModel
    {
        IProcessState ProcessState { get; }
        IProcessState ShowProgressState { get; }
        IEnumerable<UserTag> Teachers { get; }
        ICommand ReloadCommand { get; }
        IAsyncCommand<UserTag> ImpersonateCommand { get; }
        ICommand CancelCommand { get; }
        IQuickLoginConfirmDialogViewModel QuickLoginConfirmDialogViewModel { get; }
        bool HasMessage { get; }
        string Message { get; }
    }
}
