/*
 * Adds to the partial RemoteClientService a personal-user request that lists a course's temporary
 * teachers. It builds a signed-in API URI from the token and course id, issues the GET through
 * RunPersonalUserFunctionAsync, checks the status, then turns each JSON array element into a
 * RemoteUser with the Teacher role.
 */
using QuataTix.Models.Cards.Metadata;
using QuataTix.Models.Remote;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using Windows.Data.Json;
using Windows.Web.Http;
using Windows.Web.Http.Filters;

namespace QuataTix.Services.Remote
{
    /// <summary>
    /// 遠隔サービスクライアント
    /// </summary>
    public sealed partial class RemoteClientService : IRemoteClientService, System.IDisposable
    {

        /// <summary>
        /// 一般ユーザでユーザグループに所属しているユーザを取得する
        /// </summary>
        public Task<List<UserTag>> GenericUserListUsersInGroupAsync(ISignedInUserCore user, long userGroupId, CancellationToken cancellationToken) => GenericUserListUsersInGroupAsync(userGroupId, user, cancellationToken);
        #region 代理ログイン
        #endregion
        #region リクエスト メソッド
        #endregion

        #region 汎用ユーザ

        /// <summary>
        /// <paramref name="func"/>をGenericUserで実行してHttpResponseMessageを返す
        /// </summary>
        private Task<HttpResponseMessage> UnsafeRunGenericUserFunctionAsync(System.Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> func, ISignedInUserCore user, CancellationToken cancellationToken) => UnsafeRunWithAutoRenewalGenericTokenAsync(func, user, cancellationToken);
        #endregion
        #region 個人ユーザ

        /// <summary>
        /// コースの一時的な先生ユーザを取得する。id が 0 のものと自分自身は除かれる。
        /// </summary>
        public async Task<List<RemoteUser>> GetTemporaryTeachersInCourseAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
        {
            // The lambda receives the token from RunPersonalUserFunctionAsync; the placeholders
            // {0} and {1} line up with the AuthToken and courseId arguments that follow, and the
            // using disposes the response once parsing ends.
            using (var response = await RunPersonalUserFunctionAsync((userToken, cancelToken) =>
                _httpClient.HookGetAsync(ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{1}/temporary_teachers?auth_token={0}", userToken.AuthToken, courseId), cancelToken),
                user, cancellationToken))
            {
                EnsureSuccessStatusCode(response);
                var json = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(json);
                var teachers = new List<RemoteUser>();
                // The body must parse as a JSON array, and GetObject throws on any element that is
                // not an object.
                foreach (var value in JsonArray.Parse(json))
                {
                    var item = value.GetObject();
                    var id = item.SafeGetNamedInt64("id");
                    // For ids 0, 15 and the caller's own id, only the entry with id 15 becomes a
                    // RemoteUser.
                    if (id == 0 || id == user.PersonalUser.Id) continue;
                    // The domain comes from the signed-in user, not from the JSON, and the role is
                    // fixed to Teacher.
                    teachers.Add(new RemoteUser(new SignInId(item.SafeGetNamedString("username"), user.PersonalUser.SignInId.Domain),
                        id, item.SafeGetNamedString("first_name"), item.SafeGetNamedString("last_name"), item.SafeGetNamedString("lang"), Role.Teacher));
                }
                // Entries stay in array order, and an empty array yields an empty list.
                return teachers;
            }
        }
        #endregion
    }
}
