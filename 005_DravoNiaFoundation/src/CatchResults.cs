namespace DravoNia.Foundation
{
    /// <summary>
    /// <see cref="CatchResult{TResult}"/> の生成メソッドを表します。
    /// </summary>
    public static class CatchResults
    {
        /// <summary>
        /// 例外をキャッチしなかったことを返す <see cref="CatchResult{TSource}"/> オブジェクトを生成します。
        /// </summary>
        public static CatchResult<TResult> NotHandled<TResult>()
        {
            // Relief is default(TResult) here, so callers must check IsHandled before using it.
            return new CatchResult<TResult>(false, default(TResult));
        }

        /// <summary>
        /// 例外をキャッチしたこと、
        /// および例外から救済するために別の値を返却することを表す <see cref="CatchResult{TSource}"/> オブジェクトを生成します。
        /// </summary>
        /// <param name="relief">戻り値に返却する救済データを入力します。</param>
        public static CatchResult<TResult> Return<TResult>(TResult relief)
        {
            // The relief value is stored as given, including null, and the result is always marked
            // handled.
            return new CatchResult<TResult>(true, relief);
        }
    }
}
