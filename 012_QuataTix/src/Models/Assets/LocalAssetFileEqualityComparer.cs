/*
 * Equates asset files by their asset's LocalId plus frame index, hashing both together.
 */
using System.Collections.Generic;

namespace QuataTix.Models.Assets
{
    public sealed class LocalAssetFileEqualityComparer
        : IEqualityComparer<AssetFile>
    {
        public bool Equals(AssetFile x, AssetFile y)
        {
            if (x.Asset.LocalId != y.Asset.LocalId)
                return false;
            return x.FrameIndex == y.FrameIndex;
        }

        public int GetHashCode(AssetFile obj)
        {
            // Frames 0 and 1 of one asset hash to values differing only in the lowest bit.
            return obj.Asset.LocalId.GetHashCode()*397 ^ (int) obj.FrameIndex;
        }
    }
}
