/*
 * Defines the exception for an incompatible note format. Whichever constructor is used, MessageId
 * returns the same fixed resource key.
 */
using System;
using DravoNia.UI;

namespace QuataTix.Exceptions
{
    /// <summary>
    /// 互換性のない形式のノートが検出された場合に発生する例外です。
    /// </summary>
    public class IncompatibleNoteFormatException : Exception, IMessageResourceIdResolver
    {
        public IncompatibleNoteFormatException()
            : base()
        {
        }

        public IncompatibleNoteFormatException(string message)
            : base(message)
        {
        }

        public IncompatibleNoteFormatException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public string MessageId => "Code_IncompatibleNoteFormat";
    }
}
