/*
 * Three remote user-list calls share one pattern: a delegate builds the HTTP request from the user
 * token that RunPersonalUserFunctionAsync or RunGenericUserFunctionAsync passes to it, and the
 * runner returns the response. The method then checks the status, reads the body as a string, logs
 * it, interprets the JSON and disposes the response in a finally block. The group count comes from
 * the personal-user runner, while the teacher-password check and the teacher list come from the
 * generic-user runner. Malformed list bodies and malformed list items are logged and skipped, not
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Foundation.Http;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Metadata;
using QuataTix.Logic.Models.Courses;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Synchronizers;
using QuataTix.Logic.Operations.Synchronizers;
using QuataTix.Logic.Services.Remote.Operations;
using Windows.Data.Json;
using Windows.Storage;
using Windows.Storage.BulkAccess;
using Windows.Storage.FileProperties;
using Windows.UI.Xaml.Media.Animation;
using Windows.ApplicationModel.Resources;
using Windows.Storage.Compression;
using Windows.Storage.Streams;
using Windows.Web.Http;
using Windows.Web.Http.Headers;
using Windows.Web.Http.Filters;

namespace QuataTix.Logic.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// ユーザー「自身」が所属しているユーザーグループのメンバー数を取得します。
        /// </summary>
        /// <exception cref="InvalidOperationException">対象ユーザーが存在しない場合がスローされます。</exception>
        /// <exception cref="ArgumentNullException">引数が null です。</exception>
        /// <exception cref="ArgumentException">引数の値が無効です。</exception>
        /// <exception cref="OperationCanceledException">CancellationToken の変化によって操作がキャンセルされた場合がスローされます。</exception>
        /// <exception cref="ObjectDisposedException">このオブジェクトのインスタンスが破棄されている場合がスローされます。</exception>
        public async Task<int> CountUsersInGroupAsync(long userGroupId, ISignedInUserCore user, CancellationToken cancellationToken = default(CancellationToken))
        {
            HttpResponseMessage response = null;

            response = await this.RunPersonalUserFunctionAsync((userToken, canceltoken) => {
                // Placeholder {0} takes the auth token and {1} takes userGroupId, so the argument
                // order after the template must match these indexes.
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/user_groups/{1}?auth_token={0}", userToken.AuthToken, userGroupId);
                return this._httpClient.HookGetAsync(uri, cancellationToken);
            }, user, cancellationToken);

            // The try starts only once a response exists, so the finally disposes it whether the
            // status check, the body read or the parsing throws.
            try
            {
                this.EnsureSuccessStatusCode(response);

                var responseJsonString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(responseJsonString);

                JsonArray responseJson;
                // A body that is not a JSON array gives 0 with a warning rather than an exception,
                // so callers cannot tell a malformed reply from an empty group.
                if (!JsonArray.TryParse(responseJsonString, out responseJson))
                {
                    Log.Warn("Invalid response.(not json array)");
                    return 0;
                }

                // Only array entries that are JSON objects with a non-zero "id" are counted; for
                // example [{"id":5}, 3, {"id":0}, {"id":7}] yields 2.
                var result = 0;
                foreach(var item in responseJson)
                {
                    var itemJson = item.SafeGetObject();
                    if(itemJson == null)
                    {
                        Log.Warn("Invalid item in response.(not json object)");
                        continue;
                    }

                    // A missing "id" reads as the default 0, so it is skipped just like an
                    // explicit zero.
                    var id = itemJson.SafeGetNamedInt64("id", 0);
                    if(id == 0)
                    {
                        Log.Warn("Invalid item in response.(id = 0)");
                        continue;
                    }

                    // The count covers the filtered entries in the returned array and does not
                    // read any member-count field.
                    result++;
                }

                return result;
            }
            finally
            {
                response.Dispose();
            }
        }

        /// <summary>
        /// ユーザー「自身」が所属しているユーザーグループが管理する先生パスワードを検証します。
        /// </summary>
        /// <exception cref="InvalidOperationException">対象ユーザーが存在しない場合がスローされます。</exception>
        /// <exception cref="ArgumentNullException">引数が null です。</exception>
        /// <exception cref="ArgumentException">引数の値が無効、あるいはパスワードが一致しない場合がスローされます。</exception>
        /// <exception cref="OperationCanceledException">CancellationToken の変化によって操作がキャンセルされた場合がスローされます。</exception>
        /// <exception cref="ObjectDisposedException">このオブジェクトのインスタンスが破棄されている場合がスローされます。</exception>
        public async Task GenericUserValidateTeacherPasswordAsync(string teacherPassword, ISignedInUserCore user, CancellationToken cancellationToken = default(CancellationToken))
        {
            // A null or empty password is rejected before any request is sent, with the same
            // message as a wrong password, so callers see one failure type for both cases.
            if (string.IsNullOrEmpty(teacherPassword))
            {
                throw new ArgumentException(this._resourceLoader.GetString("Code_PasswordIsIncorrect"));
            }

            var response = await this.RunGenericUserFunctionAsync((userToken, canceltoken) => {
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/schools/master_teacher_password_validation");

                // Here the auth token goes as a multipart form field next to the password instead
                // of in the query string as in the GET calls.
                var content = new HttpMultipartFormDataContent();

                content.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
                content.Add(new HttpStringContent(teacherPassword), "password");

                return this._httpClient.HookPostAsync(uri, content, cancellationToken);
            }, user, cancellationToken);

            try
            {
                this.EnsureSuccessStatusCode(response);

                var responseJsonString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(responseJsonString);

                // JsonObject.Parse throws on a body that is not a JSON object, unlike the TryParse
                // used by the list methods. A missing or non-boolean "result" counts as false and
                // so as an incorrect password.
                if(!JsonObject.Parse(responseJsonString).SafeGetNamedBoolean("result", false))
                {
                    throw new ArgumentException(this._resourceLoader.GetString("Code_PasswordIsIncorrect"));
                }
            }
            finally
            {
                response.Dispose();
            }
        }

        /// <summary>
        /// ユーザー「自身」が所属しているサーバーが管理している先生ユーザーのリストを取得します。
        /// </summary>
        /// <exception cref="InvalidOperationException">対象ユーザーが存在しない場合がスローされます。</exception>
        /// <exception cref="ArgumentNullException">引数が null です。</exception>
        /// <exception cref="ArgumentException">引数の値が無効です。</exception>
        /// <exception cref="OperationCanceledException">CancellationToken の変化によって操作がキャンセルされた場合がスローされます。</exception>
        /// <exception cref="ObjectDisposedException">このオブジェクトのインスタンスが破棄されている場合がスローされます。</exception>
        public async Task<List<UserTag>> GenericUserListTeachersAsync(ISignedInUserCore user, CancellationToken cancellationToken = default(CancellationToken))
        {
            var response = await this.RunGenericUserFunctionAsync((userToken, canceltoken) => {
                // This endpoint takes no id, so the placeholder {0} receives only the auth token.
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/schools/teachers?auth_token={0}", userToken.AuthToken);
                return this._httpClient.HookGetAsync(uri, cancellationToken);
            }, user, cancellationToken);

            try
            {
                this.EnsureSuccessStatusCode(response);

                var responseJsonString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(responseJsonString);

                JsonArray responseJson;
                // A body that is not a JSON array gives an empty list with a warning, the same as
                // a server that lists no teachers.
                if (!JsonArray.TryParse(responseJsonString, out responseJson))
                {
                    Log.Warn("Invalid response.(not json array)");
                    return new List<UserTag>();
                }

                // Items go through the same filter as in CountUsersInGroupAsync: non-objects and
                // entries whose "id" is zero or missing are dropped, and the rest keep their
                // order.
                var result = new List<UserTag>();
                foreach (var item in responseJson)
                {
                    var itemJson = item.SafeGetObject();
                    if (itemJson == null)
                    {
                        Log.Warn("Invalid item in response.(not json object)");
                        continue;
                    }

                    var id = itemJson.SafeGetNamedInt64("id", 0);
                    if(id == 0)
                    {
                        Log.Warn("Invalid item in response.(id = 0)");
                        continue;
                    }

                    // The name is not checked, so a kept entry keeps whatever SafeGetNamedString
                    // yields for it, even when "name" is absent.
                    var name = itemJson.SafeGetNamedString("name");
                    var tag = new UserTag(id, name);
                    result.Add(tag);
                }
                
                return result;
            }
            finally
            {
                response.Dispose();
            }

        }
    }
}
