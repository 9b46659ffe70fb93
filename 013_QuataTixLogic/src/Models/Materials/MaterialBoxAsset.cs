/*
 * A file entry that wraps an asset, together with the document ID it is tied to and the serial of
 * its publisher. Everything is fixed at construction except Name, which can change through the
 * IMaterialBoxFile setter, so a rename does not touch the wrapped Asset. Entries of this kind can
 * sit beside MaterialBoxDocument in a MaterialBoxContents file list.
 */
using System;
using QuataTix.Logic.Models.Assets;

namespace QuataTix.Logic.Models.Materials
{
    public sealed class MaterialBoxAsset : IMaterialBoxFile
    {
        private string _name;
        private readonly DateTimeOffset _timestamp;
        private readonly long _documentId;
        private readonly long _publisher;
        private readonly Asset _asset;

        /// <summary>
        /// The parameters come in the order asset then publisher, which differs from the order of
        /// the fields, so check argument positions when calling.
        /// </summary>
        public MaterialBoxAsset(string name, DateTimeOffset timestamp, long documentId, Asset asset, long publisher)
        {
            _name = name;
            _timestamp = timestamp;
            _documentId = documentId;
            _publisher = publisher;
            _asset = asset;
        }



        /// <summary>
        /// ファイルの名前
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// ファイルの更新日時
        /// </summary>
        public DateTimeOffset Timestamp => _timestamp;

        /// <summary>
        /// このファイルに関連付けられたアセット
        /// </summary>
        public Asset Asset => _asset;

        public long DocumentId => _documentId;

        /// <summary>
        /// ドキュメントを発行したアクターのシリアル
        /// </summary>
        public long Publisher => _publisher;
    }
}
