/*
 * Drives a dialog that asks the user for a line of text. The constructor builds Submit and Cancel
 * commands over the inherited dialog actions, and ShowDialogAsync sets the per-show options before
 * handing over to the inherited ShowDialogAsync, whose bool result it returns. Title and Message
 * can be changed at any time, while ShouldChanged, InitialText, ForRemoteFileName and MaxLength
 * are set only by ShowDialogAsync.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;

namespace QuataTix.ViewModels.Controls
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

        public QueryTextDialogViewModel(ISafeCommandFactory safeCommandFactory, string message = null, string title = null)
        {
            Message = message;
            Title = title;

            ShowProgressState = new ProcessState();
            // Both commands take this one ProcessState, so their running status is shared;
            // ShowProgressState is a separate instance.
            var fileNameCheckState = new ProcessState();
            CancelCommand = safeCommandFactory.FromSyncHandler(fileNameCheckState, Cancel);
            SubmitCommand = safeCommandFactory.FromSyncHandler(fileNameCheckState, Submit);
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
        /// Each call resets all four options, so values from an earlier show do not carry over;
        /// omitted arguments take the defaults declared here.
        /// </summary>
        public Task<bool> ShowDialogAsync(string initialText = "", bool shouldChanged = true, bool forRemoteFileName = false, int maxLength = 0)
        {
            return ShowDialogAsync(
                    () =>
                    {
                        ShouldChanged = shouldChanged;
                        InitialText = initialText;
                        // Text and InitialText receive the same value, so Text equals InitialText
                        // until the user edits it, and InitialText keeps the starting value
                        // afterward.
                        Text = initialText;
                        MaxLength = maxLength;
                        ForRemoteFileName = forRemoteFileName;
                    }
                );
        }
    }
}
