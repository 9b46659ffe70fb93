using QuataTix.Models.Cards.Metadata;
using QuataTix.Models.Remote;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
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
        /// <param name="user">ユーザ</param>
        /// <param name="userGroupId">ユーザグループID</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>ユーザグループのユーザ</returns>
        public async Task<List<UserTag>> GenericUserListUsersInGroupAsync(ISignedInUserCore user, long userGroupId, CancellationToken cancellationToken)
        {
            var response = await this.UnsafeRunGenericUserFunctionAsync((t, c) =>
            {
                var urlHelper = new BingSchoolUrlHelper(user.SchoolCode);
                var uri = urlHelper.UrlInfoUserGroup(t.GenericUserSecKey, t.SchoolKey, userGroupId)
                                   .CreateUri();
                return this.CreateHttpClientOfRequestHeader(t).GetAsync(uri).AsTask(c);

            }, user, cancellationToken);

            var jsonText = await response.Content.ReadAsStringAsync();
            var resultDto = JsonConvert.DeserializeObject<RemoteUser_userGroupResultDto>(jsonText);

            // If the group has no users array in the JSON, the Select throws rather than returning
            // an empty list.
            return resultDto.userGroup.users.Select(x => new UserTag(x.userNickname, x.userName, x.federationUserId, x.userId)).ToList();
        }
        #region 代理ログイン
        #endregion
        #region リクエスト メソッド
        #endregion

        #region 汎用ユーザ

        /// <summary>
        /// <paramref name="func"/>をGenericUserで実行してHttpResponseMessageを返す
        /// </summary>
        /// <param name="func">HttpClientが実行するメソッド</param>
        /// <param name="user">ユーザ</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>HttpResponseMessage</returns>
        private async Task<HttpResponseMessage> UnsafeRunGenericUserFunctionAsync(System.Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> func, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // Up to three tokens are tried in this order: the caller's own token, one built from
            // User.Current alone, and one combining both. The last two exist only when
            // User.Current is set. A null user falls back to a new SignedInUser, so the first
            // token is always present.
            var originalToken = new SignedInToken(user ?? new SignedInUser());
            var sideToken = User.Current == null ? null : new SignedInToken(User.Current);
            var signedInToken = User.Current == null ? null : new SignedInToken(user ?? new SignedInUser(), User.Current);

            var tokens = new List<SignedInToken>() { originalToken, sideToken, signedInToken };

            // Drops the null entries so that when User.Current is null the loop only tries the
            // caller's own token.
            tokens.RemoveAll(t => t == null);

            foreach (var token in tokens)
            {
                // Every token in the list is tried one after another, so a single call can send up
                // to three requests before one is accepted.
                HttpResponseMessage response = await func(token, cancellationToken);

                // A bad status code throws here, so a failing token ends the loop instead of
                // moving on to the next one. Only the renewed-token marker in the user name causes
                // a skip.
                HttpResponseMessageParser.ValidateStatusCode(response);

                var responseUserName = await HttpResponseMessageParser.SilentUserNameAsync(response);
                // The response still succeeds when the token was renewed. That case is detected
                // only by finding TextResources.AccessTokenOrFederationUserTokenRenewed inside the
                // returned user name, and such a response is never returned to the caller.
                var isAccessTokenOrFederationUserTokenRenewed = 0 <= responseUserName.IndexOf(TextResources.AccessTokenOrFederationUserTokenRenewed);

                //このトークンでは無理だった
                if (isAccessTokenOrFederationUserTokenRenewed == true)
                {
                    continue;
                }

                //正しいトークン
                return response;
            }

            // This is reached only when every token came back with the renewed marker.
            // UnsafeRunWithAutoRenewalGenericTokenAsync calls back into this method through
            // RunGenericUserFunctionAsync, so the two methods recurse as long as the server keeps
            // answering with the marker.
            return await this.UnsafeRunWithAutoRenewalGenericTokenAsync(func, user, cancellationToken);
        }
        #endregion
        #region 個人ユーザ

        /// <summary>
        /// 特定の学校で用いられている全学年のリモートの先生ユーザを取得する
        /// </summary>
        /// <param name="user">ユーザ</param>
        /// <param name="courseId">コースID</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>特定の学校で用いられている全学年のリモートの先生ユーザ</returns>
        public async Task<List<RemoteUser>> GetTemporaryTeachersInCourseAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
        {
            //授業リストのレスポンス
            var response = await this.UnsafeRunGenericUserFunctionAsync((t, c) =>
            {
                var urlHelper = new BingSchoolUrlHelper(user.SchoolCode);
                var uri = urlHelper.UrlGetCourseTemporaryTeacherUsers(courseId)
                                   .CreateUri();

                return this.CreateHttpClientOfRequestHeader(t).GetAsync(uri).AsTask(c);

            }, user, cancellationToken);

            HttpResponseMessageParser.ValidateStatusCode(response);

            var jsonText = await response.Content.ReadAsStringAsync();
            var resultDto = JsonConvert.DeserializeObject<CourseTemporaryTeacherUsersResultDto>(jsonText);

            // Temporary teachers are built from the family and given name fields (sei, mei), not
            // the nickname used for other user lists.
            return resultDto.temporaryTeacher.Select(dto => new RemoteUser(dto.userInfo.sei, dto.userInfo.mei, dto.userInfo.federationUserId, dto.userInfo.userId)).ToList();
        }
        #endregion
    }
}
