/*
 * Equates assets by RemoteId alone, ignoring every other field, and hashes that Guid so equal
 * assets hash alike.
 */
using System.Collections.Generic;

namespace QuataTix.Models.Assets
{
    public sealed class RemoteAssetEqualityComparer
        : IEqualityComparer<Asset>
    {
        public bool Equals(Asset x, Asset y)
        {
            return x.RemoteId == y.RemoteId;
        }

        public int GetHashCode(Asset obj)
        {
            return obj.RemoteId.GetHashCode();
        }
    }
}
