/*
 * Talks to the courseware server on behalf of one signed-in user: it marks a document as read, and
 * it fetches one page of submission headlines for a course. Both public methods hand a request
 * lambda to RunPersonalUserFunctionAsync, which supplies the user's token and a cancellation
 * token. Each then passes the response to EnsureSuccessStatusCode. For listing,
 * UncheckListSubmissionHeadlineAsync builds the query string. PerseSubmissionListAsync then turns
 * the JSON body into a SubmissionList that carries a server clock and the before cursor for the
 * next page.
 */
namespace QuataTix.Services.Remote
{
    using System;
    using System.Linq;
    using DravoNia.Foundation;
    using DravoNia.Logging;
    using Windows.Data.Json;

    /// <summary>
    /// 教材ネットワークにおける通信サービスです。
    /// </summary>
    public sealed partial class RemoteClientService : IRemoteClientService, System.IDisposable
    {
        /// <summary>
        /// ノートブックを既読としてマークします。
        /// </summary>
        /// <param name="documentId">ドキュメント ID</param>
        /// <param name="user">サインインしたユーザの詳細</param>
        /// <param name="cancellationToken">正常に終了するかキャンセルが要求されたときに完了した状態に設定されるキャンセル トークン。</param>
        /// <returns>非同期操作を表すタスク。</returns>
        public async System.Threading.Tasks.Task MarkDocumentAsReadAsync(Models.Remote.ISignedInUserCore user, long documentId, System.Threading.CancellationToken cancellationToken)
        {
            // Posts a JSON body holding the user's auth token and the action "read" to the mark
            // endpoint for documentId.
            using (var response = await this.RunPersonalUserFunctionAsync(
                (userToken, cancelToken) => this._httpClient.HookPostAsync(ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/documents/{0}/mark", documentId), new MutableHttpJsonContent(new JsonObject { { "auth_token", userToken.AuthToken.SafeCreateStringValue() }, { "action", JsonValue.CreateStringValue("read") } }), cancelToken),
                user,
                cancellationToken))
            {
                // The response body is never read; only the status is passed on before the using
                // block disposes the response.
                this.EnsureSuccessStatusCode(response);
            }
        }

        /// <summary>
        /// 提出一覧を取得します。
        /// </summary>
        /// <param name="courseId">講座のID</param>
        /// <param name="beforeSubmissionNumber">個人用利用者の場合は、提出番号を過去に遡って取得することが出来る。新たな提出番号を指定して、それ以前の提出 を 30件表示する。</param>
        /// <param name="user">サインインしたユーザの詳細</param>
        /// <param name="isMultiSubmissionEnabled">複数回提出の機能がON/OFF</param>
        /// <param name="legacyCurrentSubmissionNumber">旧型「現在の提出」番号</param>
        /// <param name="cancellationToken">正常に終了するかキャンセルが要求されたときに完了した状態に設定されるキャンセル トークン。</param>
        /// <param name="serverClock">サーバ時間計算クラス。 <c>null</c>の場合は、本端末での時刻を使います。</param>
        /// <returns>非同期操作を表すタスク。</returns>
        public async System.Threading.Tasks.Task<Models.Remote.SubmissionList> ListSubmissionHeadlineAsync(
           Models.Remote.ISignedInUserCore user,
           long courseId, 
           bool isMultiSubmissionEnabled,
           long legacyCurrentSubmissionNumber, 
           long? beforeSubmissionNumber, 
           Models.Remote.ServerClock serverClock,
           System.Threading.CancellationToken cancellationToken)
        {
            // A count of 0 is passed, so the request falls back to the default page size of 30.
            using (var response = await this.RunPersonalUserFunctionAsync(
               (userToken, cancelToken) => this.UncheckListSubmissionHeadlineAsync(userToken, courseId, 0, beforeSubmissionNumber, cancelToken),
               user,
               cancellationToken))
            {
                this.EnsureSuccessStatusCode(response);

                // beforeSubmissionNumber is passed on again so the resulting list can record
                // whether the request carried a cursor.
                return await PerseSubmissionListAsync(response, user, isMultiSubmissionEnabled, legacyCurrentSubmissionNumber, beforeSubmissionNumber, serverClock, cancellationToken);
            }
        }


        /// <summary>
        /// 提出を取得します。
        /// </summary>
        /// <param name="token">接続情報</param>
        /// <param name="courseId">講座のID</param>
        /// <param name="count">取得件数</param>
        /// <param name="beforeSubmissionNumber">個人用利用者の場合は、提出番号を過去に遡って取得することが出来る。新たな提出番号を指定して、それ以前の提出 を 30件表示する。</param>
        /// <param name="cancellationToken">正常に終了するかキャンセルが要求されたときに完了した状態に設定されるキャンセル トークン。</param>
        /// <returns>非同期操作を表すタスク。</returns>
        private async System.Threading.Tasks.Task<Windows.Web.Http.HttpResponseMessage> UncheckListSubmissionHeadlineAsync(Models.Remote.SignedInToken token, long courseId, int count, long? beforeSubmissionNumber, System.Threading.CancellationToken cancellationToken)
        {
            // http://<ホスト名>/api/courses/<講座ID>/submissions?auth_token=XXXXXXで、ログイン後の提出リストを取得
            var query = new System.Text.StringBuilder();
            query.AppendFormat("auth_token={0}", token.AuthToken);

            // The before parameter is added only when a cursor exists; otherwise the query carries
            // no paging cursor.
            if (beforeSubmissionNumber.HasValue)
            {
                query.AppendFormat("&before={0}", beforeSubmissionNumber);
            }

            // Any count of zero or less becomes 30; for example, count 0 gives "&count=30" and
            // count 10 gives "&count=10".
            query.AppendFormat("&count={0}", count > 0 ? count : 30);

            // The whole query string, auth token included, fills the {1} slot of the path
            // template, and courseId fills {0}.
            return await this._httpClient.HookGetAsync(ServerApiUriBuilder.GetSignedInServerApiUri(token.ServerInformation, "/api/courses/{0}/submissions?{1}", courseId, query.ToString()), cancellationToken);
        }


        /// <summary>
        /// 提出一覧を取得します。
        /// </summary>
        /// <param name="response">HTTP通信結果</param>
        /// <param name="user">サインインしたユーザの詳細</param>
        /// <param name="isMultiSubmissionEnabled">複数回提出の機能がON/OFF</param>
        /// <param name="legacyCurrentSubmissionNumber">旧型「現在の提出」番号</param>
        /// <param name="beforeSubmissionNumber">個人用利用者の場合は、提出番号を過去に遡って取得することが出来る。新たな提出番号を指定して、それ以前の提出 を 30件表示する。</param>
        /// <param name="serverClock">サーバ時間計算クラス。 <c>null</c>の場合は、本端末での時刻を使います。</param>
        /// <param name="cancellationToken">正常に終了するかキャンセルが要求されたときに完了した状態に設定されるキャンセル トークン。</param>
        /// <returns>提出リストを返す非同期操作を表すタスク。</returns>
        private static async System.Threading.Tasks.Task<Models.Remote.SubmissionList> PerseSubmissionListAsync(
           Windows.Web.Http.HttpResponseMessage response,
           Models.Remote.ISignedInUser user,
           bool isMultiSubmissionEnabled, 
           long legacyCurrentSubmissionNumber,
           long? beforeSubmissionNumber,
           Models.Remote.ServerClock serverClock,
           System.Threading.CancellationToken cancellationToken)
        {
            Models.Remote.ServerClock myClock = serverClock;
            // When the caller gives no clock, a new one pairs the device's current time with the
            // response's Date header.
            if (myClock == null)
            {
                myClock = new Models.Remote.ServerClock(System.DateTimeOffset.Now, response.Headers.Date);
            }

            // The teacher flag is worked out once here and handed to every headline parse.
            bool isTeacher = (user.PersonalUser.Role == Models.Remote.Role.Teacher);

            var json = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
            Log.Debug(json);
            var obj = JsonObject.Parse(json);
            // A missing "oldest" flag reads as false and a missing "submissions" array reads as
            // empty. A bare object therefore yields an empty list with no next cursor.
            bool isOldestSubmission = obj.SafeGetNamedBoolean("oldest", false);
            var submissions = obj.SafeGetNamedArray("submissions", new JsonArray());

            // ServerNow is read once, so every headline is parsed against the same instant.
            System.DateTimeOffset serverNow = myClock.ServerNow;
            var items = submissions
                .Select(entry =>
                {
                    return PeraseSubmissionHeadline(entry.SafeGetObject(), serverNow, isTeacher);
                })
                .Where((entry) =>
                {
                    // Entries that the headline parser rejects come back as null and are dropped
                    // here.
                    return (entry != null);
                })
                .ToList();
            // With multi-submission off, each entry whose number equals
            // legacyCurrentSubmissionNumber is flagged and the rest are set false. With
            // multi-submission on, the flag is left as parsed.
            if (!isMultiSubmissionEnabled)
            {
                foreach (var entry in items)
                {
                    entry.IsLegacyCurrentSubmission = (entry.SubmissionNumber == legacyCurrentSubmissionNumber);
                }
            }

            long? nextPagingBeforeSubmissionNumber = null;
            
            // The cursor comes from the last entry in the order the server sent them. For example,
            // a page ending with submission 71 and oldest false gives 71, which the caller can
            // send back as beforeSubmissionNumber. If oldest is true or no entries survive, the
            // cursor stays null.
            if (!isOldestSubmission && (0 < items.Count))
            {
                nextPagingBeforeSubmissionNumber = items[items.Count - 1].SubmissionNumber;
            }

            // Sorting uses the headline type's own comparison. It runs only after the cursor is
            // fixed, so reordering cannot change the paging number.
            items.Sort();

            // The first argument is true only when the request was made without a before cursor.
            return new Models.Remote.SubmissionList(!beforeSubmissionNumber.HasValue, isOldestSubmission, myClock, items, nextPagingBeforeSubmissionNumber);
        }
    }
}
