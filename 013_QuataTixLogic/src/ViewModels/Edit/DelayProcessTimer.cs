/*
 * Runs a stored action on a DispatcherTimer once the given interval has passed after Start. Start
 * returns early while the timer is already running. The tick handler never stops the timer, so the
 * action runs again on every interval until Stop is called.
 */
using System;
using Windows.UI.Xaml;

namespace QuataTix.Logic.ViewModels.Edit
{
    /// <summary>遅延処理用タイマーです。</summary>
    public sealed partial class DelayProcessTimer : IDisposable
    {
        /// <summary>遅延処理内容。</summary>
        private Action _process;
        /// <summary>遅延処理用タイマー。</summary>
        private readonly DispatcherTimer _timer;

        /// <summary>コンストラクター。</summary>
        /// <param name="interval">実行までの間隔。</param>
        /// <param name="process">遅延処理内容を指定します。</param>
        public DelayProcessTimer(TimeSpan interval, Action process)
        {
            _process = process;
            _timer = new DispatcherTimer { Interval = interval };
            // The handler is attached once here. Start and Stop only switch the timer on and off,
            // so the same instance can be started again after Stop.
            _timer.Tick += _timer_Tick;
        }

        /// <summary>遅延処理を開始します。</summary>
        public void Start()
        {
            if (_timer.IsEnabled)
            {
                return;
            }
            _timer.Start();
        }

        /// <summary>遅延処理を終了します。</summary>
        public void Stop()
        {
            _timer.Stop();
        }

        /// <summary>タイマーイベントハンドラです。</summary>
        /// <param name="sender">送信元。</param>
        /// <param name="e">イベントデータ。</param>
        private void _timer_Tick(object sender, object e)
        {
            // Skips the action if the timer is no longer enabled when the tick is handled, for
            // example after Stop.
            if (!_timer.IsEnabled)
            {
                return;
            }
            // 継続していない場合はなにもしない
            if (_process == null)
            {
                return;
            }

            _process();
        }
    }
}
