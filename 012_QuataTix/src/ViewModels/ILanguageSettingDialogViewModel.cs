/*
 * Language dialog state: a collection view of options, a pending-change flag, cancel and apply
 * commands, and a process state.
 */
using System.Windows.Input;
using Windows.UI.Xaml.Data;
using DravoNia.Foundation;
using DravoNia.UI;

namespace QuataTix.ViewModels
{
    public interface ILanguageSettingDialogViewModel
    {
        ICollectionView LanguageOptionsList { get; }
        bool IsLanguageOptionChangePending { get; }
        ICommand CancelCommand { get; }
        ICommand ApplyCommand { get; }
        IProcessState ProcessState { get; }
    }
}
