/*
 * A hash key for a thumbnail made of a local Guid, a ThumbnailSize and a frame index; two keys are
 * equal and hash alike exactly when all three fields match.
 */
using System;
using DravoNia.Annotations;
using DravoNia.UI;

namespace QuataTix.Services.Sessions {
    internal class ThumbnailKey : IEquatable<ThumbnailKey> {


        readonly Guid _localId;
        readonly ThumbnailSize _size;
        readonly uint _frameIndex;

        public bool Equals([CanBeNull] ThumbnailKey other) {
            if (other == null) {
                return false;
            }
            if (ReferenceEquals(this, other)) {
                return true;
            }

            // The reference and null checks above only short-cut; this field-by-field test decides
            // every other case.
            return _localId == other._localId && _size == other._size && _frameIndex == other._frameIndex;
        }

        public override int GetHashCode() {
            // Uses the same fields as Equals, each multiplied by 397 before the next XOR, so equal
            // keys always produce equal hashes.
            return ((_localId.GetHashCode() * 397) ^ (int)_size) * 397 ^ (int)_frameIndex;
        }

        public static bool operator ==(ThumbnailKey left, ThumbnailKey right) {
            // Static object.Equals treats two null keys as equal and one null as unequal, then
            // falls through to Equals(object).
            return Equals(left, right);
        }

        public static bool operator !=(ThumbnailKey left, ThumbnailKey right) {
            return !Equals(left, right);
        }

        public ThumbnailKey(Guid localId, ThumbnailSize size, uint frameIndex) {
            _localId = localId;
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
            // An exact type match is required, so an instance of a derived type never equals a
            // ThumbnailKey even with identical fields.
            if (obj.GetType() != GetType()) {
                return false;
            }
            return Equals((ThumbnailKey)obj);
        }
    }
}
