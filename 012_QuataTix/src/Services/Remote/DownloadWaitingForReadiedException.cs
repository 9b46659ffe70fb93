using System;

namespace QuataTix.Services.Remote
{
    /// <summary>
    /// ダウンロード待機が閾値を迎えた場合にスローされる例外です。
    /// </summary>
    public sealed class DownloadWaitingForReadiedException : Exception
    {
        /// <summary>
        /// <see cref="DownloadWaitingForReadiedException"/>クラスの
        /// インスタンスを初期化します。
        /// </summary>
        public DownloadWaitingForReadiedException()
        {
        }

        /// <summary>
        /// 例外の説明を指定して
        /// <see cref="DownloadWaitingForReadiedException"/>クラスの
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="message">例外説明。</param>
        public DownloadWaitingForReadiedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// 例外の説明と発生原因の内部例外を指定して
        /// <see cref="DownloadWaitingForReadiedException"/>クラスの
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="message">例外説明。</param>
        /// <param name="inner">内部例外。</param>
        public DownloadWaitingForReadiedException(
            string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
