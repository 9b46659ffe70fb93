using QuataTix.Models.Cards.Metadata;
using QuataTix.Models.Log;
using QuataTix.Models.Remote;
using QuataTix.Resources.Text;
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
        /// サインアウト
        /// </summary>
        /// <param name="user">ユーザ</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        public async Task SignOutAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            var urlHelper = new BingSchoolUrlHelper(user.SchoolCode);
            var uri = urlHelper.SecKey(user.SecretKey)
                               .LogOut()
                               .CreateUri();

            // The client is disposed once the sign-out request completes. The second argument,
            // true, is passed here and in the refresh request for the user settings, while the
            // group and teacher requests use the default.
            using (var httpClient = this.CreateHttpClientOfRequestHeader(user, true))
            {
                // Sign-out goes straight through this client without the token fallback or renewal
                // used by the other requests, so an authentication failure is thrown as it is.
                var response = await httpClient.GetAsync(uri).AsTask(cancellationToken);
                HttpResponseMessageParser.ValidateStatusCode(response);
            }
        }

        /// <summary>
        /// サインインユーザの情報を最新にする
        /// </summary>
        /// <param name="user">ユーザ</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>サインインユーザ</returns>
        public async Task<ISignedInUserCore> RefreshSignedInUserIfPossibleAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            //サインインユーザ
            var signedInUserNode = this.UnsafeRunGenericUserFunctionAsync((t, c) =>
            {
                var urlHelper = new BingSchoolUrlHelper(user.SchoolCode);
                var uri = urlHelper.UrlInfoSideUserSettings(user.SecretKey)
                                   .CreateUri();
                // The user settings URL takes user.SecretKey from the outer user, not from the
                // token t, so every retried token requests the same URL.
                return this.CreateHttpClientOfRequestHeader(t, true).GetAsync(uri).AsTask(c);

            }, user, cancellationToken);

            //グレードユーザグループ
            var gradeNode = this.GenericUserListGradeUserGroupsAsync(user, cancellationToken);

            //一般ユーザグループ
            var groupNode = this.ListUserGroupsAsync(user, cancellationToken);

            // The user settings, grade groups and ordinary groups are fetched concurrently.
            // Results are read only after all three have finished, so a single failure fails the
            // whole refresh.
            await Task.WhenAll(signedInUserNode, gradeNode, groupNode);

            return this.CreateRefreshedSignedInUser(user, signedInUserNode.Result, gradeNode.Result, groupNode.Result);
        }

        /// <summary>
        /// 一般ユーザでリモートのグレードユーザグループを取得する
        /// </summary>
        /// <param name="user">ユーザ</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>リモートのグレードユーザグループ</returns>
        public async Task<List<RemoteGrade>> GenericUserListGradeUserGroupsAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            var response = await this.UnsafeRunGenericUserFunctionAsync((t, c) =>
            {
                var urlHelper = new BingSchoolUrlHelper(user.SchoolCode);
                // Grade groups are looked up with GradeSecKey, while ordinary groups and members
                // use GenericUserSecKey, both taken from whichever token is being tried.
                var uri = urlHelper.UrlInfoGradeUserGroups(t.GradeSecKey, t.SchoolKey)
                                   .CreateUri();
                return this.CreateHttpClientOfRequestHeader(t).GetAsync(uri).AsTask(c);

            }, user, cancellationToken);

            var jsonText = await response.Content.ReadAsStringAsync();
            var resultDto = JsonConvert.DeserializeObject<RemoteUserGroupResultDto>(jsonText);

            // Each grade is tagged with the caller's SchoolCode, not the school of the token that
            // succeeded.
            return resultDto.userGroups.Select(x => new RemoteGrade(x, user.SchoolCode)).ToList();
        }

        /// <summary>
        /// 一般ユーザ権限でユーザーグループ リストを取得する
        /// </summary>
        /// <param name="user">ユーザ</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>一般ユーザ権限で取得したユーザーグループ リスト</returns>
        public async Task<List<RemoteUserGroup>> ListUserGroupsAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            var response = await this.UnsafeRunGenericUserFunctionAsync((t, c) =>
            {
                var urlHelper = new BingSchoolUrlHelper(user.SchoolCode);
                var uri = urlHelper.UrlInfoUserGroups(t.GenericUserSecKey, t.SchoolKey)
                                   .CreateUri();
                return this.CreateHttpClientOfRequestHeader(t).GetAsync(uri).AsTask(c);

            }, user, cancellationToken);

            var jsonText = await response.Content.ReadAsStringAsync();
            var resultDto = JsonConvert.DeserializeObject<RemoteUserGroupResultDto>(jsonText);

            return resultDto.userGroups.Select(x => new RemoteUserGroup(x, user.SchoolCode)).ToList();
        }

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

        /// <summary>
        /// グループ内のユーザ数を取得する
        /// </summary>
        /// <param name="user">ユーザ</param>
        /// <param name="userGroupId">ユーザグループID</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>グループ内のユーザ数</returns>
        public async Task<int> CountUsersInGroupAsync(ISignedInUserCore user, long userGroupId, CancellationToken cancellationToken)
        {
            var response = await this.UnsafeRunGenericUserFunctionAsync((t, c) =>
            {
                var urlHelper = new BingSchoolUrlHelper(user.SchoolCode);
                var uri = urlHelper.UrlInfoUser_userGroup(t.GenericUserSecKey, t.SchoolKey, userGroupId)
                                   .CreateUri();
                return this.CreateHttpClientOfRequestHeader(t).GetAsync(uri).AsTask(c);

            }, user, cancellationToken);

            var jsonText = await response.Content.ReadAsStringAsync();
            var resultDto = JsonConvert.DeserializeObject<RemoteUser_userGroupResultDto>(jsonText);

            // userCount is sent as a string. int.Parse throws on an empty, non-numeric or
            // out-of-range value, for example "12" gives 12 but "" throws.
            return int.Parse(resultDto.userGroup.userCount.userCount);
        }

        /// <summary>
        /// 一般ユーザのパスワードとの一致確認し、不一致なら例外を起こす
        /// </summary>
        /// <param name="user">ユーザ</param>
        /// <param name="teacherPassword">先生パスワード</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        public async Task GenericUserValidateTeacherPasswordAsync(ISignedInUserCore user, string teacherPassword, CancellationToken cancellationToken)
        {
            var response = await this.UnsafeRunGenericUserFunctionAsync((t, c) =>
            {
                var url = new BingSchoolUrlHelper(user.SchoolCode)
                    .VerifyButlerPassword(t.GenericUserSecKey, t.SchoolKey, teacherPassword)
                    .CreateUri();

                return this.CreateHttpClientOfRequestHeader(t).GetAsync(url).AsTask(c);
            }, user, cancellationToken);

            // Unauthorized is passed to the validation here, so a wrong teacher password surfaces
            // as that status check's outcome.
            HttpResponseMessageParser.ValidateStatusCode(response, HttpStatusCode.Unauthorized);
        }

        /// <summary>
        /// 一般ユーザでリモートの先生のユーザを取得する
        /// </summary>
        /// <param name="user">ユーザ</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>先生のユーザ</returns>
        public async Task<List<UserTag>> GenericUserListTeachersAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            var response = await this.UnsafeRunGenericUserFunctionAsync((t, c) =>
            {
                var urlHelper = new BingSchoolUrlHelper(user.SchoolCode);
                var uri = urlHelper.UrlInfoTeachers(t.GenericUserSecKey, t.SchoolKey)
                                   .CreateUri();
                return this.CreateHttpClientOfRequestHeader(t).GetAsync(uri).AsTask(c);

            }, user, cancellationToken);

            // The status is checked again even though the runner already validated it.
            HttpResponseMessageParser.ValidateStatusCode(response);

            var jsonText = await response.Content.ReadAsStringAsync();
            var resultDto = JsonConvert.DeserializeObject<RemoteTeacherResultDto>(jsonText);

            return resultDto.users.Select(x => new UserTag(x.userNickname, x.userName, x.federationUserId, x.userId)).ToList();
        }

        #region 代理ログイン


        /// <summary>
        /// チェック無しで代理ログインします
        /// </summary>
        /// <param name="userToken">使用者のトークン</param>
        /// <param name="impersonateUserId">代理ログインを行うユーザのID</param>
        /// <param name="genericTeacherPassword">代理ログインを行うユーザの汎用ユーザ教師パスワード</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        private async Task<HttpResponseMessage> UncheckImpersonateAsync(SignedInToken userToken, long impersonateUserId, SecretText genericTeacherPassword, CancellationToken cancellationToken)
        {
            return await this.UnsafeRunGenericUserFunctionAsync((t, c) =>
            {
                // The school comes from the token's Profile.SchoolId, not from a SchoolCode, and
                // the impersonated user's ID goes into the URL path.
                var url = new BingSchoolUrlHelper(t.Profile.SchoolId)
                    .SecKey(t.GenericUserSecKey)
                    .PasswordBouncer(impersonateUserId)
                    .ImprsBySchoolUser()
                    .CreateUri();

                var postData = new ImpersonateParam(genericTeacherPassword);

                // Validate runs before any request is sent, so an invalid password parameter fails
                // without reaching the network.
                postData.Validate();

                return this.CreateHttpClientOfRequestHeader(t)
                           .PostCommonAsync(url, postData, cancellationToken);

            }, userToken, cancellationToken);
        }

        /// <summary>
        /// 代理ログインを行います
        /// </summary>
        /// <param name="user">使用者のトークン</param>
        /// <param name="impersonateUserId">代理ログインを行うユーザのID</param>
        /// <param name="genericTeacherPassword">代理ログインを行うユーザの汎用ユーザ教師パスワード</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        public async Task ImpersonateAsync(ISignedInUserCore user, long impersonateUserId, SecretText genericTeacherPassword, CancellationToken cancellationToken)
        {
            // The result is discarded. A failure shows up only as an exception from the runner.
            await this.UncheckImpersonateAsync(new SignedInToken(user), impersonateUserId, genericTeacherPassword, cancellationToken);
        }
        #endregion

        #region リクエスト メソッド

        /// <summary>
        /// 認証失敗時に自動で再認証を試みるトークンを作る
        /// </summary>
        /// <param name="user">認証情報、HttpClientHandlerに使わない</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>認証されたトークン</returns>
        private async Task<SignedInToken> UnsafeRenewalGenericTokenAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            //一般ユーザトークン
            var token = new SignedInToken();

            //２つ未指定？
            if (User.Current == null
             || User.Current.SignedInToken == null)
            {
                //ユーザ情報を取得する
                var signedInUserNode = this.ListPalmsignedInUsersAsync(user, cancellationToken);

                //グレードユーザグループ
                var gradeNode = this.GenericUserListGradeUserGroupsAsync(user, cancellationToken);

                //一般ユーザグループ
                var groupNode = this.ListUserGroupsAsync(user, cancellationToken);

                // The three lookups run in parallel, and the first fault surfaces through WhenAll
                // before any Result is read.
                await Task.WhenAll(signedInUserNode, gradeNode, groupNode);

                // Item2 and Item1 of the user lookup go into the constructor in swapped order. Any
                // change to that tuple has to keep this mapping.
                token = new SignedInToken(signedInUserNode.Result.Item2, signedInUserNode.Result.Item1, gradeNode.Result, groupNode.Result);
            }
            else
            {
                var signedInUserNode = this.ListPalmsignedInUsersAsync(User.Current, cancellationToken);

                //グレードユーザグループ
                var gradeNode = this.GenericUserListGradeUserGroupsAsync(User.Current, cancellationToken);

                //一般ユーザグループ
                var groupNode = this.ListUserGroupsAsync(User.Current, cancellationToken);

                await Task.WhenAll(signedInUserNode, gradeNode, groupNode);

                token = new SignedInToken(user, User.Current, signedInUserNode.Result.Item2, signedInUserNode.Result.Item1, gradeNode.Result, groupNode.Result);
            }

            return token;
        }

        /// <summary>
        /// 認証失敗時に自動で再認証を試みるトークンを作る
        /// </summary>
        /// <param name="user">認証情報、HttpClientHandlerに使わない</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>認証されたトークン</returns>
        private async Task<SignedInToken> RenewalGenericTokenAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            return await this.UnsafeRenewalGenericTokenAsync(user, cancellationToken);
        }

        /// <summary>
        /// 認証失敗時に自動で再認証を試みるトークンを作る
        /// </summary>
        /// <param name="user">認証情報、HttpClientHandlerに使わない</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>認証されたトークン</returns>
        private async Task<SignedInToken> RenewalPersonalTokenAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            //授業
            var courseNode = this.ListCoursesForStudentAsync(user, false, cancellationToken);

            //教科
            var subjectNode = this.ListSubjectAsync(user, cancellationToken);

            await Task.WhenAll(courseNode, subjectNode);

            // The null-conditional means a null course result gives a null course list rather than
            // an exception. The categories of every course are flattened into one list.
            var courses = courseNode.Result?.Select(x => x.Category).SelectMany(x => x).ToList();
            var subject = subjectNode.Result;

            return new SignedInToken(user, courses, subject);
        }

        /// <summary>
        /// 認証されたHttpResponseMessageを返す
        /// GenericUserValidateAccessTokenOrFederationUserTokenメソッドで認証状態がおかしくなったら復旧処理
        /// </summary>
        /// <param name="func">HttpClientが実行するメソッド</param>
        /// <param name="user">認証情報、HttpClientHandlerに使わない</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>HttpResponseMessage</returns>
        private async Task<Windows.Web.Http.HttpResponseMessage> UnsafeRunWithAutoRenewalGenericTokenAsync(System.Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> func, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            Windows.Web.Http.HttpResponseMessage response;

            try
            {
                try
                {
                    // The first attempt uses the caller's user. A serialization failure or a
                    // forbidden-token error gets exactly one more attempt, made with a freshly
                    // renewed token.
                    response = await this.RunGenericUserFunctionAsync(func, user, cancellationToken);

                    HttpResponseMessageParser.ValidateStatusCode(response);
                }
                catch (DravoNiaSerializationException)
                {
                    // A serialization failure triggers a renewal only inside the inner try. If the
                    // retry also fails to deserialize, the exception is not caught again and
                    // reaches the caller.
                    var token = await this.RenewalGenericTokenAsync(user, cancellationToken);
                    response = await this.RunGenericUserFunctionAsync(func, token, cancellationToken);
                    HttpResponseMessageParser.ValidateStatusCode(response);
                }
            }
            catch (RequestForbiddenAccessTokenAndFederationUserTokenException e)
            {
                // A forbidden-token exception thrown by either the first attempt or the inner
                // retry lands here. It is logged, then one more renewal and request follow, and a
                // failure at that point propagates to the caller.
                LogBookClient.RecordException(e, message: "検索");

                //一般ユーザトークン
                var token = await this.RenewalGenericTokenAsync(user, cancellationToken);

                response = await this.RunGenericUserFunctionAsync(func, token, cancellationToken);

                HttpResponseMessageParser.ValidateStatusCode(response);
            }

            return response;
        }

        /// <summary>
        /// <paramref name="func"/> をBING SCHOOLが業務ユーザでログインしていると仮定して実行してHttpResponseMessageを返す
        /// </summary>
        /// <param name="func">HttpClientが実行するメソッド</param>
        /// <param name="user">ユーザ</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>HttpResponseMessage</returns>
        private async Task<Windows.Web.Http.HttpResponseMessage> RunWithAutoRenewalGenericTokenAsync(System.Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> func, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            return await this.UnsafeRunWithAutoRenewalGenericTokenAsync(func, user, cancellationToken);
        }

        /// <summary>
        /// <paramref name="func"/> をBING SCHOOLが生徒ユーザでログインしていると仮定して実行してHttpResponseMessageを返す
        /// </summary>
        /// <param name="func">HttpClientが実行するメソッド</param>
        /// <param name="user">ユーザ</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>HttpResponseMessage</returns>
        private async Task<Windows.Web.Http.HttpResponseMessage> RunWithAutoRenewalPersonalTokenAsync(System.Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> func, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            return await this.UnsafeRunWithAutoRenewalPersonalTokenAsync(func, user, cancellationToken);
        }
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


        /// <summary>
        /// <paramref name="func"/>を一般ユーザで実行してHttpResponseMessageを返す
        /// </summary>
        /// <param name="func">HttpClientが実行するメソッド</param>
        /// <param name="user">ユーザ</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>HttpResponseMessage</returns>
        private async Task<HttpResponseMessage> RunGenericUserFunctionAsync(System.Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> func, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            return await this.UnsafeRunGenericUserFunctionAsync(func, user, cancellationToken);
        }
        #endregion
        #region 個人ユーザ

        /// <summary>
        /// <paramref name="func"/>をPersonalUserで実行してHttpResponseMessageを返す
        /// </summary>
        /// <param name="func">HttpClientが実行するメソッド</param>
        /// <param name="user">ユーザ</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>HttpResponseMessage</returns>
        private async Task<HttpResponseMessage> RunPersonalUserFunctionAsync(System.Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> func, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // There is no fallback or retry: the caller's user is wrapped once and the request is
            // sent as it is.
            var personalToken = new SignedInToken(user);
            return await func(personalToken, cancellationToken);
        }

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

        /// <summary>
        /// 特定の学校で用いられている授業 リストを取得する
        /// </summary>
        /// <param name="response">HttpResponseMessage結果</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>教科でまとめられた授業のリスト</returns>
        private static async Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> PerseCoursesGroupBySubjectAsync(Windows.Web.Http.HttpResponseMessage response, CancellationToken cancellationToken)
        {
            var jsonText = await response.Content.ReadAsStringAsync();

            //授業リストのDTO
            var resultDto = JsonConvert.DeserializeObject<RemoteCourseResultDto>(jsonText);

            var courses = new List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>();

            // A null courses array in the JSON throws here, so TryList callers get null only for
            // DravoNiaSerializationException and not for this.
            foreach (var dtoCard in resultDto.courses)
            {
                //教科
                var subject = new RemoteSubject(dtoCard.subject);

                // Every group of a course stays under its subject, so one subject can hold several
                // groups.
                courses.Add(new RemoteCourseCategory<RemoteSubject, RemoteUserGroup>(subject, dtoCard.userGroups.Select(x => new RemoteUserGroup(x)).ToList()));
            }

            // 毎回違う順序で返ってくるので念のために Subject.SubjectId の昇順で並び変え
            courses.Sort((x, y) => x.Item1.SubjectId.CompareTo(y.Item1.SubjectId));

            return courses;
        }

        /// <summary>
        /// 特定の学校で用いられている授業 リストを取得する
        /// </summary>
        /// <param name="token">ユーザトークン</param>
        /// <param name="archive">アーカイブモード</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>HttpResponseMessage</returns>
        private async Task<HttpResponseMessage> UncheckListCoursesInSchoolAsync(SignedInToken token, bool archive, CancellationToken cancellationToken)
        {
            var urlHelper = new BingSchoolUrlHelper(token.Profile.SchoolId);
            var uri = urlHelper.UrlInfoCourses(token.GenericUserSecKey, archive)
                               .CreateUri();

            var response = await this.CreateHttpClientOfRequestHeader(token).GetAsync(uri).AsTask(cancellationToken);
            // Validated inside the request so that a bad status throws within the renewal wrapper
            // and can lead to a retry.
            HttpResponseMessageParser.ValidateStatusCode(response);

            return response;
        }

        /// <summary>
        /// 特定の学校で用いられている授業を取得する
        /// </summary>
        /// <param name="user">ユーザ</param>
        /// <param name="archive">アーカイブモード</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>教科でまとめられた授業のリスト</returns>
        public async Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> ListCoursesInSchoolAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken)
        {
            var response = await this.RunWithAutoRenewalGenericTokenAsync((t, c) => this.UncheckListCoursesInSchoolAsync(t, archive, c), user, cancellationToken);

            HttpResponseMessageParser.ValidateStatusCode(response);

            return await PerseCoursesGroupBySubjectAsync(response, cancellationToken);

        }

        /// <summary>
        /// 特定の学校で用いられている授業を取得する
        /// パースに失敗した場合はnullを返す
        /// </summary>
        /// <param name="user">ユーザ</param>
        /// <param name="archive">アーカイブモード</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>教科でまとめられた授業のリスト</returns>
        public async Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> TryListCoursesInSchoolAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken)
        {
            var response = await this.RunWithAutoRenewalGenericTokenAsync((t, c) => this.UncheckListCoursesInSchoolAsync(t, archive, c), user, cancellationToken);

            try
            {
                // Only parse failures become null. Request failures from the runner still throw.
                return await PerseCoursesGroupBySubjectAsync(response, cancellationToken);
            }
            catch (DravoNiaSerializationException)
            {
                return null;
            }
        }
        /// <summary>
        /// 先生のアカウントでログを取得する
        /// </summary>
        /// <param name="token">ユーザトークン</param>
        /// <param name="archive">アーカイブモード</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>HttpResponseMessage</returns>
        private async Task<HttpResponseMessage> UncheckListCoursesForTeacherAsync(SignedInToken token, bool archive, CancellationToken cancellationToken)
        {
            var helper = new BingSchoolUrlHelper(token.Profile.SchoolId);

            helper.SecKey(token.GenericUserSecKey)
                  .UserId(token.Profile.UserId)
                  .Courses(archive);
            var uri = helper.CreateUri();

            // CreateHttpClient is used here instead of CreateHttpClientOfRequestHeader, so this
            // request goes out without the header variant that the other calls use.
            return await this.CreateHttpClient(token).GetAsync(uri).AsTask(cancellationToken);
        }

        /// <summary>
        /// 学校で用いられているコースカードのリストを取得する
        /// </summary>
        /// <param name="user">ユーザ</param>
        /// <param name="archive">アーカイブモード</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>教科でまとめられた授業のリスト</returns>
        public async Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> ListCoursesForTeacherAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken)
        {
            var response = await this.RunWithAutoRenewalGenericTokenAsync((t, c) => this.UncheckListCoursesForTeacherAsync(t, archive, c), user, cancellationToken);

            HttpResponseMessageParser.ValidateStatusCode(response);

            return await PerseCoursesGroupBySubjectAsync(response, cancellationToken);
        }

        /// <summary>
        /// 学校で用いられているコースカードのリストを取得する
        /// パースに失敗した場合はnullを返す
        /// </summary>
        /// <param name="user">ユーザ</param>
        /// <param name="archive">アーカイブモード</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>教科でまとめられた授業のリスト</returns>
        public async Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> TryListCoursesForTeacherAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken)
        {
            var response = await this.RunWithAutoRenewalGenericTokenAsync((t, c) => this.UncheckListCoursesForTeacherAsync(t, archive, c), user, cancellationToken);

            try
            {
                return await PerseCoursesGroupBySubjectAsync(response, cancellationToken);
            }
            catch (DravoNiaSerializationException)
            {
                return null;
            }
        }

        /// <summary>
        /// 授業リストのDTOからユーザグループ授業のリストの授業に変換する
        /// </summary>
        /// <param name="response">HttpResponseMessageのレスポンス</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>ユーザグループ授業のリスト</returns>
        private static async Task<List<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>>> PerseCoursesGroupByUserGroupAsync(Windows.Web.Http.HttpResponseMessage response, CancellationToken cancellationToken)
        {
            var jsonText = await response.Content.ReadAsStringAsync();

            var resultDto = JsonConvert.DeserializeObject<RemoteCourseResultDto>(jsonText);

            var courses = new List<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>>();

            foreach (var dtoCard in resultDto.courses)
            {
                // Only the first user group of each course is used. A course with no groups throws
                // an index error here.
                var group = new RemoteUserGroup(dtoCard.userGroups[0]);

                // The pair is keyed by group here, the reverse of PerseCoursesGroupBySubjectAsync,
                // so the same JSON gives one entry per course instead of one per subject.
                courses.Add(new RemoteCourseCategory<RemoteUserGroup, RemoteSubject>(group, new RemoteSubject(dtoCard.subject)));
            }

            // 毎回違う順序で返ってくるので念のために UserGroup.UserGroupId の昇順で並び変え
            courses.Sort((x, y) => x.Item1.UserGroupId.CompareTo(y.Item1.UserGroupId));

            return courses;
        }

        /// <summary>
        /// 生徒ユーザでリモートの授業を取得する
        /// </summary>
        /// <param name="token">ユーザトークン</param>
        /// <param name="archive">アーカイブモード</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>HttpResponseMessage</returns>
        private async Task<HttpResponseMessage> UncheckListCoursesForStudentAsync(SignedInToken token, bool archive, CancellationToken cancellationToken)
        {
            var helper = new BingSchoolUrlHelper(token.Profile.SchoolId);

            helper.SecKey(token.GenericUserSecKey)
                  .UserId(token.Profile.UserId)
                  .GroupCourses(archive);

            var uri = helper.CreateUri();

            // The path differs from the teacher listing only by GroupCourses, and the user's own
            // UserId is sent with the generic key.
            return await this.CreateHttpClient(token).GetAsync(uri).AsTask(cancellationToken);
        }
        #endregion
    }
}
