/*
 * Shows a notification for ten seconds by raising IsVisible and then lowering it, so a bound view
 * can appear and disappear with it. A ProcessState guard makes Show return at once while a display
 * is already running.
 */
namespace QuataTix.ViewModels
{
    using System.Threading.Tasks;
    using DravoNia.Foundation;
    using Prism.Mvvm;

    /// <summary>
    /// 競合通知を表します。
    /// </summary>
    public sealed class ConflictNotification : BindableBase
    {
        private readonly ProcessState _processState;
        private bool _isVisible;

        /// <summary>
        /// 新しいインスタンスを初期化します。
        /// </summary>
        public ConflictNotification()
        {
            this._processState = new ProcessState();
        }

        /// <summary>
        /// 競合通知の表示状態を取得または設定します。
        /// </summary>
        /// <value>競合通知の表示状態。</value>
        public bool IsVisible
        {
            get
            {
                return this._isVisible;
            }
            private set
            {
                SetProperty(ref this._isVisible, value);
            }
        }

        /// <summary>
        /// 通知を行います。
        /// </summary>
        public async void Show()
        {
            // A call made during the ten-second display is dropped, so a second call never extends
            // or restarts the timer.
            if (this._processState.IsProcessing) return;

            using (this._processState.BeginProcessing())
            {
                this.IsVisible = true;
                try
                {
                    // 10 * 1000 milliseconds is ten seconds; the finally block hides the
                    // notification even if the wait ends with an exception.
                    await Task.Delay(10 * 1000);
                }
                finally
                {
                    this.IsVisible = false;
                }
            }
        }
    }
}
