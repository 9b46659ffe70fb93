/*
 * Hashable keys for finding a document's attachment layer, by document, page and layer type, or
 * also by snapshot. Both classes compare every field in Equals and fold the same fields into the
 * hash. They route == and != through Object.Equals, so two keys built separately with equal fields
 * find the same dictionary entry. All fields are readonly and set only in the constructor, so a
 * key's hash cannot change while it sits in a hash table.
 */
using System;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Documents.Snapshot;

namespace QuataTix.Logic.Services.Sessions
{
    /// <summary>
    /// Documentの現在状態のキー
    /// </summary>
    class DocumentAttachmentLayerKey : IEquatable<DocumentAttachmentLayerKey>
    {
        private readonly long _document;
        private readonly int _page;
        private readonly DocumentAttachmentLayerType _layerType;

        #region Equitable
        public bool Equals(DocumentAttachmentLayerKey other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Keys that differ in any one field, even only the layer type, are distinct.
            return Document == other.Document && Page == other.Page && LayerType == other.LayerType;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Uses multiply-by-397-and-xor hashing, and unchecked lets the products wrap
                // instead of throwing; for document 1, page 2 and a layer value of 0, the result
                // is 1, then 397 ^ 2 = 399, then 399 * 397 ^ 0 = 158403.
                var hashCode = Document.GetHashCode();
                hashCode = (hashCode * 397) ^ Page;
                hashCode = (hashCode * 397) ^ (int) LayerType;
                return hashCode;
            }
        }

        public static bool operator ==(DocumentAttachmentLayerKey left, DocumentAttachmentLayerKey right)
        {
            // Object.Equals gives true for two nulls and false when only one side is null, and
            // otherwise calls the virtual Equals, so these operators never throw on null operands.
            return Object.Equals(left, right);
        }

        public static bool operator !=(DocumentAttachmentLayerKey left, DocumentAttachmentLayerKey right)
        {
            return !Object.Equals(left, right);
        }
        #endregion

        public DocumentAttachmentLayerKey(long document, int page, DocumentAttachmentLayerType layerType)
        {
            _document = document;
            _page = page;
            _layerType = layerType;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact runtime type must match, so a derived-class instance never equals this
            // one, even with identical fields.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((DocumentAttachmentLayerKey) obj);
        }

        public long Document
        {
            get { return _document; }
        }

        public int Page
        {
            get { return _page; }
        }

        public DocumentAttachmentLayerType LayerType
        {
            get { return _layerType; }
        }
    }

    /// <summary>
    /// Like the key above but also keyed by snapshot, and it has no public accessors, so it serves
    /// only for lookups.
    /// </summary>
    internal class DocumentAttachmentLayerSnapshotKey : IEquatable<DocumentAttachmentLayerSnapshotKey>
    {
        private readonly Int64 _document;
        private readonly Int64 _snapshot;
        private readonly Int32 _page;
        private readonly DocumentAttachmentLayerType _layerType;

        #region Equitable
        public bool Equals(DocumentAttachmentLayerSnapshotKey other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return _document == other._document 
                && _snapshot == other._snapshot 
                && _page == other._page 
                && _layerType == other._layerType;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = _document.GetHashCode();
                // Folding the snapshot id in second makes keys for the same document, page and
                // layer in different snapshots hash differently in most cases.
                hashCode = (hashCode* 397) ^ _snapshot.GetHashCode();
                hashCode = (hashCode*397) ^ _page;
                hashCode = (hashCode*397) ^ (int) _layerType;
                return hashCode;
            }
        }

        public static bool operator ==(DocumentAttachmentLayerSnapshotKey left, DocumentAttachmentLayerSnapshotKey right)
        {
            return Object.Equals(left, right);
        }

        public static bool operator !=(DocumentAttachmentLayerSnapshotKey left, DocumentAttachmentLayerSnapshotKey right)
        {
            return !Object.Equals(left, right);
        }
        #endregion

        public DocumentAttachmentLayerSnapshotKey(Int64 document, Int64 snapshot, Int32 page, DocumentAttachmentLayerType layerType)
        {
            _document = document;
            _snapshot = snapshot;
            _page = page;
            _layerType = layerType;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((DocumentAttachmentLayerSnapshotKey) obj);
        }
    }
}
