/*
 * Value-equality key like ThumbnailKey but also bound to a snapshot id. Thumbnails with the same
 * local id, size and frame from different snapshots therefore stay distinct keys.
 */
namespace QuataTix.Logic.Services.Sessions
{
    using System;

    internal class ThumbnailSnapshotKey : IEquatable<ThumbnailSnapshotKey>
    {
        private readonly Guid _localId;
        private readonly long _snapshotId;
        private readonly DravoNia.UI.ThumbnailSize _size;
        private readonly uint _frameIndex;

        public bool Equals(ThumbnailSnapshotKey other)
        {
            if (((object) other) == null)
            {
                return false;
            }
            if (((object) this) == ((object) other))
            {
                return true;
            }
            // All four fields must match, so a differing snapshot id alone makes two keys unequal.
            return (((this._localId == other._localId) && (this._snapshotId == other._snapshotId)) && (this._size == other._size)) && (this._frameIndex == other._frameIndex);
        }

        public override int GetHashCode()
        {
            // Folds the fields in declaration order, multiplying by 0x18d between XORs. The long
            // snapshot id comes in through its own GetHashCode, which mixes its upper and lower 32
            // bits.
            return ((((this._localId.GetHashCode()*0x18d) ^ this._snapshotId.GetHashCode())*0x18d) ^ ((int) this._size))*0x18d ^ ((int) this._frameIndex);
        }

        public static bool operator ==(ThumbnailSnapshotKey left, ThumbnailSnapshotKey right)
        {
            // object.Equals returns true for two nulls and false for one null before calling the
            // instance Equals, so comparing null keys with == never throws.
            return object.Equals(left, right);
        }

        public static bool operator !=(ThumbnailSnapshotKey left, ThumbnailSnapshotKey right)
        {
            return !object.Equals(left, right);
        }

        public ThumbnailSnapshotKey(Guid localId, long snapshotId, DravoNia.UI.ThumbnailSize size, uint frameIndex)
        {
            this._localId = localId;
            this._snapshotId = snapshotId;
            this._size = size;
            this._frameIndex = frameIndex;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (((object) this) == obj)
            {
                return true;
            }
            // base.GetType() still reports this instance's runtime type, so only objects of
            // exactly the same type reach the typed Equals.
            if (!object.ReferenceEquals(obj.GetType(), base.GetType()))
            {
                return false;
            }
            return this.Equals((ThumbnailSnapshotKey) obj);
        }
    }
}
