/*
 * Wraps server reachability failures in one exception type that keeps an HRESULT.
 */
using System;
using DravoNia.Foundation;

namespace QuataTix.Exceptions
{
    /// <summary>
    /// HTTP でのサーバー通信で、認証の失敗やタイムアウト、サーバー接続の不可など、
    /// サーバーに到達できなかったといった事由により発生した場合の例外です。
    /// </summary>
    public sealed class HttpAccessException : Exception
    {
        public HttpAccessException(string message)
            : base(message)
        {
            // Without an explicit code, HResult becomes HResults.E_FAIL.
            HResult = HResults.E_FAIL;
        }

        public HttpAccessException(int hr, string message)
            : base(message)
        {
            HResult = hr;
        }

        /// <summary>
        /// Copies only HResult and Message from the given exception; its type, inner exception and
        /// stack trace are not kept.
        /// </summary>
        public static HttpAccessException Introduce(Exception exception)
        {
            return new HttpAccessException(exception.HResult, exception.Message);
        }
    }
}
