/*
 * Describes an asset entry in a material box, one of the IMaterialBoxFile kinds beside
 * MaterialBoxDocument. The timestamp, document id, publisher id and Asset are fixed at
 * construction, and only Name can change.
 */
using System;
using QuataTix.Models.Assets;

namespace QuataTix.Models.Materials
{
    public sealed class MaterialBoxAsset : IMaterialBoxFile
    {
        private string _name;
        private readonly DateTimeOffset _timestamp;
        private readonly long _documentId;
        private readonly long _publisher;
        private readonly Asset _asset;

        /// <summary>
        /// The parameters come in a different order from the fields: asset comes before publisher.
        /// </summary>
        public MaterialBoxAsset(string name, DateTimeOffset timestamp, long documentId, Asset asset, long publisher)
        {
            _name = name;
            _timestamp = timestamp;
            _documentId = documentId;
            _publisher = publisher;
            _asset = asset;
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public DateTimeOffset Timestamp => _timestamp;

        public Asset Asset => _asset;

        public long DocumentId => _documentId;

        public long Publisher => _publisher;
    }
}
