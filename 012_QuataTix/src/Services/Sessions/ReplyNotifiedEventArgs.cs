using System;
using Windows.UI.Xaml.Data;
using QuataTix.Models.Documents;

namespace QuataTix.Services.Sessions
{
    /// <summary>
    /// Payload for a reply notification; all three values are fixed at construction and the class
    /// exposes no setters, so a listener always sees the values the raiser passed.
    /// </summary>
    public class ReplyNotifiedEventArgs : EventArgs
    {
        #region ReplyNotifiedEventArgs constructor

        /// <summary>
        /// Initialize a new instance of the <see cref="ReplyNotifiedEventArgs"/> class.
        /// </summary>
        /// <param name="document">The replied <see cref="Document"/>.</param>
        /// <param name="attachment">The replied <see cref="DocumentAttachment"/>.</param>
        /// <param name="publisher">The publisher identifier.</param>
        public ReplyNotifiedEventArgs(Document document, DocumentAttachment attachment, long publisher)
        {
            this.Document = document;
            this.Attachment = attachment;
            this.Publisher = publisher;
        }

        #endregion

        #region ReplyNotifiedEventArgs public members

        /// <summary>
        /// Stored exactly as passed to the constructor, which does not check for null.
        /// </summary>
        public Document Document { get; }

        public DocumentAttachment Attachment { get; }

        public long Publisher { get; }

        #endregion
    }
}
