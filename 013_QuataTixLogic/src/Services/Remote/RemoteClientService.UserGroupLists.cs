/*
 * Fetches lists for a signed-in user from the remote server: grades with their classes, the user's
 * classes, and the users in one class. Each method passes a lambda to a run-function helper,
 * RunGenericUserFunctionAsync or RunPersonalUserFunctionAsync, which hands it a token object. The
 * lambda builds the API URI from that object's server information and auth token and sends a GET.
 * The caller disposes the response, checks its status, reads the body as a string and parses it as
 * a JSON array. Items that are not JSON objects or have no usable id are skipped with a warning.
 */
using Windows.Web.Http;

using System.Collections.Generic;
using System.Linq;
using System;
using System.Threading.Tasks;
using System.Threading;

using Windows.Storage.Streams;
using Windows.Data.Json;
using Windows.Web.Http.Filters;
using Windows.Foundation;

using QuataTix.Logic.Models.Cards.Metadata;
using QuataTix.Logic.Models.Remote;

using Faye;
using DravoNia.Logging;
using DravoNia.Foundation;
using QuataTix.Logic.Formatting;
using Windows.ApplicationModel.Resources;
using System.Runtime.CompilerServices;

namespace QuataTix.Logic.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// 利用者が属している学年の一覧を取得します。
        /// </summary>
        public async Task<List<RemoteGrade>> GenericUserListGradeUserGroupsAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // The lambda's HTTP response is awaited here and then disposed by the using block
            // below, so the body must be read inside that block.
            var response = await RunGenericUserFunctionAsync(async (userToken, canceltoken) =>
            {
                var requestUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/grade_users?auth_token={0}", userToken.AuthToken);
                return await _httpClient.HookGetAsync(requestUri, cancellationToken);
            }, user, cancellationToken);
            using (response)
            {
                // 200系か調査してなければ、Exceptionを投げる
                EnsureSuccessStatusCode(response);
                // The body is read only after the status check, and the cancellation token can
                // cancel this read.
                var body = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(body);

                JsonArray rootArray;
                // A body that is not a JSON array gives an empty list rather than an exception, so
                // the caller sees it the same as a user with no grades.
                if (JsonArray.TryParse(body, out rootArray) == false)
                {
                    // Json形式が想定したものと違う
                    Log.Warn("Invalid response.(not json array)");
                    return new List<RemoteGrade>();
                }

                // Groups are collected per grade, keyed by the grade text exactly as the server
                // sends it; the texts "1" and "01" would become two separate grades.
                var dictionary = new Dictionary<string, RemoteGrade>();
                foreach (var json in rootArray)
                {
                    var userGroupObject = json.SafeGetObject();
                    if (userGroupObject == null)
                    {
                        Log.Warn("Invalid item in response.(not json object)");
                        continue;
                    }

                    // A missing or unreadable id falls back to 0, and 0 is treated as invalid, so
                    // such an item is dropped.
                    var id = userGroupObject.SafeGetNamedInt64("id", 0);
                    if (id == 0)
                    {
                        Log.Warn("Invalid item in response.(id = 0)");
                        continue;
                    }

                    // JsonNumberAs.String lets a numeric grade such as 3 be read as the text "3".
                    // An empty grade or "0" means no grade, and that class is left out silently,
                    // without a log entry.
                    var grade = userGroupObject.SafeGetNamedPrimitiveString("grade", JsonNumberAs.String, null);
                    if (string.IsNullOrEmpty(grade) || grade == "0")
                    {
                        // 学年が設定されていない
                        continue;
                    }
                    // The name may be null here; the formatter receives it together with the
                    // resource loader and produces the display name stored on the group.
                    var name = userGroupObject.SafeGetNamedString("name", null);
                    // 新ユーザー管理では、学級名を構成要素から作成する
                    var formattedName = UserGroupFormatter.Format(this._resourceLoader, name);

                    var userGroup = new RemoteUserGroup(id, formattedName);
                    // The first class seen for a grade creates its RemoteGrade, and later classes
                    // of the same grade are appended to it.
                    if (!dictionary.ContainsKey(grade))
                    {
                        var remoteGrade = new RemoteGrade(grade);
                        remoteGrade.UserGroups.Add(userGroup);
                        dictionary.Add(grade, remoteGrade);
                    }
                    else
                    {
                        dictionary[grade].UserGroups.Add(userGroup);
                    }
                }

                var results = dictionary.Values.ToList();
                foreach (var remoteGrade in results)
                {
                    // Each grade's classes are ordered by display name using current-culture
                    // comparison.
                    remoteGrade.UserGroups.Sort(
                        (RemoteUserGroup left, RemoteUserGroup right) =>
                        {
                            return string.Compare(left.GroupName, right.GroupName, StringComparison.CurrentCulture);
                        }
                    );
                }
                // Grades are compared as text, not as numbers, so grade "10" sorts before grade
                // "2" because '1' comes before '2'.
                results.Sort(
                    (RemoteGrade left, RemoteGrade right) =>
                    {
                        return string.Compare(left.Value, right.Value, StringComparison.CurrentCulture);
                    }
                );
                return results;
            }
        }

        /// <summary>
        /// 利用者が所属している学級の一覧を学年も含めて取得します。
        /// </summary>
        public async Task<List<RemoteUserGroup>> ListUserGroupsAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // This request goes through RunPersonalUserFunctionAsync rather than the generic
            // helper used by the other two methods.
            var response = await RunPersonalUserFunctionAsync(async (userToken, canceltoken) =>
            {
                var requestUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/user_groups?auth_token={0}", userToken.AuthToken);
                return await _httpClient.HookGetAsync(requestUri, cancellationToken);
            }, user, cancellationToken);
            using (response)
            {
                // 200系か調査してなければ、Exceptionを投げる
                EnsureSuccessStatusCode(response);
                var body = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(body);

                JsonArray rootArray;
                if (JsonArray.TryParse(body, out rootArray) == false)
                {
                    // Json形式が想定したものと違う
                    Log.Warn("Invalid response.(not json array)");
                    return new List<RemoteUserGroup>();
                }

                var results = new List<RemoteUserGroup>();
                foreach (var json in rootArray)
                {
                    var userGroupObject = json.SafeGetObject();
                    if (userGroupObject == null)
                    {
                        Log.Warn("Invalid item in response.(not json object)");
                        continue;
                    }

                    var id = userGroupObject.SafeGetNamedInt64("id", 0);
                    if (id == 0)
                    {
                        Log.Warn("Invalid item in response.(id = 0)");
                        continue;
                    }

                    // Unlike the grade listing, the name is kept as the server sends it and is not
                    // passed through UserGroupFormatter, and a missing name stays null.
                    var value = userGroupObject.SafeGetNamedString("name", null);
                    var userGroup = new RemoteUserGroup(id, value);
                    results.Add(userGroup);
                }

                // The list is ordered by group name with current-culture comparison, the same
                // ordering the grade listing uses within each grade.
                results.Sort(
                    (RemoteUserGroup left, RemoteUserGroup right) =>
                    {
                        return string.Compare(left.GroupName, right.GroupName, StringComparison.CurrentCulture);
                    }
                );
                return results;
            }
        }

        /// <summary>
        /// Lists the users of one class, identified by userGroupId, as UserTag values built from
        /// each item's id and name.
        /// </summary>
        public async Task<List<UserTag>> GenericUserListUsersInGroupAsync(long userGroupId, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            using (var response = await RunGenericUserFunctionAsync(async (userToken, canceltoken) =>
            {
                // The auth token fills {0} and the group id fills {1}; for a group id of 42 the
                // path becomes "/api/user_groups/42" followed by the token query.
                var requestUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/user_groups/{1}?auth_token={0}", userToken.AuthToken, userGroupId);
                return await _httpClient.HookGetAsync(requestUri, cancellationToken);
            }, user, cancellationToken))
            {
                // A status outside the success range stops the method here, before the body is
                // read.
                EnsureSuccessStatusCode(response);

                var body = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(body);

                JsonArray rootArray;
                if (JsonArray.TryParse(body, out rootArray) == false)
                {
                    // Json形式が想定したものと違う
                    Log.Warn("Invalid response.(not json array)");
                    return new List<UserTag>();
                }

                var results = new List<UserTag>();
                foreach (var json in rootArray)
                {
                    var userObject = json.SafeGetObject();
                    if (userObject == null)
                    {
                        Log.Warn("Invalid item in response.(not json object)");
                        continue;
                    }

                    var id = userObject.SafeGetNamedInt64("id", 0);
                    if (id == 0)
                    {
                        Log.Warn("Invalid item in response.(id = 0)");
                        continue;
                    }

                    // A missing name becomes null, and the user is still added to the results.
                    var name = userObject.SafeGetNamedString("name", null);
                    var userTag = new UserTag(id, name);
                    results.Add(userTag);
                }
                // The users keep the order in which the server returned them, because no sort is
                // applied.
                return results;
            }
        }
    }
}
