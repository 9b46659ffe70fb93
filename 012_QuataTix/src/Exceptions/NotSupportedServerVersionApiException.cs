/*
 * Signals that the server's API version is below the minimum this app supports; it offers the
 * three standard exception constructors and adds no state.
 */
using System;

namespace QuataTix.Exceptions
{
    /// <summary>
    /// サーバー側のバージョンが本アプリケーションがサポートしているバージョンを下回っているため、最低サポートしているバージョンの API での通信に失敗した場合の例外です。
    /// この場合はサーバー側の最新化の必要があります。
    /// </summary>
    public sealed class NotSupportedServerVersionApiException : Exception
    {
        public NotSupportedServerVersionApiException()
            : base()
        {
        }

        public NotSupportedServerVersionApiException(string message)
            : base(message)
        {
        }

        public NotSupportedServerVersionApiException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
