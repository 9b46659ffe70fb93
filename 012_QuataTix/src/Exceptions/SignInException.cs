/*
 * Signals a failed sign-in using only the standard exception constructors, with no extra state.
 */
using System;

namespace QuataTix.Exceptions
{
    /// <summary>
    /// 認証トークンの取得に失敗したなど、サインオンに失敗した場合の例外です。認証情報が誤っていたなどのケースも含みます。
    /// </summary>
    public sealed class SignInException : Exception
    {
        public SignInException()
            : base()
        {
        }

        public SignInException(string message)
            : base(message)
        {
        }

        public SignInException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
