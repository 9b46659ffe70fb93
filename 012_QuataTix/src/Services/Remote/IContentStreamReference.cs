using System.Threading;
using System.Threading.Tasks;
using Windows.Storage.Streams;

namespace QuataTix.Services.Remote
{
    /// <summary>
    /// コンテンツへのストリーム参照のインターフェースです。
    /// </summary>
    public interface IContentStreamReference
    {
        /// <summary>
        /// コンテンツの MIME タイプを取得します。
        /// </summary>
        string ContentType { get; }

        /// <summary>
        /// コンテンツ名を取得します。
        /// </summary>
        string ContentName { get; }

        /// <summary>
        /// 指定された出力ストリームにコンテンツを書き込みます。
        /// </summary>
        /// <param name="outputStream">コンテンツが書き込まれる出力ストリーム。</param>
        /// <param name="cancellationToken">キャンセレーショントークン。</param>
        /// <returns>コンテンツを書き込む操作を表すタスク。</returns>
        Task WriteContentStreamAsync(IOutputStream outputStream, CancellationToken cancellationToken);
    }
}
