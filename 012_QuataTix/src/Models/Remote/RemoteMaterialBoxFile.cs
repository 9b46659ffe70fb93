/*
 * Holds one remote material-box file entry as an immutable record. The constructor stores all six
 * values and the getters return them unchanged, except Extension, which is normalized on each
 * read.
 */
using System;

namespace QuataTix.Models.Remote
{
    public sealed class RemoteMaterialBoxFile
    {
        private readonly long _id;
        private readonly string _name;
        private readonly string _extension;
        private readonly long _publisher;
        private readonly DateTimeOffset _timestamp;
        private readonly Guid _assetProxy;

        public RemoteMaterialBoxFile(long id, string name, string extension, long publisher, DateTimeOffset timestamp, Guid assetProxy)
        {
            _id = id;
            _name = name;
            _extension = extension;
            _publisher = publisher;
            _timestamp = timestamp;
            _assetProxy = assetProxy;
        }

        public long Id => _id;
        public string Name => _name;

        public string Extension
        {
            get
            {
                // A null extension stays null instead of throwing. Otherwise the invariant-culture
                // lowercase form is returned, so "PDF" and "pdf" read the same.
                if (_extension == null) { return null; }
                return _extension.ToLowerInvariant();
            }
        }

        public long Publisher => _publisher;
        public DateTimeOffset Timestamp => _timestamp;
        public Guid AssetProxy => _assetProxy;
    }
}
