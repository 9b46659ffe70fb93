/*
 * Turns print task events from the Prism event aggregator into three bindable values for a
 * progress view: whether a print task is underway, whether pages are being printed, and a
 * page-count message. Nothing updates until Subscribe is called. Events arrive on the UI thread,
 * and each one sets the values according to its state. Unsubscribe stops updates and lets a later
 * Subscribe register again.
 */
using Prism.Mvvm;

namespace QuataTix.ViewModels.Print
{
    using System.Globalization;
    using QuataTix.Events.Print;
    using Prism.Events;

    /// <summary>
    /// Provides data and services to show the progress of the print.
    /// </summary>
    public sealed class PrintProgressViewViewModel : BindableBase, IPrintProgressViewViewModel
    {
        private readonly PrintTaskEvent _printTaskEvent;
        private SubscriptionToken _subscriptionToken;
        private bool _isPrinting;
        private string _progressMessage;
        private bool _inTask;

        /// <summary>
        /// Initializes a new instance of the PrintProgressViewViewModel class.
        /// </summary>
        public PrintProgressViewViewModel(IEventAggregator eventAggregator)
        {
            this._printTaskEvent = eventAggregator.GetEvent<PrintTaskEvent>();
        }

        /// <inheritdoc />
        public void Subscribe()
        {
            // A held token means the handler is already registered, so repeated calls do not
            // register it twice.
            if (this._subscriptionToken != null)
            {
                return;
            }

            this._subscriptionToken = this._printTaskEvent.Subscribe(this.OnEvent, ThreadOption.UIThread);
        }

        private void OnEvent(PrintTaskEventPayload payload)
        {
            switch (payload.State)
            {
                case PrintTaskState.Previewing:
                    {
                        // Previewing leaves ProgressMessage as it was and marks the task as
                        // running but not printing.
                        this.IsPrinting = false;
                        this.InTask = true;
                        break;
                    }
                case PrintTaskState.Printing:
                    {
                        // Example: ProgressCount 3 and TotalPageCount 10 give "3 / 10", formatted
                        // with the current UI culture.
                        this.ProgressMessage = string.Format(System.Globalization.CultureInfo.CurrentUICulture, "{0} / {1}", payload.ProgressCount, payload.TotalPageCount);
                        this.IsPrinting = true;
                        this.InTask = true;
                        break;
                    }
                case PrintTaskState.Completed:
                case PrintTaskState.Exception:
                // Completed, Exception and any unlisted state all reset the view to idle with an
                // empty message.
                default:
                    {
                        this.IsPrinting = false;
                        this.ProgressMessage = string.Empty;
                        this.InTask = false;
                        break;
                    }
            }
        }

        /// <inheritdoc />
        public void Unsubscribe()
        {
            if (this._subscriptionToken != null)
            {
                // The token is disposed and cleared, so a later Subscribe registers again instead
                // of returning early.
                this._subscriptionToken.Dispose();
                this._subscriptionToken = null;
            }
        }

        /// <inheritdoc />
        public bool InTask
        {
            get
            {
                return this._inTask;
            }

            private set
            {
                this.SetProperty(ref this._inTask, value);
            }
        }

        /// <inheritdoc />
        public bool IsPrinting
        {
            get
            {
                return this._isPrinting;
            }

            private set
            {
                this.SetProperty(ref this._isPrinting, value);
            }
        }

        /// <inheritdoc />
        public string ProgressMessage
        {
            get
            {
                return this._progressMessage;
            }

            private set
            {
                this.SetProperty(ref this._progressMessage, value);
            }
        }
    }
}
