using QuataTix.Services.Sessions;
namespace QuataTix.ViewModels.Cards
{
    /// <summary>
    /// 内部でリソース解決機構を持つ ViewModel のインタフェース
    /// </summary>
    public interface IResourceResolverProvider
    {
        /// <summary>
        /// リソース解決機構がノートに依存していたら、
        /// 解決機構を差し替える処理などをここに書く。
        /// </summary>
        IResourceResolver GetResourceResolver();
    }
}
