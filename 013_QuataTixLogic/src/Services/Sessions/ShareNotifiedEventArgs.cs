/*
 * Immutable event data pairing a shared Document with a long publisher value, both fixed at
 * construction and read through get-only properties.
 */
namespace QuataTix.Logic.Services.Sessions
{
    using System;
    using Models.Documents;

    public sealed class ShareNotifiedEventArgs : EventArgs
    {
        private readonly Document _document;
        private readonly long _publisher;

        /// <summary>
        /// Stores the arguments as given, and a null document is accepted.
        /// </summary>
        public ShareNotifiedEventArgs(Document document, long publisher)
        {
            this._document = document;
            this._publisher = publisher;
        }

        public Document Document
        {
            get { return this._document; }
        }

        public long Publisher
        {
            get { return this._publisher; }
        }
    }
}
