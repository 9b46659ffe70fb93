using System;

namespace QuataTix.Logic.Services.Remote
{
    /// <summary>
    /// 必要なリソースがサーバに存在しない場合を表現する例外です。
    /// </summary>
    public sealed class ServerResourceMissingException : Exception
    {
        #region Constructors

        /// <summary>
        /// <see cref="ServerResourceMissingException"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        public ServerResourceMissingException()
        {
        }

        /// <summary>
        /// <see cref="ServerResourceMissingException"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="message">例外の理由を示すメッセージ。</param>
        public ServerResourceMissingException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// <see cref="ServerResourceMissingException"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="message">例外の理由を示すメッセージ。</param>
        /// <param name="inner">内部例外。</param>
        public ServerResourceMissingException(string message, Exception inner)
            : base(message, inner)
        {
        }

        #endregion Constructors
    }
}
