/*
 * Provides a language setting dialog with three language options, presented through a
 * CollectionViewSource view, with the first option current and a change marked as pending. The
 * apply and cancel commands and the process state are never assigned and stay null.
 */
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.ViewModels;
using Prism.Mvvm;
using Windows.UI.Xaml.Data;

namespace QuataTix.DesignViewModels
{
    public sealed class LanguageSettingDialogDesignViewModel : BindableBase, ILanguageSettingDialogViewModel
    {
        public LanguageSettingDialogDesignViewModel()
        {
            IsLanguageOptionChangePending = true;
            var options = new[]
            {
                new TextValuePair<int> {Text = "OSの設定に従う", Value = 0},
                new TextValuePair<int> {Text = "日本語",         Value = 1},
                new TextValuePair<int> {Text = "英語",         Value = 2},
            };
            // Wrapping the array in a CollectionViewSource gives an ICollectionView with a
            // current-item cursor. MoveCurrentToPosition(0) then makes the option with Value 0 the
            // current item, which a synchronized selector would show as selected.
            var source = new CollectionViewSource {Source = options};
            LanguageOptionsList = source.View;
            LanguageOptionsList.MoveCurrentToPosition(0);
        }

        public ICommand ApplyCommand{ get; }
        public ICommand CancelCommand{ get; }

        public IProcessState ProcessState { get; }

        public bool IsLanguageOptionChangePending { get; }
        public ICollectionView LanguageOptionsList { get; }
    }
}
