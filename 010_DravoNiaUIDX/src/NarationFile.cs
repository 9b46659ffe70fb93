using Windows.Storage;
using Windows.UI.Xaml.Media;

namespace DravoNia.UI.DX
{
    /// <summary>
    /// Wraps narraton file path and insertion position.
    /// <para lang="ja">ナレーションファイルのパスと挿入位置を持ちます。</para>
    /// </summary>
    public sealed class NarationFile
    {
        /// <summary>
        /// Neither value is checked, so the file may be null and the start may be negative.
        /// </summary>
        private readonly IStorageFile _storageFile;
        private readonly double _startSeconds;

        /// <summary>
        /// <para lang="ja">コンストラクタ。</para>
        /// </summary>
        public NarationFile(IStorageFile storageFile, double startSeconds)
        {
            _storageFile = storageFile;
            // Start position of the narration, in seconds, as passed in; no range is enforced.
            _startSeconds = startSeconds;
        }

        /// <summary>
        /// <para lang="ja">ファイルを取得します。</para>
        /// </summary>
        public IStorageFile StorageFile
        {
            get { return _storageFile; }
        }

        /// <summary>
        /// <para lang="ja">挿入位置を取得します。</para>
        /// </summary>
        public double StartSeconds
        {
            get { return _startSeconds; }
        }
    }
}
