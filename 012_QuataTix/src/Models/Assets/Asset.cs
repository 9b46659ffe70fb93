/*
 * Holds one asset's local and remote ids, description, local URI and extension.
 */
using System;

namespace QuataTix.Models.Assets
{
    public sealed class Asset
    {
        private string _extension;

        public Guid LocalId { get; set; }

        public string Description { get; set; }

        public string Extension
        {
            get
            {
                if (_extension == null)
                {
                    return null;
                }
                // Lowers case on every read, so "JPG" reads back as "jpg"; null stays null.
                return _extension.ToLowerInvariant();
            }
            set { _extension = value; }
        }

        public string LocalUri { get; set; }

        public Guid RemoteId { get; set; }
    }
}
