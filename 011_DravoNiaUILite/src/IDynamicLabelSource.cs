using System.Threading;
using System.Threading.Tasks;

// ReSharper disable once CheckNamespace

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// 動的ラベルソースのインターフェースを提供します。
    /// </summary>
    public interface IDynamicLabelSource
    {
        /// <summary>
        /// ラベルが存在するかどうかを示す値を取得します。
        /// </summary>
        bool HasLabel { get; }
        
        /// <summary>
        /// ラベル テキストを非同期に取得します。
        /// </summary>
        /// <param name="cancellationToken">キャンセル トークン。</param>
        /// <returns>ラベル テキストの文字列を返します。</returns>
        Task<string> GetLabelTextAsync(CancellationToken cancellationToken);
    }
}
