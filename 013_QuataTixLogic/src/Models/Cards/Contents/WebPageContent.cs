/*
 * Holds a web page as immutable content: its URI, a size and an optional snapshot AssetFile, all
 * set once by the constructor. Clone copies the three values into a new object, so the copy shares
 * the same Uri and snapshot file. Assets exposes only the snapshot, because the URI is not an
 * AssetFile.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using QuataTix.Logic.Models.Assets;
using Windows.Foundation;

namespace QuataTix.Logic.Models.Cards.Contents
{
	/// <summary>
	/// コンテンツとしてURIを扱う。
    /// ## Notice ##<br/>
    /// Immutable type
	/// </summary>
	public sealed class WebPageContent : IContent, IAssetHolder
    {
        private readonly AssetFile _snapshotFile;

        private readonly Size _size;

        private readonly System.Uri _uri;

        /// <summary>
        /// 新しいインスタンスを生成する。
        /// </summary>
        /// <param name="uri">URI</param>
        /// <param name="size">サイズ</param>
        /// <param name="snapshotFile">スナップショットのファイル</param>
        public WebPageContent(System.Uri uri, Size size, AssetFile snapshotFile)
        {
            _uri = uri;
            _size = size;
            _snapshotFile = snapshotFile;
        }

		/// <summary>
		/// 扱うURIを取得する。
		/// </summary>
        public System.Uri Uri
        {
            get { return _uri; }
        }

		/// <summary>
		/// サイズを取得する。
		/// </summary>
        public Size Size
        {
            get { return _size; }
        }
        
        public IContent Clone()
        {
            return new WebPageContent(_uri, _size, _snapshotFile);
        }

		/// <summary>
		/// 扱うスナップショットのファイルを取得する。
		/// </summary>
        public AssetFile SnapshotFile
        {
            get { return _snapshotFile; }
        }

        /// <summary>
        /// 扱っているアセットファイルを列挙する。
        /// </summary>
        public IEnumerable<AssetFile> Assets
        {
            get
            {
                // With a null snapshot the sequence is empty, so such a page content contributes
                // no assets.
                if (SnapshotFile != null)
                {
                    yield return SnapshotFile;
                }
            }
        }
    }
}
