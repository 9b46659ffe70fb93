/*
 * Turns print task events from Prism's event aggregator into three bindable properties for a print
 * progress view. The constructor only looks up the event. Updates begin after Subscribe and stop
 * after Unsubscribe. Each event sets InTask, IsPrinting and ProgressMessage by task state, and
 * Prism delivers it on the UI thread so bindings see the changes there.
 */
using System;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using QuataTix.Logic.Events.Print;

namespace QuataTix.Logic.ViewModels.Print
{
    /// <summary>
    /// 印刷進捗表示ビューのビューモデルクラス。
    /// </summary>
    public sealed class PrintProgressViewViewModel : BindableBase, IPrintProgressViewViewModel
    {
        private readonly PrintTaskEvent _printTaskEvent;
        private SubscriptionToken _subscriptionToken;
        private bool _isPrinting;
        private string _progressMessage;
        private bool _inTask = false;

        /// <summary>
        /// 印刷進捗表示ビューのビューモデルクラスの新しいインスタンスを生成します。
        /// </summary>
        /// <param name="eventAggregator">イベント集約。</param>
        public PrintProgressViewViewModel(IEventAggregator eventAggregator)
        {
            _printTaskEvent = eventAggregator.GetEvent<PrintTaskEvent>();
        }

        /// <summary>
        /// イベント通知を購読開始します。
        /// </summary>
        public void Subscribe()
        {
            // Calling Subscribe again replaces the stored token, so Unsubscribe disposes only the
            // latest subscription.
            _subscriptionToken = _printTaskEvent.Subscribe(OnEvent, ThreadOption.UIThread);
        }

        /// <summary>
        /// イベント通知受信時の処理を行います。
        /// </summary>
        /// <param name="payload">ペイロード。</param>
        private void OnEvent(PrintTaskEventPayload payload)
        {
            switch (payload.State)
            {
                // Previewing leaves ProgressMessage as it was, so the last progress text can
                // remain.
                case PrintTaskState.Previewing:
                    this.IsPrinting = false;
                    this.InTask = true;
                    break;
                case PrintTaskState.Printing:
                    // With ProgressCount 3 and TotalPageCount 10 the message becomes "3 / 10".
                    this.ProgressMessage = string.Format(System.Globalization.CultureInfo.CurrentUICulture, "{0} / {1}", payload.ProgressCount, payload.TotalPageCount);
                    this.IsPrinting = true;
                    this.InTask = true;
                    break;
                // Any other state clears all three properties, so the view shows no task.
                default:
                    this.IsPrinting = false;
                    this.ProgressMessage = string.Empty;
                    this.InTask = false;
                    break;
            }
        }

        /// <summary>
        /// イベント通知の購読を終了します。
        /// </summary>
        public void Unsubscribe()
        {
            // The null check lets Unsubscribe run before Subscribe or more than once without
            // effect.
            if (_subscriptionToken != null)
            {
                _subscriptionToken.Dispose();
                _subscriptionToken = null;
            }
        }

        /// <summary>
        /// タスクが進行中かどうかを表す値を取得します。
        /// </summary>
        public bool InTask
        {
            get { return _inTask; }
            // SetProperty raises PropertyChanged only when the new value differs from the stored
            // one.
            private set { SetProperty(ref _inTask, value); }
        }

        /// <summary>
        /// 印刷中かどうかを表す値を取得します。
        /// </summary>
        public bool IsPrinting
        {
            get { return _isPrinting; }
            private set { SetProperty(ref _isPrinting, value); }
        }

        /// <summary>
        /// 進行状況を表すメッセージを取得します。
        /// </summary>
        public string ProgressMessage
        {
            get { return _progressMessage; }
            private set { SetProperty(ref _progressMessage, value); }
        }
    }
}
