/*
 * Describes a document entry in a material box. It is the IMaterialBoxFile counterpart of
 * MaterialBoxAsset, wrapping a Document instead of an asset and a document id.
 */
using System;
using QuataTix.Models.Documents;

namespace QuataTix.Models.Materials
{
    public sealed class MaterialBoxDocument : IMaterialBoxFile
    {
        private string _name;
        private readonly DateTimeOffset _timestamp;
        private readonly Document _document;
        private readonly long _publisher;

        public MaterialBoxDocument(string name, DateTimeOffset timestamp, Document document, long publisher)
        {
            _name = name;
            _timestamp = timestamp;
            _document = document;
            _publisher = publisher;
        }

        /// <summary>
        /// Name is the only value that can change after construction; the timestamp, document and
        /// publisher are read-only.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public DateTimeOffset Timestamp => _timestamp;

        public Document Document => _document;

        public long Publisher => _publisher;
    }
}
