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
        /// 提出メッセージの更新を行う。この処理は、Web 側に対して時系列で行われるように、
        /// 必ず直前の処理の結果を受けて、その次に実行されなければならない。
        /// </summary>
        /// <param name="user">サインイン・ユーザー情報。</param>
        /// <param name="courseId">コース ID。</param>
        /// <param name="submissionNumber">提出回数。</param>
        /// <param name="message">提出メッセージ。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        public async Task UpdateSubmissionMessageAsync(ISignedInUserCore user, long courseId, long submissionNumber, string message, CancellationToken cancellationToken)
        {
            MyDebug.WriteLine("提出メッセージを更新します。");
            try
            {
                // This endpoint takes the submission number as well as the user Sid; the legacy
                // variant below omits it and targets the course only.
                Uri uri = MakeUri(user, "/api/coursedetail/modifyreserveetc/{0}/{1}/{2}/{3}", user.Sid, courseId, submissionNumber, this.MakeUtf8HexString(message));
                using (await this.PrepareSessionAsync(user.SignedInToken, cancellationToken)) { }
                using (HttpResponseMessage response = await _httpClient.ClientGetAsync(uri, cancellationToken))
                {
                    EnsureSuccessStatusCode(response);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the caller cannot tell whether the message
                // reached the server; since updates must be sequential, a lost update is not
                // retried here.
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
                MyDebug.WriteLine("提出メッセージの更新で、通信エラーが発生しました。メッセージの一部又は全体が共有できていない可能性があります。");
            }
        }

        /// <summary>
        /// 提出メッセージの更新を行う。この処理は、Web 側に対して時系列で行われるように、
        /// 必ず直前の処理の結果を受けて、その次に実行されなければならない。
        /// </summary>
        /// <param name="user">サインイン・ユーザー情報。</param>
        /// <param name="courseId">コース ID。</param>
        /// <param name="message">提出メッセージ。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        public async Task LegacyUpdateSubmissionMessageAsync(ISignedInUserCore user, long courseId, string message, CancellationToken cancellationToken)
        {
            MyDebug.WriteLine("提出メッセージを更新します。");
            try
            {
                Uri uri = MakeUri(user, "/api/coursedetail/modifyreserve/{0}/{1}/{2}", user.Sid, courseId, this.MakeUtf8HexString(message));
                using (await this.PrepareSessionAsync(user.SignedInToken, cancellationToken)) { }
                using (HttpResponseMessage response = await _httpClient.ClientGetAsync(uri, cancellationToken))
                {
                    EnsureSuccessStatusCode(response);
                }
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
                MyDebug.WriteLine("提出メッセージの更新で、通信エラーが発生しました。メッセージの一部又は全体が共有できていない可能性があります。");
            }
        }

        /// <summary>
        /// 指定課題チェックリストを提出中止します。
        /// 引数で受け渡している submitId に基づくファイル提出が存在し、
        /// それが current として参照可能状態であれば提出を中止し、新しい提出回を返します。
        /// </summary>
        /// <param name="user">ユーザー情報（認証情報を持つ）。</param>
        /// <param name="courseId">コースID。</param>
        /// <param name="submissionNumber">キャンセル対象の提出回。</param>
        /// <param name="cancellationToken">キャンセル通知。</param>
        /// <returns>中止出来た場合は、新しい提出回。その他の場合は -1 が返ります。</returns>
        public async Task<long> LegacyReOpenSubmissionAsync(ISignedInUserCore user, long courseId, long submissionNumber, CancellationToken cancellationToken)
        {
            try
            {
                Uri uri = MakeUri(user, "api/coursedetail/editstart/{0}/{1}", courseId, submissionNumber);
                using (await this.PrepareSessionAsync(user.SignedInToken, cancellationToken)) { }
                using (HttpResponseMessage response = await _httpClient.ClientGetAsync(uri, cancellationToken))
                {
                    EnsureSuccessStatusCode(response);

                    string json = await response.ReadAsUtf8StringAsync(cancellationToken);
                    var dynamicObj = JsonParser.GetInformationFromJson(json);
                    // A missing nextSubmitNumber maps to -1, the same value returned on any
                    // failure, so callers cannot tell the two apart.
                    long nextSubmissionNumber = dynamicObj.nextSubmitNumber != null ? (long)dynamicObj.nextSubmitNumber : -1;
                    return nextSubmissionNumber;
                }
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
                return -1;
            }
        }

        /// <summary>
        /// 指定提出回の添付ファイル情報を列挙します。
        /// </summary>
        /// <param name="user">ユーザー情報（認証情報を持つ）。</param>
        /// <param name="courseId">コースID。</param>
        /// <param name="submissionNumber">指定提出回</param>
        /// <param name="cancellationToken">キャンセル通知。</param>
        /// <returns>添付ファイル情報。</returns>
        public async Task<List<RemoteSubmittedDocument>> ListSubmitDocumentsAsync(ISignedInUserCore user, long courseId, long submissionNumber, CancellationToken cancellationToken)
        {
            try
            {
                Uri uri = MakeUri(user, "api/coursedetail/submitfiles/{0}/{1}", courseId, submissionNumber);
                using (await this.PrepareSessionAsync(user.SignedInToken, cancellationToken)) { }
                using (HttpResponseMessage response = await _httpClient.ClientGetAsync(uri, cancellationToken))
                {
                    return await PerseSubmitsAsync(response, cancellationToken);
                }
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
                return null;
            }
        }

        /// <summary>
        /// 指定の提出回のメッセージと、提出可能な最大ファイル数、添付ファイル情報を得ます。
        /// </summary>
        /// <param name="user">ユーザー情報（認証情報を持つ）。</param>
        /// <param name="courseId">コースID。</param>
        /// <param name="submissionNumber">指定の提出回。</param>
        /// <param name="cancellationToken">キャンセル通知。</param>
        /// <returns>提出回の情報。</returns>
        public async Task<RemoteSubmissionDetails> GetSubmissionDetailsAsync(ISignedInUserCore user, long courseId, long submissionNumber, CancellationToken cancellationToken)
        {
            try
            {
                Uri uri = MakeUri(user, "api/coursedetail/submitfiles/{0}/{1}", courseId, submissionNumber);
                using (await this.PrepareSessionAsync(user.SignedInToken, cancellationToken)) { }
                using (HttpResponseMessage response = await _httpClient.ClientGetAsync(uri, cancellationToken))
                {
                    EnsureSuccessStatusCode(response);

                    var text = await response.ReadAsUtf8StringAsync(cancellationToken);
                    // The pairs are parsed once and read three times below, so documents, message
                    // and limit all come from the same response body.
                    var kwpairs = PerseKvPairs(text).AsReadOnly();
                    var documents =
                        (from list in kwpairs
                         where list.Value.StartsWith("<a href")
                         select list).Select(kvp => new RemoteSubmittedDocument(new Uri(BaseUriHelper.MakeRemoteBaseUriString(kvp.Value)))).ToList();
                    // First throws when no key starts with "tdmsg", so a page without a message
                    // cell makes the whole method return null through the catch below.
                    var attr = kwpairs.Where(kvp => kvp.Key.StartsWith("tdmsg")).First();
                    // The maximum file count is optional: a missing key gives null, while a
                    // present but non-numeric value makes int.Parse throw and the method return
                    // null.
                    var maxattr = kwpairs.Where(kvp => kvp.Key.StartsWith("hdfMaxFileCnt")).FirstOrDefault();

                    var details = new RemoteSubmissionDetails()
                    {
                        SubmissionNumber = submissionNumber,
                        Documents = documents,
                        MaximumDocumentCount = maxattr == null ? null : (int?)int.Parse(maxattr.Value),
                        Message = HttpUtility.HtmlDecode(attr.Value)
                    };
                    return details;
                }
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
                return null;
            }
        }

        /// <summary>
        /// 提出室を情報をパースする。
        /// </summary>
        /// <param name="response">通信結果。</param>
        /// <param name="courseId">コース ID。</param>
        /// <param name="submissionNumber">提出回数。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        /// <returns>ドキュメント URL コレクション。</returns>
        private static async Task<List<RecentSubmittedDocument>> PerseRecentlySubmittedFilesAsync(HttpResponseMessage response, long courseId, long submissionNumber, CancellationToken cancellationToken)
        {
            try
            {
                response.EnsureSuccessStatusCode();

                string text = await response.ReadAsUtf8StringAsync(cancellationToken);
                var rows = from kvp in PerseKvPairs(text)
                           where kvp.Value.StartsWith("<a href")
                           select kvp;
                List<RecentSubmittedDocument> list =
                    rows.Select(kvp => new RecentSubmittedDocument(courseId, submissionNumber, new Uri(BaseUriHelper.MakeRemoteBaseUriString(kvp.Value)))).ToList();
                return list;
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
                return null;
            }
        }

        /// <summary>
        /// 指定時間以降の提出を取得します。
        /// </summary>
        /// <param name="user">サインイン・ユーザー情報。</param>
        /// <param name="courseId">コース ID。</param>
        /// <param name="submissionNumber">提出回数。</param>
        /// <param name="since">これ以後。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        /// <returns>ドキュメント URL コレクション。</returns>
        public async Task<List<RecentSubmittedDocument>> TryGetRecentlySubmittedFilesAsync(ISignedInUserCore user, long courseId, long submissionNumber, DateTimeOffset since, CancellationToken cancellationToken)
        {
            try
            {
                // The since value is sent as Unix milliseconds so the server returns only files
                // newer than it, avoiding repeated downloads.
                Uri uri = MakeUri(user, "api/coursedetail/submitfilesresult/{0}/{1}/{2}", courseId, submissionNumber, since.ToUnixTimeMillisecondsString());
                using (await this.PrepareSessionAsync(user.SignedInToken, cancellationToken)) { }
                using (HttpResponseMessage response = await _httpClient.ClientGetAsync(uri, cancellationToken))
                {
                    return await PerseRecentlySubmittedFilesAsync(response, courseId, submissionNumber, cancellationToken);
                }
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
                return null;
            }
        }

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
        /// 指定時間以降の全提出室情報を取得します。（この時間は Web 側のタイム・スタンプを元にするので注意）
        /// </summary>
        /// <param name="user">サインイン・ユーザー情報。</param>
        /// <param name="courseId">コース ID。</param>
        /// <param name="since">これ以後。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        /// <returns>ドキュメント URL コレクション。</returns>
        public async Task<List<RecentSubmittedDocument>> TryGetAllRecentlySubmittedFilesAsync(ISignedInUserCore user, long courseId, DateTimeOffset since, CancellationToken cancellationToken)
        {
            try
            {
                // The timestamp is compared with server-side times, so since should come from a
                // previous server value rather than the local clock.
                Uri uri = MakeUri(user, "api/coursedetail/coursefileinfo/{0}/{1}", courseId, since.ToUnixTimeMillisecondsString());
                using (await this.PrepareSessionAsync(user.SignedInToken, cancellationToken)) { }
                using (HttpResponseMessage response = await _httpClient.ClientGetAsync(uri, cancellationToken))
                {
                    return await PerseAllRecentlySubmittedFilesAsync(response, courseId, cancellationToken);
                }
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
                return null;
            }
        }

        /// <summary>
        /// 指定提出回を削除します。
        /// </summary>
        /// <param name="user">サインイン・ユーザー情報。</param>
        /// <param name="courseId">コース ID。</param>
        /// <param name="submissionNumber">削除する提出回。</param>
        /// <param name="cancellationToken">キャンセル通知。</param>
        public async Task DeleteSubmissionAsync(ISignedInUserCore user, long courseId, long submissionNumber, CancellationToken cancellationToken)
        {
            try
            {
                Uri uri = MakeUri(user, "/api/coursedetail/deletecoursesubmit/{0}/{1}", courseId, submissionNumber);
                using (await this.PrepareSessionAsync(user.SignedInToken, cancellationToken)) { }
                // The response is neither checked nor disposed, so a failed status is not
                // reported; only exceptions reach the catch.
                await _httpClient.ClientGetAsync(uri, cancellationToken);
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
            }
        }

        /// <summary>
        /// 指定課題で現在実行されている画面共有（ DravoNia ScreenSharing ）のキーを返す。
        /// 　なおサーバーによっては制御を省いているので、通信に失敗した場合は古いキーが残っている
        /// 可能性がある。検知には状態管理ファイルの最終更新日時を見ること。
        /// </summary>
        /// <param name="user">提出者の認証情報。</param>
        /// <param name="courseId">コース ID。</param>
        /// <param name="cancellationToken">キャンセル通知を受け取るトークン。</param>
        /// <returns>画面共有のキー。なければ null。</returns>
        public async Task<string> TryGetCurrentScreenSharingStateAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
        {
            try
            {
                Uri uri = MakeUri(user, "api/loiloger/getloilolila/{0}", courseId);
                // Screen-sharing calls go straight to SignInAsync; PrepareSessionAsync only
                // forwards to it, so both paths send the same warm-up request.
                using (await this.SignInAsync(user.SignedInToken, cancellationToken)) { }
                using (HttpResponseMessage response = await _httpClient.ClientGetAsync(uri, cancellationToken))
                {
                    // An empty body means no share is running for the course, and returns null
                    // before any JSON parsing.
                    if (response.IsEmptyResponse())
                        return null;

                    string json = await response.ReadAsUtf8StringAsync(cancellationToken);
                    List<RemoteResponseEntry> entries = RemoteRequestResponseConvertHelper.ConvertEntries(json);
                    // Only the entry whose Id equals the empty string is taken; if no entry
                    // matches, the result is null, the same as an empty response.
                    return entries.FirstOrDefault(e => e.Id == "")?.Item;
                }
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
                return null;
            }
        }

        /// <summary>
        /// 指定課題の画面共有状態を開始状態にし、そのタイム・スタンプの有効期限を更新し読み出します。
        /// </summary>
        /// <param name="user">通信ユーザー情報。</param>
        /// <param name="courseId">コース ID。</param>
        /// <param name="data">状態管理対象データの json 表記文字列。</param>
        /// <param name="cancellationToken">キャンセル通知を受け取るトークン。</param>
        public async Task<string> StartScreenSharingAsync(ISignedInUserCore user, long courseId, string data, CancellationToken cancellationToken)
        {
            try
            {
                Uri uri = MakeUri(user, "api/loiloger/putloiloup/{0}/{1}", courseId, this.MakeUtf8HexString(data));
                using (await this.SignInAsync(user.SignedInToken, cancellationToken)) { }
                using (HttpResponseMessage response = await _httpClient.ClientGetAsync(uri, cancellationToken))
                {
                    EnsureSuccessStatusCode(response);
                    return await response.ReadAsUtf8StringAsync(cancellationToken);
                }
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
                return null;
            }
        }

        /// <summary>
        /// 指定課題の画面共有に対して、画面共有各種情報を更新します。
        /// </summary>
        /// <param name="user">通信ユーザー情報。</param>
        /// <param name="screenId">スクリーン ID。</param>
        /// <param name="courseId">コース ID。</param>
        /// <param name="data">リモートのローカルで管理しているデータの情報。</param>
        /// <param name="cancellationToken">キャンセル通知。</param>
        public async Task UpdateScreenSharingAsync(ISignedInUserCore user, long courseId, string screenId, string data, CancellationToken cancellationToken)
        {
            try
            {
                // The argument order here is screen, course, data, whereas the start call takes
                // course first; the path template fixes the order.
                Uri uri = MakeUri(user, "api/loiloger/putloiloupv/{0}/{1}/{2}", screenId, courseId, this.MakeUtf8HexString(data));
                using (await this.SignInAsync(user.SignedInToken, cancellationToken)) { }
                using (HttpResponseMessage response = await _httpClient.ClientGetAsync(uri, cancellationToken))
                {
                    EnsureSuccessStatusCode(response);
                }
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
            }
        }

        /// <summary>
        /// 指定課題の指定画面共有に対し、有効期限を更新します。
        /// </summary>
        /// <param name="user">通信ユーザー情報。</param>
        /// <param name="screenId">スクリーン ID。</param>
        /// <param name="courseId">コース ID。</param>
        /// <param name="expiration">有効期限（Unix ミリ秒）。</param>
        /// <param name="cancellationToken">キャンセル通知。</param>
        public async Task KeepAliveScreenSharingAsync(ISignedInUserCore user, long courseId, string screenId, long expiration, CancellationToken cancellationToken)
        {
            try
            {
                // The expiration is sent as a raw long in Unix milliseconds and is not checked
                // against the current time.
                Uri uri = MakeUri(user, "api/loiloger/putloiloupr/{0}/{1}/{2}", screenId, courseId, expiration);
                using (await this.SignInAsync(user.SignedInToken, cancellationToken)) { }
                using (HttpResponseMessage response = await _httpClient.ClientGetAsync(uri, cancellationToken))
                {
                    EnsureSuccessStatusCode(response);
                }
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
            }
        }

        /// <summary>
        /// 指定画面共有を終了状態に切り替えます。
        /// </summary>
        /// <param name="screenId">画面共有のキー。</param>
        /// <param name="user">画面共有提供ユーザー情報。</param>
        /// <param name="courseId">コース ID。</param>
        public async Task EndScreenSharingAsync(ISignedInUserCore user, long courseId, string screenId, CancellationToken cancellationToken)
        {
            try
            {
                // Ending uses the same putloiloup path as starting but with three segments,
                // course, Sid and screen, rather than course and data.
                Uri uri = MakeUri(user, "api/loiloger/putloiloup/{0}/{1}/{2}", courseId, user.Sid, screenId);
                using (await this.SignInAsync(user.SignedInToken, cancellationToken)) { }
                // The end response is disposed without a status check, so a failed end is not
                // reported.
                using (await _httpClient.ClientGetAsync(uri, cancellationToken)) { }
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
            }
        }

        /// <summary>
        /// 画面共有対象ドキュメントをアップロードします。
        /// </summary>
        /// <param name="user">通信ユーザー情報。</param>
        /// <param name="uploadPackage">アップロードするパッケージ。</param>
        /// <param name="cancellationToken">キャンセル通知。</param>
        /// <param name="progress">進捗通知。</param>
        /// <returns>正常終了した場合はサーバーが返した値。失敗した場合は -1。</returns>
        public async Task<long> UploadScreenSharingTemporaryDocumentAsync(ISignedInUserCore user, IScreenSharingDocumentUploadPackage uploadPackage, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            try
            {
                // All eight path segments go through LongString, including the storage file
                // itself, so the path depends on how that extension renders each value.
                Uri uri = MakeUri(user,
                    "api/loiloger/uploadloilofile/{0}/{1}/{2}/{3}/{4}/{5}/{6}/{7}",
                    uploadPackage.StorageFile.LongString(),
                    uploadPackage.MediaTypeCode.LongString(),
                    uploadPackage.Page.LongString(),
                    uploadPackage.Pages.LongString(),
                    uploadPackage.Angle.LongString(),
                    uploadPackage.CourseId.LongString(),
                    user.Sid.LongString(),
                    uploadPackage.ScreenId.LongString());
                using (await this.SignInAsync(user.SignedInToken, cancellationToken)) { }
                // The form field name is "upfile", and the file name carries page, page count and
                // angle so each uploaded page stays distinct.
                using (var response = await _httpClient.ClientStorageFileUploadAsync(uri, uploadPackage.StorageFile, "upfile", cancellationToken,
                    uploadPackage.StorageFile.MakeArtculatedFileName(uploadPackage.Page, uploadPackage.Pages, uploadPackage.Angle), progress))
                {
                    EnsureSuccessStatusCode(response);
                    var content = await response.ReadAsUtf8StringAsync(cancellationToken);
                    // The body is parsed as a long; a parse failure or any other error falls
                    // through to the catch and yields -1.
                    return await content.ParseAsLongAsync(cancellationToken);
                }
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
                return -1L;
            }
        }

        /// <summary>
        /// 資料送信準備中の通知処理を行います。
        /// </summary>
        /// <param name="user">通知を行うユーザー情報。</param>
        /// <param name="courseId">コース ID。</param>
        /// <param name="screenId">画面共有スクリーン ID。</param>
        /// <param name="cancellationToken">キャンセル通知。</param>
        public async Task NotifyScreenSharingPreparingAsync(ISignedInUserCore user, long courseId, string screenId, CancellationToken cancellationToken)
        {
            try
            {
                // Only the screen ID is sent; courseId is accepted but not used in the request.
                Uri uri = MakeUri(user, "api/loiloger/putloiloupu/{0}", screenId);
                using (await this.PrepareSessionAsync(user.SignedInToken, cancellationToken)) { }
                using (HttpResponseMessage response = await _httpClient.ClientGetAsync(uri, cancellationToken))
                {
                    EnsureSuccessStatusCode(response);
                }
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
            }
        }

        /// <summary>
        /// 資料送信準備完了の通知処理を行います。
        /// </summary>
        /// <param name="user">通知を行うユーザー情報。</param>
        /// <param name="courseId">コース ID。</param>
        /// <param name="screenId">画面共有スクリーン ID。</param>
        /// <param name="cancellationToken">キャンセル通知。</param>
        public async Task NotifyScreenSharingReadiedAsync(ISignedInUserCore user, long courseId, string screenId, CancellationToken cancellationToken)
        {
            try
            {
                Uri uri = MakeUri(user, "api/loiloger/putuploadfinish/{0}", screenId);
                using (await this.PrepareSessionAsync(user.SignedInToken, cancellationToken)) { }
                using (HttpResponseMessage response = await _httpClient.ClientGetAsync(uri, cancellationToken))
                {
                    EnsureSuccessStatusCode(response);
                }
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
            }
        }

        /// <summary>
        /// 資料閲覧の準備ができたユーザーを取得します。
        /// </summary>
        /// <param name="user">取得を行うユーザー情報。</param>
        /// <param name="courseId">コース ID。</param>
        /// <param name="screenId">画面共有スクリーン ID。</param>
        /// <param name="cancellationToken">キャンセル通知。</param>
        public async Task<List<RemoteScreenSharingReadyState>> GetScreenSharingReadiedUsersAsync(ISignedInUserCore user, long courseId, string screenId, CancellationToken cancellationToken)
        {
            try
            {
                // The list of ready users comes back as JSON; null means the request or parse
                // failed, not that nobody is ready.
                Uri uri = MakeUri(user, "api/loiloger/getuploadfinish/{0}", screenId);
                using (await this.SignInAsync(user.SignedInToken, cancellationToken)) { }
                using (HttpResponseMessage response = await _httpClient.ClientGetAsync(uri, cancellationToken))
                {
                    EnsureSuccessStatusCode(response);
                    string json = await response.ReadAsUtf8StringAsync(cancellationToken);
                    List<RemoteScreenSharingReadyState> states = RemoteRequestResponseConvertHelper.ConvertReadyStates(json);
                    return states;
                }
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
                return null;
            }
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
