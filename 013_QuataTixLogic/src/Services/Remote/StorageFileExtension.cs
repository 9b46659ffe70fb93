using System.IO;
using Windows.Storage;
using Windows.Storage.Streams;

namespace QuataTix.Logic.Services.Remote
{
    public static class StorageFileExtension
    {
        /// <summary>コンテンツタイプを安全に取得する。</summary>
        /// <param name="storageFile">ストレージファイル。</param>
        /// <returns>コンテンツタイプを表す文字列。</returns>
        public static string SafeGetContentType(this IStorageFile storageFile)
        {
            // WindowsPhone 8.1 - ランチャーから渡された File オブジェクトの ContentType プロパティはちゃんと取得できるくせに
            // Windows8.1 Store App - fileOperationsActivity.Files[0]; から取得してくるコンテンツには
            // ContentType プロパティが空文字を返す件が確認されています。安全策を講じるよう修正します。
            var contentType = storageFile.ContentType;
            // Empty or null content types fall back to the generic binary type, so an upload
            // always has a content type.
            return string.IsNullOrEmpty(contentType)
                ? "application/octet-stream"
                : contentType;
        }
    }
}
