/*
 * Wraps each server call in a retry helper that picks a token, renews it once on a 401 response
 * and repeats the request. A public method passes a lambda that builds an HTTP request from a
 * SignedInToken. RunPersonalUserFunctionAsync uses the user's personal token if it has one and
 * otherwise the generic token, while RunGenericUserFunctionAsync always uses the generic token. On
 * a 401 the matching renewal method looks up the signed-in user behind the current token. It
 * obtains a refreshed or replacement token and stores it back on the user through
 * AddPersonalSignInToken or AddGenericSignInToken, so the next call starts with it. The final
 * response is then checked and its JSON parsed into UserTag, RemoteUser or subject-grouped course
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Windows.Web.Http;
using Windows.Storage.Streams;
using Windows.Data.Json;
using Windows.Data.Pdf;
using Windows.Security.Cryptography.Core;
using QuataTix.Logic.Models.Snapshots;
using QuataTix.Logic.Models.Cards.Metadata;
using QuataTix.Logic.Models.Remote;
using DravoNia.Foundation;
using DravoNia.Logging;

using Windows.ApplicationModel.Core;


namespace QuataTix.Logic.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        #region Sign In/Out

        /// <summary>
        /// Openサーバからサインアウトさせます。
        /// </summary>
        /// <param name="user"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public async Task SignOutAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            if (user == null) throw new ArgumentNullException("user");
            // Students go through the personal-token path, which itself falls back to the generic
            // token when no personal token is set. Every other role goes straight to the
            // generic-token path.
            if (user.Role == UserGroupCategories.Student)
            {
                // The empty using block only disposes the response the wrapper hands back. No
                // status is checked, so a failed DELETE does not throw here, although a failed
                // token renewal inside the wrapper still can.
                using (await this.RunPersonalUserFunctionAsync(async (token, _cancellationToken) =>
                {
                    using (var httpClient = this.CreateSigningOutHttpClient(token))
                    using (var response = await httpClient.DeleteAsync(_cancellationToken))
                    {
                        return response;
                    }
                }, user, cancellationToken)) { }
            }
            else
            {
                using (await this.RunGenericUserFunctionAsync(async (token, _cancellationToken) =>
                {
                    using (var httpClient = this.CreateSigningOutHttpClient(token))
                    using (var response = await httpClient.DeleteAsync(_cancellationToken))
                    {
                        return response;
                    }
                }, user, cancellationToken)) { }
            }
        }

        #endregion


        #region Teachers

        /// <summary>
        /// 先生権限を再確認します。
        /// 管理者権限を持つユーザで先生権限を持たない場合、先生パスワードを要求するためです。
        /// </summary>
        /// <param name="user"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public async Task GenericUserValidateTeacherPasswordAsync(ISignedInUserCore user, string teacherPassword, CancellationToken cancellationToken)
        {
            if (user == null) throw new ArgumentNullException("user");

            // The generic-token path applies here, so a 401 first triggers
            // RenewalGenericTokenAsync and one repeat of the password request with the new token.
            using (var validationResponse = await this.RunGenericUserFunctionAsync(async (token, _cancellationToken) =>
            {
                using (var httpClient = this.CreateTeacherPasswordHttpClient(token, teacherPassword))
                using (var response = await httpClient.GetAsync(_cancellationToken))
                {
                    return response;
                }
            }, user, cancellationToken))
            {
                // A rejected password, or a second 401 after renewal, surfaces as an exception
                // from this call. Success returns nothing.
                validationResponse.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// 特定講座に参加している先生のリストを取得します。
        /// </summary>
        /// <param name="user"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public async Task<List<UserTag>> GenericUserListTeachersAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            if (user == null) throw new ArgumentNullException("user");

            // The status is checked after the retry wrapper, so a 401 can first renew the token.
            using (var response = await this.RunPersonalUserFunctionAsync(async (token, _cancellationToken) =>
            {
                using (var httpClient = this.CreateListTeacherHttpClient(token))
                {
                    var teacherResponse = await httpClient.GetAsync(_cancellationToken);
                    return teacherResponse;
                }

            }, user, cancellationToken))
            {
                response.EnsureSuccessStatusCode();
                using (var content = response.Content)
                using (var stream = await content.ReadAsInputStreamAsync())
                using (var reader = new DataReader(stream))
                {
                    // The whole body is loaded into the reader first, so UnconsumedBufferLength on
                    // the next line equals the loaded length and ReadString consumes the entire
                    // JSON text.
                    await reader.LoadAsync((uint)stream.Size);
                    var jsonText = reader.ReadString(reader.UnconsumedBufferLength);
                    var array = JsonArray.Parse(jsonText);
                    // The root must be a JSON array. JsonArray.Parse throws on any other text
                    // before the conversion to UserTag runs.
                    return array.ToUserTagList();
                }
            }
        }

        #endregion


        #region Impersonate

        /// <summary>
        /// このメソッドは特殊です。利用するには細心の注意が必要です。古いアクセストークンを利用するため、リトライを行いません。このメソッドのあとにアクセストークンを更新する前提で使用してください。
        /// </summary>
        /// <param name="userToken"></param>
        /// <param name="impersonateUserId"></param>
        /// <param name="genericTeacherPassword">愛あるノートで借用している先生パスワードを使用する場合は、nullを指定してください。</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task<HttpResponseMessage> UncheckImpersonateAsync(SignedInToken userToken, long impersonateUserId, SecretText genericTeacherPassword, CancellationToken cancellationToken)
        {
            // Unlike ImpersonateAsync, this goes through no renewal wrapper, so a 401 response
            // reaches the caller unchanged together with the token it was sent with.
            if (genericTeacherPassword == null)
            {
                return await this.RunImpersonateHttpClientAsync(userToken, impersonateUserId, cancellationToken);
            }
            else
            {
                return await this.RunImpersonateWithTeacherPasswordHttpClientAsync(userToken, impersonateUserId, genericTeacherPassword, cancellationToken);
            }
        }

        /// <summary>
        /// 指定できるのは子どもユーザのみです。
        /// </summary>
        /// <param name="user"></param>
        /// <param name="impersonateUserId"></param>
        /// <param name="genericTeacherPassword">愛あるノートで借用している先生パスワードを使用する場合は、nullを指定してください。</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public async Task ImpersonateAsync(ISignedInUserCore user, long impersonateUserId, SecretText genericTeacherPassword, CancellationToken cancellationToken)
        {
            if (user == null) throw new ArgumentNullException("user");

            // The personal path is used, or the generic path when the user has no personal token,
            // which allows one renewal and retry on a 401. The final response is disposed without
            // a status check.
            using (await this.RunPersonalUserFunctionAsync(async (token, _cancellationToken) =>
            {
                if (genericTeacherPassword == null)
                {
                    return await this.RunImpersonateHttpClientAsync(token, impersonateUserId, _cancellationToken);
                }
                else
                {
                    return await this.RunImpersonateWithTeacherPasswordHttpClientAsync(token, impersonateUserId, genericTeacherPassword, _cancellationToken);
                }
            }, user, cancellationToken)) { }
        }

        #endregion


        #region Generci User Access Token Refresher

        /// <summary>
        /// Finds the generic access token in one of two ways. It first looks up a generic signed-in
        /// user for user.GenericSignInToken. Failing that, it looks up a personal signed-in user
        /// and extracts the generic token from it. The token is then refreshed unconditionally and
        /// stored on the user. Unlike RenewalGenericTokenAsync, it does no probing, no
        /// school-password fallback and no Cache call. If neither lookup finds a user it throws
        /// ArgumentException, and if the personal user holds no generic token it throws
        /// NotSupportedException.
        /// </summary>
        private async Task<SignedInToken> UnsafeRenewalGenericTokenAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            var genericSignedInUser = await this.TryGetGenericSignedInUserAsync(user.GenericSignInToken);
            SignedInToken genericToken = null;
            if (genericSignedInUser == null)
            {
                var signedInUser = await this.TryGetPersonalSignedInUserAsync(user.GenericSignInToken);
                if (signedInUser == null) throw new ArgumentException("user.GenericSignInToken");

                genericToken = RemoteTokenUtility.FindGenericAccessToken(signedInUser);
                if (genericToken == null) throw new NotSupportedException();
            }
            else
            {
                genericToken = genericSignedInUser.AccessToken;
            }
            var refreshedToken = await genericToken.UnsafeRefreshAsync(cancellationToken);
            user.AddGenericSignInToken(refreshedToken, false);
            return refreshedToken;
        }

        /// <summary>
        /// パーソナルトークンを使用してサーバにデータをリクエストするのではなく、ジェネリックトークンを使用します。古いパーソナルトークンを使用できない場合、時にジェネリックログインに切り替えます。
        /// </summary>
        /// <param name="user"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task<SignedInToken> RenewalGenericTokenAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // The lookup mirrors UnsafeRenewalGenericTokenAsync and throws in the same cases. What
            // follows differs: the existing token is tested rather than refreshed.
            var genericSignedInUser = await this.TryGetGenericSignedInUserAsync(user.GenericSignInToken);

            SignedInToken genericToken = null;
            if (genericSignedInUser == null)
            {
                var signedInUser = await this.TryGetPersonalSignedInUserAsync(user.GenericSignInToken);
                if (signedInUser == null) throw new ArgumentException("user.GenericSignInToken");

                genericToken = RemoteTokenUtility.FindGenericAccessToken(signedInUser);
                if (genericToken == null) throw new NotSupportedException();
            }
            else
            {
                genericToken = genericSignedInUser.AccessToken;
            }

            SignedInToken newGenericToken = null;
            // The token is kept as it is if either probe returns non-null. The probe with true
            // runs first, and the probe with false runs only when the first returns null. When a
            // probe succeeds, the token is stored back on the user without being refreshed.
            if (await genericToken.TryGetUserGroupsInSchoolAsync(true, cancellationToken) != null)
            {
                newGenericToken = genericToken;
            }
            else if (await genericToken.TryGetUserGroupsInSchoolAsync(false, cancellationToken) != null)
            {
                newGenericToken = genericToken;
            }

            // 現在のユーザがSchoolAdministratorとTeacherのどちらでもなかったら、現在のスクールから先生アカウントを探し出してユーザを作りなおす。
            if (newGenericToken == null)
            {
                // A replacement is possible only for a user implementing ISchoolPasswordUser when
                // a hash algorithm name is available. In that case the school password is hashed
                // and posted to create a temporary user, and every other user leaves
                // newGenericToken null.
                var securityUtility = this.SecurityUtility.HashAlgorithmName;
                var schoolPassword = user as ISchoolPasswordUser;
                if (schoolPassword != null && securityUtility != null)
                {
                    var secrueSchoolPassword = securityUtility.CreateHash(schoolPassword.UnsafeSchoolPassword);
                    var content = this.CreateTemporaryUserHttpClient(secrueSchoolPassword, 0, cancellationToken);
                    using (var response = await content.PostAsync(cancellationToken))
                    {
                        // The response body is parsed as a SignedInToken, and the old token's role
                        // and school are copied onto it. If the copied role is null, the new token
                        // is discarded and the fallback below decides the result.
                        newGenericToken = this.JsonParseSignedInToken(await response.Content.ReadAsStringAsync());
                        newGenericToken.Role = genericToken.Role;
                        newGenericToken.School = genericToken.School;
                        if (newGenericToken.Role == null)
                        {
                            newGenericToken = null;
                        }
                    }
                }
                else
                {
                    newGenericToken = null;
                }
            }

            // Last resort. When nothing newer was obtained but a generic signed-in user was found,
            // that user is removed from the signed-in set and its existing access token is handed
            // back for the retry.
            if (newGenericToken == null && genericSignedInUser != null)
            {
                this.RemoveSignedInUser(genericSignedInUser);
                newGenericToken = genericSignedInUser.AccessToken;
            }

            // Reached when that old token is null as well or there is no generic signed-in user; the user is cached without a
            // generic token before the exception is thrown.
            if (newGenericToken == null)
            {
                user.RemoveGenericSignInToken();
                this.Cache(user);
                throw new NotSupportedException(); // 見つからない。
            }

            // (この処理は同期的に動作しているらしいので、awaitしない。）
            user.AddGenericSignInToken(newGenericToken, false);
            // The user is cached with the new generic token attached, and the token is then
            // returned to RunWithAutoRenewalGenericTokenAsync, which repeats the request with it.
            this.Cache(user);
            return newGenericToken;
        }

        /// <summary>
        /// パーソナルトークンを使用してサーバにデータをリクエストするのではなく、ジェネリックトークンを使用します。このとき、トークンを更新します。
        /// </summary>
        /// <param name="func"></param>
        /// <param name="user"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task<HttpResponseMessage> UnsafeRunWithAutoRenewalGenericTokenAsync(Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> func, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // Retries exactly once. For example, a first response of 401 is disposed, the token is
            // renewed, and the lambda runs again. That second response is returned even if it is
            // also 401. A null result and any status other than 401 are returned unchanged.
            var result = await func(user.GenericSignInToken, cancellationToken);
            if (result != null && result.StatusCode == HttpStatusCode.Unauthorized)
            {
                var newToken = await this.UnsafeRenewalGenericTokenAsync(user, cancellationToken);
                result.Dispose();
                return await func(newToken, cancellationToken);
            }
            {
                return result;
            }
        }

        private async Task<HttpResponseMessage> RunWithAutoRenewalGenericTokenAsync(Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> func, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // Same single-retry pattern as the unsafe variant, but renewal goes through
            // RenewalGenericTokenAsync, which probes the token and can replace it, and which
            // caches the user. Statuses such as 403 or 500 never trigger renewal.
            var result = await func(user.GenericSignInToken, cancellationToken);
            if (result != null && result.StatusCode == HttpStatusCode.Unauthorized)
            {
                var newToken = await this.RenewalGenericTokenAsync(user, cancellationToken);
                result.Dispose();
                return await func(newToken, cancellationToken);
            }
            {
                return result;
            }
        }

        #endregion


        #region Personal User Access Token Refresher

        /// <summary>
        /// パーソナルトークンを更新します。パーソナルログインが見つからない場合、ジェネリックログインからパーソナルトークンを探します。
        /// </summary>
        /// <param name="user"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task<SignedInToken> RenewalPersonalTokenAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // A synchronous lookup of the personal signed-in user comes first. If none is found,
            // the personal token is looked for inside the generic signed-in user. Whichever token
            // is found is refreshed and stored with AddPersonalSignInToken. Unlike the generic
            // renewal, the user is not cached here.
            var signedInUser = this.TryGetPersonalSignedInUser(user);
            SignedInToken newPersonalToken = null;
            if (signedInUser == null)
            {
                // SchoolPassword利用ユーザの場合、ジェネリックログインに勝手にさせ替わる。
                var genericSignedInUser = await this.TryGetGenericSignedInUserAsync(user.GenericSignInToken);
                if (genericSignedInUser == null) throw new ArgumentException("user.GenericSignInToken");

                newPersonalToken = RemoteTokenUtility.FindPersonalAccessToken(genericSignedInUser);
                if (newPersonalToken == null) throw new ArgumentException("user.PersonalSignInToken");
            }
            else
            {
                newPersonalToken = signedInUser.AccessToken;
            }

            // Each missing link throws ArgumentException before this point, so the refresh always
            // runs on a non-null token.
            var refreshedToken = await newPersonalToken.UnsafeRefreshAsync(cancellationToken);
            user.AddPersonalSignInToken(refreshedToken);
            return refreshedToken;
        }

        /// <summary>
        /// パーソナルトークンを使用してサーバにデータをリクエストします。認証に失敗した場合、トークンを更新して再試行します。
        /// </summary>
        /// <param name="func"></param>
        /// <param name="user"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task<HttpResponseMessage> RunWithAutoRenewalPersonalTokenAsync(Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> func, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // RunPersonalUserFunctionAsync checks this same condition before calling, so reaching
            // this throw requires calling the method without a personal token.
            if (user.PersonalSignInToken == null) throw new InvalidOperationException();

            var result = await func(user.PersonalSignInToken, cancellationToken);
            // Only a 401 status triggers renewal. The first response is disposed before the
            // request is repeated with the refreshed personal token.
            if (result != null && result.StatusCode == HttpStatusCode.Unauthorized)
            {
                var newToken = await this.RenewalPersonalTokenAsync(user, cancellationToken);
                result.Dispose();
                return await func(newToken, cancellationToken);
            }
            {
                return result;
            }
        }

        #endregion


        #region User Access Token Refresher

        /// <summary>
        /// ジェネリックトークンを使用してサーバにアクセスします。古いトークンを使用できない場合、トークンを期限切れから救います。
        /// </summary>
        /// <param name="func"></param>
        /// <param name="user"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task<HttpResponseMessage> UnsafeRunGenericUserFunctionAsync(Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> func, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // Uses the refresh-only renewal, with no probing, school-password fallback or cache
            // update, and the same single retry.
            return await this.UnsafeRunWithAutoRenewalGenericTokenAsync(func, user, cancellationToken);
        }

        /// <summary>
        /// ジェネリックトークンを使用してサーバにアクセスします。古いトークンを使用できない場合、トークンを期限切れから救います。
        /// </summary>
        /// <param name="func"></param>
        /// <param name="user"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task<HttpResponseMessage> RunGenericUserFunctionAsync(Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> func, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // Routes to the full generic renewal, which may probe, replace or fall back to an
            // older token before the one retry.
            return await this.RunWithAutoRenewalGenericTokenAsync(func, user, cancellationToken);
        }

        /// <summary>
        /// パーソナルトークンを使用してサーバにアクセスします。古いトークンを使用できない場合、トークンを期限切れから救います。
        /// </summary>
        /// <param name="func"></param>
        /// <param name="user"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task<HttpResponseMessage> RunPersonalUserFunctionAsync(Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> func, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // Picks the path by which token exists. For example, a user signed in only through the
            // generic login has no personal token, so its requests carry the generic token and a
            // 401 renews that token instead.
            if (user.PersonalSignInToken != null)
            {
                return await this.RunWithAutoRenewalPersonalTokenAsync(func, user, cancellationToken);
            }
            else
            {
                return await this.RunWithAutoRenewalGenericTokenAsync(func, user, cancellationToken);
            }
        }

        #endregion


        #region Course Access Token Refresher

        /// <summary>
        /// 講座に参加している一時的な先生のリストを取得します。
        /// </summary>
        /// <param name="user"></param>
        /// <param name="courseId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<List<RemoteUser>> GetTemporaryTeachersInCourseAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
        {
            if (user == null) throw new ArgumentNullException("user");
            // Only users whose role is Teacher are accepted. Other roles throw before any request
            // is made.
            if (user.Role != UserGroupCategories.Teacher) throw new InvalidOperationException("user.Role");

            using (var response = await this.RunGenericUserFunctionAsync(async (token, _cancellationToken) =>
            {
                var httpClient = this.CreateTemporaryTeacherUserHttpClient(token, courseId, _cancellationToken);
                return await httpClient.GetAsync(_cancellationToken);
            }, user, cancellationToken))
            {
                // The body is read whatever the status, and the root is expected to be a JSON
                // array. GetArray throws otherwise, and each element is converted with
                // RemoteUser.CreateFrom.
                var jsonText = await response.Content.ReadAsStringAsync();
                var json = JsonValue.Parse(jsonText);

                var teachers = new List<RemoteUser>();
                foreach (var jsonObject in json.GetArray()) { teachers.Add(RemoteUser.CreateFrom(jsonObject)); }
                return teachers;
            }

        }

        #endregion


        #region Courses

        #region parse json to course list
        /// <summary>
        /// Expects a root array of subject objects, each holding id, name and a courses array. Each
        /// course becomes a RemoteUserGroup that points back to its subject. Courses that fail the
        /// role filters below are dropped, and a subject whose courses are all dropped still
        /// appears with an empty Children list. Subjects keep the order the server sent them in.
        /// </summary>
        private static async Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> PerseCoursesGroupBySubjectAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            var jsonText = await response.Content.ReadAsStringAsync();
            var json = JsonValue.Parse(jsonText);
            var jsonRootArray = json.GetArray();

            var items = new List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>();
            foreach (var jsonRootObject in jsonRootArray)
            {
                var item = new RemoteCourseCategory<RemoteSubject, RemoteUserGroup>();

                // 講座系統の解析
                var jsonSubject = jsonRootObject.GetObject();
                var subject = new RemoteSubject();
                // Windows.Data.Json stores numbers as double, so ids are read with GetNumber and
                // cast to long.
                subject.Id = (long)jsonSubject["id"].GetNumber();
                subject.Name = jsonSubject["name"].GetString();
                item.Category = subject;

                // 参加講座一覧の解析
                var jsonCourses = jsonSubject["courses"].GetArray();
                var groups = new List<IGroup<RemoteUserGroup, RemoteSubject>>();
                foreach (var jsonCourseValue in jsonCourses)
                {
                    var jsonCourse = jsonCourseValue.GetObject();
                    var group = new RemoteUserGroup();
                    group.RootCategories = new List<RemoteSubject> { subject };  // これが循環参照になるのが気持ち悪い。。
                    group.Id = (long)jsonCourse["id"].GetNumber();
                    group.Name = jsonCourse["name"].GetString();
                    var jsonUserGroup = jsonCourse["user_group"].GetObject();
                    var userGroup = RemoteUserGroup.CreateFrom(jsonUserGroup);  // 自らのIDとして使用
                    group.UserGroupId = (long)jsonUserGroup["id"].GetNumber();  // プロパティ上はuserGroup.Idと同じ。想定外のJSONを受け取った時のエラー対策。
                    // A JSON null school_year leaves SchoolYear null. Otherwise the nested year
                    // field is used.
                    var schoolYear = jsonCourse["school_year"].ValueType == JsonValueType.Null ? null : jsonCourse["school_year"].GetObject();
                    group.SchoolYear = (schoolYear == null) ? null : (int?)schoolYear["year"].GetNumber();
                    var archived = jsonCourse["archived"].GetBoolean();
                    // Both dates are nullable, and a JSON null becomes null before the helper
                    // below gets a chance to fill them.
                    group.StartedDate = jsonUserGroup["started_date"].ValueType == JsonValueType.Null ? default(DateTimeOrigin?) : DateTimeOriginJsonUtility.ParseFromDate(jsonUserGroup["started_date"].GetString());
                    group.FinishedDate = jsonUserGroup["finished_date"].ValueType == JsonValueType.Null ? default(DateTimeOrigin?) : DateTimeOriginJsonUtility.ParseFromDate(jsonUserGroup["finished_date"].GetString());
                    setAppropriateDateinUserGroupIfEmpty(group, archived);  // 旧式のデータでは空のため、補填する。
                    var isStudent = jsonUserGroup["is_student"].GetBoolean();
                    // この値が存在しないということは恐らくバグ。デフォルト値を与えておく。
                    var isAbhorring = jsonUserGroup["is_abhorring"].ValueType == JsonValueType.Null ? true : jsonUserGroup["is_abhorring"].GetBoolean();
                    var availableTags = jsonCourse["available_tags"].ValueType == JsonValueType.Null ? null : jsonCourse["available_tags"].GetObject();
                    // A null available_tags object disables the flag. Otherwise the flag is read
                    // from the People key of that object.
                    group.EnabalingTagForStudent = (availableTags == null) ? false : availableTags[GeneralJsonKeys.People].GetBoolean();
                    // Example: a student course with is_abhorring false and a string finished_at
                    // is skipped, while the same course with a null finished_at is kept with role
                    // Student. For teacher courses only is_abhorring decides.
                    if (isStudent)
                    {
                        group.Role = UserGroupCategories.Student;
                        if (isAbhorring == true) continue;  // 2014/06/10 卒業した授業も表示するように。一応参加済みフラグが立ってなかったら、無視するようにしてます。
                        if (jsonCourse["finished_at"].ValueType == JsonValueType.String) continue;  // 閉じられたらもう見えないようにする。
                    }
                    else
                    {
                        group.Role = UserGroupCategories.Teacher;
                        if (isAbhorring == true) continue;  // 2014/06/10 卒業した授業も表示するように。一応参加済みフラグが立ってなかったら、無視するようにしてます。
                    }
                    groups.Add(group);
                }
                // Sorting happens separately within each subject, using the comparison supplied by
                // UserGroup.
                groups.Sort(UserGroup.SortByRoleDescendingAndModifiedDateDescending);

                item.Children = groups;
                items.Add(item);
            }
            return items;
        }
        #endregion

        #region List All Courses

        private async Task<HttpResponseMessage> UncheckListCoursesInSchoolAsync(SignedInToken token, bool archive, CancellationToken cancellationToken)
        {
            // Dispatch depends on the token's role, not the user's. Any role other than Teacher or
            // Student, SchoolAdministrator included, throws NotSupportedException.
            if (token.Role == UserGroupCategories.Teacher)
            {
                return await this.UncheckListCoursesForTeacherAsync(token, archive, cancellationToken);
            }
            else if (token.Role == UserGroupCategories.Student)
            {
                return await this.UncheckListCoursesForStudentAsync(token, archive, cancellationToken);
            }
            else
            {
                throw new NotSupportedException("token.Role");
            }
        }

        /// <summary>
        /// 一般ユーザ権限を利用して、特定の学校の講座一覧を取得します。指定できるのは基本的にソーシャル・ネットワーク要素がない学校(先生、事務局)のみですが、学校内先生パスワードを指定すれば、一時的に先生権限を借りることで、ソーシャル・ネットワーク要素のある個人講座(子ども)のデータを一般ユーザ権限を借りて見ることもできます。
        /// </summary>
        /// <param name="user"></param>
        /// <param name="archive">過去の講座。</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> ListCoursesInSchoolAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken)
        {
            if (user == null) throw new ArgumentNullException("user");

            // While offline, this returns an empty list rather than null, so callers cannot tell
            // offline from having no courses. The Try variant returns null instead.
            if (ThisApplication.IsPhysicallyOffline) return new List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>();

            using (var response = await this.RunGenericUserFunctionAsync(async (token, _cancellationToken) =>
            {
                return await this.UncheckListCoursesInSchoolAsync(token, archive, cancellationToken);
            }, user, cancellationToken))
            {
                // A non-success status throws here, after at most one renewal and retry. Success
                // parses the body into subject groups.
                response.EnsureSuccessStatusCode();
                return await PerseCoursesGroupBySubjectAsync(response, cancellationToken);
            }
        }

        public async Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> TryListCoursesInSchoolAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken)
        {
            if (user == null) throw new ArgumentNullException("user");
            // Teacher, SchoolAdministrator and Student users pass this check, but a
            // SchoolAdministrator token still fails in the role dispatch above.
            if (user.Role != UserGroupCategories.Teacher && user.Role != UserGroupCategories.SchoolAdministrator && user.Role != UserGroupCategories.Student) throw new NotSupportedException();

            if (ThisApplication.IsPhysicallyOffline) return null;

            using (var response = await this.RunGenericUserFunctionAsync(async (token, _cancellationToken) =>
            {
                return await this.UncheckListCoursesInSchoolAsync(token, archive, cancellationToken);
            }, user, cancellationToken))
            {
                // Null means either offline or a non-success final status. Exceptions from token
                // renewal or JSON parsing still propagate.
                if (response.IsSuccessStatusCode == false) return null;
                return await PerseCoursesGroupBySubjectAsync(response, cancellationToken);
            }
        }

        #endregion


        #region List Courses for Specific Teacher

        private async Task<HttpResponseMessage> UncheckListCoursesForTeacherAsync(SignedInToken token, bool archive, CancellationToken cancellationToken)
        {
            // Guards against sending a teacher listing request with a token of another role.
            if (token.Role != UserGroupCategories.Teacher) throw new InvalidOperationException();

            var httpClient = this.CreateListCourseAsTeacheHttpClient(token, archive, cancellationToken);
            return await httpClient.GetAsync(cancellationToken);
        }

        /// <summary>
        /// 事前に先生パスワードを要求し、先生になりすました状態で、特定の学校の講座一覧を取得します。指定できるのは学校内先生自身(要学校内先生パスワード)と、スクールアタッチメント(要ローカル学校内先生パスワード)です。
        /// </summary>
        /// <param name="user"></param>
        /// <param name="archive">過去の講座。</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> ListCoursesForTeacherAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken)
        {
            // Uses the generic token, so the generic token's role must be Teacher or the guard in
            // UncheckListCoursesForTeacherAsync throws.
            if (ThisApplication.IsPhysicallyOffline) return new List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>();

            using (var response = await this.RunGenericUserFunctionAsync(async (token, _cancellationToken) =>
            {
                return await this.UncheckListCoursesForTeacherAsync(token, archive, cancellationToken);
            }, user, cancellationToken))
            {
                response.EnsureSuccessStatusCode();
                return await PerseCoursesGroupBySubjectAsync(response, cancellationToken);
            }
        }

        public async Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> TryListCoursesForTeacherAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken)
        {
            if (user == null) throw new ArgumentNullException("user");
            // Only users whose role is Teacher are accepted. Unlike ListCoursesForTeacherAsync,
            // this uses the personal path, which still falls back to the generic token when no
            // personal token exists.
            if (user.Role != UserGroupCategories.Teacher) throw new NotSupportedException();

            if (ThisApplication.IsPhysicallyOffline) return null;

            using (var response = await this.RunPersonalUserFunctionAsync(async (token, _cancellationToken) =>
            {
                return await this.UncheckListCoursesForTeacherAsync(token, archive, cancellationToken);
            }, user, cancellationToken))
            {
                if (response.IsSuccessStatusCode == false) return null;
                return await PerseCoursesGroupBySubjectAsync(response, cancellationToken);
            }
        }

        #endregion


        #region List Courses for Specific Self

        private async Task<HttpResponseMessage> UncheckListCoursesForStudentAsync(SignedInToken token, bool archive, CancellationToken cancellationToken)
        {
            // Guards against sending the student listing request with a token whose role is not
            // Student.
            if (token.Role != UserGroupCategories.Student) throw new InvalidOperationException();

            var httpClient = this.CreateListCourseAsChildHttpClient(token, archive, cancellationToken);
            return await httpClient.GetAsync(cancellationToken);
        }

        #endregion


        #endregion
    }
}
