/*
 * Defines the exception that blocks renaming a note stored in a newer format. Whichever
 * constructor is used, MessageId returns the same fixed resource key, independent of the message
 * text.
 */
using System;
using DravoNia.UI;

namespace QuataTix.Exceptions
{
    /// <summary>
    /// より新しい形式のノートをリネームしようとしたときに発生する例外です。
    /// リネームした場合に古い形式への上書きが発生し、ノートの形式が変換されるのを防止します。
    /// </summary>
    public class CannotRenameNoteWithNewerFormatException : Exception, IMessageResourceIdResolver
    {
        public CannotRenameNoteWithNewerFormatException()
            : base()
        {
        }

        public CannotRenameNoteWithNewerFormatException(string message)
            : base(message)
        {
        }

        public CannotRenameNoteWithNewerFormatException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public string MessageId => "Code_CannotRenameNoteBecauseFormatNewer";
    }
}
