/*
 * Carries the data for a reply notification event: the document, its attachment and the
 * publisher's Id, each set once in the constructor and exposed read-only.
 */
using QuataTix.Logic.Models.Documents;
using System;

namespace QuataTix.Logic.Services.Sessions
{
    public class ReplyNotifiedEventArgs: EventArgs
    {
        public ReplyNotifiedEventArgs(Document document, DocumentAttachment attachment, long publisher)
        {
            this.Document = document;
            this.Attachment = attachment;
            this.Publisher = publisher;
        }

        public Document Document { get; }
        public DocumentAttachment Attachment { get; }
        public long Publisher { get; }
    }
}
