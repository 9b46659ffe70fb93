/*
 * Signals that the server ended the session, and records whether that sign-out came from
 * impersonation.
 */
using System;

namespace QuataTix.Exceptions
{
    /// <summary>
    /// 通信先サーバーでのサインオフが発生した場合の例外です。
    /// </summary>
    public sealed class SignedOutException : Exception
    {
        /// <summary>
        /// Every constructor takes the FromImpersonation flag and there is no parameterless one, so
        /// the flag can never be omitted.
        /// </summary>
        public SignedOutException(bool fromImpersonation)
        {
            FromImpersonation = fromImpersonation;
        }

        public SignedOutException(bool fromImpersonation, string message)
            : base(message)
        {
            FromImpersonation = fromImpersonation;
        }

        public SignedOutException(bool fromImpersonation, string message, Exception inner)
            : base(message, inner)
        {
            FromImpersonation = fromImpersonation;
        }

        public bool FromImpersonation { get; }
    }
}
