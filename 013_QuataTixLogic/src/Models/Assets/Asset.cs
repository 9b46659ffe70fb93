using System;

namespace QuataTix.Logic.Models.Assets
{
    /// <summary>
    /// アセットを表わす。
    /// </summary>
    public sealed class Asset
    {
        /// <summary>
        /// 内部値として拡張子を保持する。
        /// </summary>
        private string _extension;

        /// <summary>
        /// ローカルストレージ内のアセットの参照IDを取得/設定する。
        /// </summary>
        public Guid LocalId { get; set; }

        /// <summary>
        /// アセットの概要を取得/設定する。
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// アセットの拡張子を取得/設定する。
        /// </summary>
        public string Extension
        {
            // The stored value keeps its original case, but every read is lower-cased, so "JPG"
            // reads as "jpg". A null value stays null.
            get { return _extension != null ? _extension.ToLowerInvariant() : null; }
            set { _extension = value; }
        }

        /// <summary>
        /// ローカルストレージ内のアセットファイルのパスを取得/設定する。
        /// </summary>
        public string LocalUri { get; set; }

        /// <summary>
        /// アセットサーバー上でのアセットの参照IDを取得/設定する。
        /// </summary>
        public Guid RemoteId { get; set; }
    }
}
