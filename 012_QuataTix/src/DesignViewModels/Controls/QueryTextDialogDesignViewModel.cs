/*
 * Fills a text query dialog with a fixed title, message and text, plus a fresh dialog event and
 * process state; the remaining members keep their defaults.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.ViewModels.Controls;
using QuataTix.ViewModels.DataExchange;
using Prism.Mvvm;
using System.Windows.Input;
using Windows.UI;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class QueryTextDialogDesignViewModel : IQueryTextDialogViewModel
    {
        public QueryTextDialogDesignViewModel()
        {
            DialogEvent = new DialogEvent();
            DialogState = new ProcessState();

            Title = "ここにタイトル";
            // The \r\n pair puts the message on two lines.
            Message = "ここに\r\nメッセージ";
            Text = "ここにテキスト";
        }

        public ICommand SubmitCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        public string Title { get; set; }
        public string Message { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// Never assigned: InitialText and ShowProgressState are null, ShouldChanged,
        /// ForRemoteFileName and IsEnabled are false, MaxLength is 0, and both commands are null.
        /// </summary>
        public string InitialText { get; private set; }
        public bool ShouldChanged { get; private set; }
        public bool ForRemoteFileName { get; private set; }
        public int MaxLength { get; private set; }
        public IProcessState ShowProgressState { get; private set; }

        public IDialogEvent DialogEvent { get; private set; }
        public ProcessState DialogState { get; private set; }
        public bool IsEnabled { get; private set; }
    }
}
