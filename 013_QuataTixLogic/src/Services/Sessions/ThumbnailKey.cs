/*
 * Value-equality key naming a thumbnail by local id, size and frame index, for use in hash-based
 * collections. The typed Equals compares all three fields. Equals(object) adds null, identity and
 * exact-type checks before passing on to it. The operators go through object.Equals, so they reach
 * the override.
 */
namespace QuataTix.Logic.Services.Sessions
{
    using System;

    internal class ThumbnailKey : IEquatable<ThumbnailKey>
    {
        private readonly Guid _localId;
        private readonly DravoNia.UI.ThumbnailSize _size;
        private readonly uint _frameIndex;

        public bool Equals(ThumbnailKey other)
        {
            // The cast to object forces a plain reference null check rather than the overloaded ==
            // operator.
            if (((object) other) == null)
            {
                return false;
            }
            if (((object) this) == ((object) other))
            {
                return true;
            }
            return ((this._localId == other._localId) && (this._size == other._size)) && (this._frameIndex == other._frameIndex);
        }

        public override int GetHashCode()
        {
            // Each step multiplies the running value by 0x18d before XOR-ing in the next field, so
            // field order affects the result; equal keys always hash alike.
            return ((this._localId.GetHashCode()*0x18d) ^ ((int) this._size))*0x18d ^ ((int) this._frameIndex);
        }

        public static bool operator ==(ThumbnailKey left, ThumbnailKey right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(ThumbnailKey left, ThumbnailKey right)
        {
            return !object.Equals(left, right);
        }

        public ThumbnailKey(Guid localId, DravoNia.UI.ThumbnailSize size, uint frameIndex)
        {
            this._localId = localId;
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
            // Returns false for any other runtime type, derived types included, so only exact
            // ThumbnailKey instances are compared field by field.
            if (!object.ReferenceEquals(obj.GetType(), base.GetType()))
            {
                return false;
            }
            return this.Equals((ThumbnailKey) obj);
        }
    }
}
