using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.Web.Http;
using Windows.Web.Http.Filters;
using Windows.Web.Http.Headers;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Models.Remote;

namespace QuataTix.Services.Remote
{
    /// <summary>
    /// DravoNia リモート処理サービス コンポーネント。
    /// このクラスの基本設計方針と注意点と、各処理が返す IResponseInformation が一部実体が本クラスの_httpClient
    /// に持たせたドキュメントであることに注意してください。
    /// </summary>
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {

        /// <summary>
        /// 提出室を情報をパースする。（以下の仕様適用済み）
        /// ＊　Web 側のタイム・スタンプをローカルのものと同期しているため、リクエスト時（リゾース URL に）時刻を渡すことで無駄なファイルを取得しないようにする。
        /// </summary>
        /// <param name="response">通信結果。</param>
        /// <param name="courseId">コース ID。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        /// <returns>ドキュメント URL コレクション。</returns>
        private static async Task<List<RecentSubmittedDocument>> PerseAllRecentlySubmittedFilesAsync(HttpResponseMessage response, long courseId, CancellationToken cancellationToken)
        {
            // Unlike the other parsers, this one lets every failure propagate;
            // TryGetAllRecentlySubmittedFilesAsync is what turns it into a null result.
            response.EnsureSuccessStatusCode();

            string text = await response.ReadAsUtf8StringAsync(cancellationToken);
            var rows = from kvp in PerseKvPairs(text)
                       where kvp.Value.StartsWith("<a href")
                       select kvp;
            List<RecentSubmittedDocument> list = rows.Select(kvp =>
            {
                // The lookbehind skips "<a", whitespace, "href=" and an optional quote, and the
                // lazy group stops at the next quote, so only the quoted href value is captured;
                // an unquoted href with no quote after it fails the match and throws.
                var match = Regex.Match(kvp.Value, "(?<=<a\\s+href=['\"]?)(.*?)(?=['\"])");
                if (!match.Success)
                    throw new InvalidOperationException("提出ｹｸﾄﾑｼｯｽｰに記存しているドキュメント URL が不正です。");
                // The captured value is HTML-encoded inside the page, so entities such as "&amp;"
                // must be decoded before the query string can be read.
                var rawurlstring = HttpUtility.HtmlDecode(match.Value);
                var uri = new Uri(BaseUriHelper.MakeRemoteBaseUriString(rawurlstring));
                // The submission number comes from the "sid" query parameter of each link; if it
                // is absent, long.Parse receives null and throws, and because this parser has no
                // catch the exception reaches the caller's catch, which returns null for the whole
                // list.
                var submissionNumber = HttpUtility.ParseQueryString(uri.Query)?["sid"];
                return new RecentSubmittedDocument(courseId, long.Parse(submissionNumber), uri);
            }).ToList();
            return list;
        }

        /// <summary>
        /// 汎用通信処理です。
        /// </summary>
        /// <param name="userToken">ユーザー認可トークン。</param>
        /// <param name="cancelToken">キャンセル通知。</param>
        /// <returns>通信結果。</returns>
        private async Task<HttpResponseMessage> PrepareSessionAsync(SignedInToken userToken, CancellationToken cancelToken)
        {
            return await this.SignInAsync(userToken, cancelToken);
        }

        /// <summary>
        /// 汎用通信処理です。
        /// </summary>
        /// <param name="userToken">ユーザー認可トークン。</param>
        /// <param name="cancelToken">キャンセル通知。</param>
        /// <returns>通信結果。</returns>
        private async Task<HttpResponseMessage> SignInAsync(SignedInToken userToken, CancellationToken cancelToken)
        {
            if (_httpClient == null)
            {
                var filter = new HttpBaseProtocolFilter();

                _httpClient = new LoggingHttpClient(filter);
                _httpClient.DefaultRequestHeaders.UserAgent.Add(new HttpProductInfoHeaderValue("quatatix"));
                _httpClient.DefaultRequestHeaders.Authorization = new HttpCredentialsHeaderValue("Basic", WebAccessHelper.MakeBasicAuthenticationHeaderToken(userToken.UserId, userToken.SessionKey));
                await ApplyBasicAuthenticationToHttpClientAsync(_httpClient, userToken, cancelToken);
            }
            // Every call sends a GET to the base URI as a session warm-up; callers dispose the
            // returned response unread, so only the side effect on the shared client matters.
            return await _httpClient.ClientGetAsync(new Uri(_baseUri), cancelToken);
        }
    }
}
