/*
 * Implements ITeacherQuickLoginDialogViewModel with a fixed two-entry Teachers list and a message
 * flag and text. The list is built from UserTag values with ids 1 and 2 and a null third argument.
 * The process states, commands and confirm dialog view model are never assigned and remain null.
 */
using System.Collections.Generic;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Cards.Metadata;
using QuataTix.ViewModels;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class TeacherQuickLoginDialogDesignViewModel : ITeacherQuickLoginDialogViewModel
    {
        public TeacherQuickLoginDialogDesignViewModel()
        {
            // Teachers is filled once here and exposed as IEnumerable. ReloadCommand is null, so
            // nothing replaces the list afterward.
            Teachers = new List<UserTag>
            {
                new UserTag(1,"山田太郎", null),
                new UserTag(2,"山田次郎", null)
            };
            HasMessage = true;
            Message = "Message Here";
        }

        public IProcessState ProcessState { get; private set; }

        public IProcessState ShowProgressState { get; private set; }

        public IEnumerable<UserTag> Teachers { get; private set; }

        public ICommand ReloadCommand { get; private set; }

        public IAsyncCommand<UserTag> ImpersonateCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public IQuickLoginConfirmDialogViewModel QuickLoginConfirmDialogViewModel { get; private set; }

        public bool HasMessage { get; private set; }

        public string Message { get; private set; }
    }
}
