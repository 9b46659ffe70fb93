/*
 * A file entry that wraps a Document together with the serial of its publisher. Timestamp,
 * Document and Publisher are fixed once constructed. Only Name can change, through the setter
 * IMaterialBoxFile requires, and a rename leaves the wrapped Document as it was.
 */
using System;
using QuataTix.Logic.Models.Documents;

namespace QuataTix.Logic.Models.Materials
{
    public sealed class MaterialBoxDocument : IMaterialBoxFile
    {
        private string _name;
        private readonly DateTimeOffset _timestamp;
        private readonly Document _document;
        private readonly long _publisher;

        /// <summary>
        /// No argument is checked, so a null document is stored as is.
        /// </summary>
        public MaterialBoxDocument(string name, DateTimeOffset timestamp, Document document, long publisher)
        {
            _name = name;
            _timestamp = timestamp;
            _document = document;
            _publisher = publisher;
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
        /// このファイルに関連付けられたドキュメント
        /// </summary>
        public Document Document => _document;

        /// <summary>
        /// ドキュメントを発行したアクターのシリアル
        /// </summary>
        public long Publisher => _publisher;
    }
}
