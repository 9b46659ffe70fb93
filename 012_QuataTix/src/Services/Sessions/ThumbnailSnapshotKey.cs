/*
 * A hash key for a thumbnail tied to one snapshot: local Guid, snapshot id, size and frame index
 * all take part in equality and hashing. The same frame at the same size under another snapshot id
 * is a distinct key.
 */
using System;
using DravoNia.UI;

namespace QuataTix.Services.Sessions {
    class ThumbnailSnapshotKey : IEquatable<ThumbnailSnapshotKey> {
        readonly Guid _localId;

        /// <summary>
        /// This id is the only field that ThumbnailKey lacks.
        /// </summary>
        readonly long _snapshotId;

        readonly ThumbnailSize _size;
        readonly uint _frameIndex;

        public bool Equals(ThumbnailSnapshotKey other) {
            if (other == null) {
                return false;
            }
            if (ReferenceEquals(this, other)) {
                return true;
            }

            // All four fields must match; the reference and null checks above only short-cut.
            return _localId == other._localId && _snapshotId == other._snapshotId && _size == other._size && _frameIndex == other._frameIndex;
        }

        public override int GetHashCode() {
            // Same 397 multiply-and-XOR chain as ThumbnailKey, with the snapshot id mixed in
            // second, so equal keys always hash equally.
            return ((((_localId.GetHashCode() * 397) ^ _snapshotId.GetHashCode()) * 397) ^ (int)_size) * 397 ^ (int)_frameIndex;
        }

        public static bool operator ==(ThumbnailSnapshotKey left, ThumbnailSnapshotKey right) {
            // Static object.Equals makes two null keys equal and one null unequal before the
            // virtual Equals(object) runs.
            return Equals(left, right);
        }

        public static bool operator !=(ThumbnailSnapshotKey left, ThumbnailSnapshotKey right) {
            return !Equals(left, right);
        }

        public ThumbnailSnapshotKey(Guid localId, long snapshotId, ThumbnailSize size, uint frameIndex) {
            _localId = localId;
            _snapshotId = snapshotId;
            _size = size;
            _frameIndex = frameIndex;
        }

        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }
            if (ReferenceEquals(this, obj)) {
                return true;
            }
            // Only exact-type matches compare equal, so a derived-type instance never equals this
            // key.
            if (obj.GetType() != GetType()) {
                return false;
            }
            return Equals((ThumbnailSnapshotKey) obj);
        }
    }
}
