/*
 * Gives the quick-login confirm dialog a fixed title and message from the constructor; the submit
 * and cancel commands are never assigned and stay null, and both texts can change only inside this
 * class.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.ViewModels;
using QuataTix.ViewModels.Controls;
using QuataTix.ViewModels.DataExchange;
using System.Windows.Input;
using Windows.UI;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class QuickLoginConfirmDialogDesignViewModel : IQuickLoginConfirmDialogViewModel
    {
        public QuickLoginConfirmDialogDesignViewModel()
        {
            Title = "1年1組 あいうえお";
            Message = "間違いないですか？";
        }

        public ICommand SubmitCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public string Message { get; private set; }
        public string Title { get; private set; }
    }
}
