/*
 * A text-input dialog view model that holds a title, a message and the editable text, with submit
 * and cancel commands. ShowDialogAsync hands the base dialog an action that loads the options for
 * one showing, and returns the base's Task<bool>. Callers read Text once that task completes.
 */
using System.Threading.Tasks;
using DravoNia.Foundation;
using System.Windows.Input;
using DravoNia.UI;
using Microsoft.Practices.Prism.Mvvm;

namespace QuataTix.Logic.ViewModels.Controls
{
    public sealed class QueryTextDialogViewModel : DialogSource, IQueryTextDialogViewModel
    {
        private string _title;
        private string _text;
        private string _message;
        private string _initialText;
        private bool _shouldChanged;
        private bool _forRemoteFileName;
        private int _maxLength;

        /// <summary>
        /// Both commands are built over the same ProcessState instance, so they share one
        /// processing status. ShowProgressState is a separate instance that neither command uses.
        /// </summary>
        public QueryTextDialogViewModel(ISafeCommandFactory safeCommandFactory, string message = null, string title = null)
        {
            Message = message;
            Title = title;
            ShowProgressState = new ProcessState();
            var processState = new ProcessState();
            CancelCommand = safeCommandFactory.FromSyncHandler(processState, Cancel);
            SubmitCommand = safeCommandFactory.FromSyncHandler(processState, Submit);
        }

        public ICommand SubmitCommand { get; }

        public ICommand CancelCommand { get; }

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        /// <summary>
        /// This setter and the InitialText, ForRemoteFileName and MaxLength setters are private, so
        /// callers can set these options only through ShowDialogAsync.
        /// </summary>
        public bool ShouldChanged
        {
            get { return _shouldChanged; }
            private set { SetProperty(ref _shouldChanged, value); }
        }

        public string InitialText
        {
            get { return _initialText; }
            private set { SetProperty(ref _initialText, value); }
        }

        public bool ForRemoteFileName
        {
            get { return _forRemoteFileName; }
            private set { SetProperty(ref _forRemoteFileName, value); }
        }

        public int MaxLength
        {
            get { return _maxLength; }
            private set { SetProperty(ref _maxLength, value); }
        }

        public IProcessState ShowProgressState { get; }

        public string Text
        {
            get { return _text; }
            set { SetProperty(ref _text, value); }
        }

        /// <summary>
        /// Text starts as a copy of initialText, while InitialText keeps the starting value
        /// unchanged as the user edits Text. All five values are assigned inside the action passed
        /// to the base ShowDialogAsync, not before the call.
        /// </summary>
        public Task<bool> ShowDialogAsync(string initialText, bool shouldChanged, bool forRemoteFileName, int maxLength)
        {
            return ShowDialogAsync(() =>
            {
                ShouldChanged = shouldChanged;
                InitialText = initialText;
                Text = initialText;
                MaxLength = maxLength;
                ForRemoteFileName = forRemoteFileName;
            });
        }
    }
}
