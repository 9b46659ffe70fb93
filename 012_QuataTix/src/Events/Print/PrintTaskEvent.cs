using Prism.Events;

namespace QuataTix.Events.Print
{
    /// <summary>
    /// 印刷タスクでのイベントのペイロードです
    /// </summary>
    public sealed class PrintTaskEventPayload
    {
        /// <summary>
        /// Immutable snapshot of print progress; a new payload is published for each change.
        /// </summary>
        private readonly PrintTaskState _state;
        private readonly int _totalPageCount;
        private readonly int _progressCount;

        /// <summary>
        /// コンストラクターです。
        /// </summary>
        /// <param name="state">印刷状態</param>
        /// <param name="totalPageCount">印刷ページ数</param>
        /// <param name="progressCount">印刷済みページ数</param>
        public PrintTaskEventPayload(PrintTaskState state, int totalPageCount, int progressCount)
        {
            _state = state;
            _totalPageCount = totalPageCount;
            _progressCount = progressCount;
        }

        /// <summary>
        /// 印刷状態
        /// </summary>
        public PrintTaskState State => _state;

        /// <summary>
        /// 印刷ページ数
        /// </summary>
        public int TotalPageCount => _totalPageCount;

        /// <summary>
        /// 印刷済みページ数
        /// </summary>
        public int ProgressCount => _progressCount;
    }

    /// <summary>
    /// 印刷タスクイベントです。
    /// </summary>
    public sealed class PrintTaskEvent : PubSubEvent<PrintTaskEventPayload>
    {
    }
}
