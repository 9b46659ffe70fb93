/*
 * Returns a default page URI and builds search URIs by delegating to a function, both supplied at
 * construction and stored unchanged.
 */
namespace QuataTix.Services
{
    using System;

    // ウェブブラウズ情報サービスを表します。
    public sealed class WebBrowseInformationService : IWebBrowseInformationService
    {
        private readonly Uri _defaultPageUri;
        private readonly Func<string, Uri> _buildSearchQuery;

        // WebBrowseInformationService クラスの新しいインスタンスを初期化します。
        public WebBrowseInformationService(Uri defaultPageUri, Func<string, Uri> buildSearchQuery)
        {
            _defaultPageUri = defaultPageUri;
            _buildSearchQuery = buildSearchQuery;
        }

        // 既定ページのユニフォームリソース識別子 (URI) を返します。
        public Uri GetDefaultPageUri()
        {
            return _defaultPageUri;
        }

        // 指定したキーワード経由の検索クエリのユニフォームリソース識別子 (URI) を返します。
        public Uri BuildSearrchQuery(string keyword)
        {
            // Delegates entirely to the injected function, so null or empty keywords are handled
            // however that function handles them.
            return _buildSearchQuery(keyword);
        }
    }
}
