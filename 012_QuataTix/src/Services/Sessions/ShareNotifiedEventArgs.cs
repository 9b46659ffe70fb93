/*
 * Event data that hands a shared Document and its publisher's long id to handlers; both values are
 * set once in the constructor.
 */
using System;
using QuataTix.Models.Documents;

namespace QuataTix.Services.Sessions {
    public sealed class ShareNotifiedEventArgs : EventArgs {

        readonly Document _document;
        readonly long _publisher;

        /// <summary>
        /// Arguments are stored as passed, with no null or range checks.
        /// </summary>
        public ShareNotifiedEventArgs(Document document, long publisher) {

            _document = document;
            _publisher = publisher;

        }

        public Document Document {
            get { return _document; }
        }

        public long Publisher {
            get { return _publisher; }
        }

    }
}
