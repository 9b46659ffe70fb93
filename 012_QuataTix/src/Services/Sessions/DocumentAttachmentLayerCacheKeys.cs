/*
 * Defines two immutable keys compared by value, suited to dictionary lookup of document attachment
 * layers: one built from document id, page and layer type, the other also including a snapshot id.
 * Equals compares every field, GetHashCode mixes the same fields with the multiplier 397, and the
 * == and != operators go through object.Equals so null operands are handled.
 */
using System;
using QuataTix.Models.Documents;

namespace QuataTix.Services.Sessions
{
	internal class DocumentAttachmentLayerKey : IEquatable<DocumentAttachmentLayerKey>
	{
		private readonly long _document;
		private readonly int _page;
		private readonly DocumentAttachmentLayerType _layerType;

		public bool Equals(DocumentAttachmentLayerKey other)
		{
			if (ReferenceEquals(other, null))
			{
				return false;
			}
			if (ReferenceEquals(this, other))
			{
				return true;
			}

			return Document == other.Document && Page == other.Page && LayerType == other.LayerType;
		}

		public override int GetHashCode()
		{
			// Multiplication binds tighter than XOR and overflow wraps in the default unchecked
			// context; for example, document 1, page 2, layer 0 gives ((1*397)^2)*397^0 = 399*397
			// = 158403.
			return ((Document.GetHashCode() * 397) ^ Page) * 397 ^ (int)LayerType;
		}

		public static bool operator ==(DocumentAttachmentLayerKey left, DocumentAttachmentLayerKey right)
		{
			// Static object.Equals is true for two nulls, false if only one is null, and otherwise
			// calls the Equals(object) override.
			return Equals(left, right);
		}

		public static bool operator !=(DocumentAttachmentLayerKey left, DocumentAttachmentLayerKey right)
		{
			return !Equals(left, right);
		}

		public DocumentAttachmentLayerKey(long document, int page, DocumentAttachmentLayerType layerType)
		{
			_document = document;
			_page = page;
			_layerType = layerType;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (ReferenceEquals(this, obj))
			{
				return true;
			}
			// The exact type check means an instance of a derived type never equals a base
			// instance, which keeps Equals symmetric.
			if (obj.GetType() != this.GetType())
			{
				return false;
			}
			return Equals((DocumentAttachmentLayerKey) obj);
		}

		public long Document { get { return _document; } }
		public int Page { get { return _page; } }
		public DocumentAttachmentLayerType LayerType { get { return _layerType; } }
	}

	internal class DocumentAttachmentLayerSnapshotKey : IEquatable<DocumentAttachmentLayerSnapshotKey>
	{
		private readonly long _document;
		private readonly long _snapshot;
		private readonly int _page;
		private readonly DocumentAttachmentLayerType _layerType;

		public bool Equals(DocumentAttachmentLayerSnapshotKey other)
		{
			if (ReferenceEquals(other, null))
			{
				return false;
			}
			if (ReferenceEquals(this, other))
			{
				return true;
			}

			// Keys that differ only in snapshot are unequal, so each snapshot of the same page and
			// layer is a separate key.
			return _document == other._document && _snapshot == other._snapshot && _page == other._page &&
			       _layerType == other._layerType;
		}

		public override int GetHashCode()
		{
			// long.GetHashCode folds 64 bits into an int, so ids that differ only in their high
			// bits can collide; Equals still tells them apart.
			return ((((_document.GetHashCode()*397) ^ _snapshot.GetHashCode())*397) ^ _page)*397 ^ (int) _layerType;
		}

		public static bool operator ==(DocumentAttachmentLayerSnapshotKey left, DocumentAttachmentLayerSnapshotKey right)
		{
			return Equals(left, right);
		}

		public static bool operator !=(DocumentAttachmentLayerSnapshotKey left, DocumentAttachmentLayerSnapshotKey right)
		{
			return !Equals(left, right);
		}

		public DocumentAttachmentLayerSnapshotKey(long document, long snapshot, int page,
			DocumentAttachmentLayerType layerType)
		{
			_document = document;
			_snapshot = snapshot;
			_page = page;
			_layerType = layerType;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (ReferenceEquals(this, obj))
			{
				return true;
			}
			if (obj.GetType() != this.GetType())
			{
				return false;
			}
			return Equals((DocumentAttachmentLayerSnapshotKey) obj);
		}
	}
}
