/*
 * Pairs a caught-or-not flag with a relief value to return instead; both are fixed by the internal
 * constructor and never change afterwards.
 */
namespace DravoNia.Foundation
{
    /// <summary>
    /// Catch時のフィルタおよび救済データを表す結果です。
    /// </summary>
    public sealed class CatchResult<TResult>
    {
        readonly bool _isHandled;
        /// <summary>
        /// Left at default(TResult) by CatchResults.NotHandled, so read it only when IsHandled is
        /// true.
        /// </summary>
        readonly TResult _relief;

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        internal CatchResult(bool isHandled, TResult relief)
        {
            _isHandled = isHandled;
            _relief = relief;
        }

        /// <summary>
        /// キャッチ例外であるかどうかを示す値を取得します。
        /// </summary>
        public bool IsHandled { get { return _isHandled; } }

        /// <summary>
        /// 救済データを取得します。
        /// </summary>
        public TResult Relief { get { return _relief; } }
    }
}
