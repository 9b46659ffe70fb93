/*
 * Fetches subject lookups from the remote server for a signed-in user, turns the JSON replies into
 * model objects, and checks HTTP status codes for sign-in and note-upload replies. Each lookup
 * passes a lambda to RunPersonalUserFunctionAsync, which supplies the user's token and a
 * cancellation token. The lambda builds an authenticated URI from that token and issues a GET. The
 * caller then owns the response: it disposes it, checks its status, logs the body and parses it.
 * The status helpers dump the reply, report its status code to the shared _serverStatus, and throw
 * when the status is a failure.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using Windows.Data.Json;
using Windows.Web.Http;
using QuataTix.Logic.Models.Cards.Metadata;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// Builds a RemoteSameNameSubjects from the reply's "others" and "mine" arrays. In the URI
        /// format, {0} is the auth token, {1} the group id and {2} the name. For example, group 42
        /// and name "Math" give "/api/users/42/find_subjects?name=Math&amp;auth_token=" followed by
        /// the token.
        /// </summary>
        async Task<RemoteSameNameSubjects> GetSameNameSubjectsAsync(
            long targetUserGroupId, string subjectName,
            ISignedInUserCore signedInUser, System.Threading.CancellationToken cancellationToken)
        {
            // The outer cancellationToken goes to RunPersonalUserFunctionAsync, and the lambda
            // uses the cancelToken it is handed for the GET.
            var response = await RunPersonalUserFunctionAsync(
                async (userToken, cancelToken) =>
                {
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
                        "/api/users/{1}/find_subjects?name={2}&auth_token={0}",
                        userToken.AuthToken,
                        targetUserGroupId, subjectName);
                    return await _httpClient.HookGetAsync(uri, cancelToken);
                }, signedInUser, cancellationToken);
            // Disposing through using releases the response even when the status check, the read
            // or the parse throws.
            using (response)
            {
                // The status is checked before the body is read, so an error payload is never
                // parsed as subject data.
                EnsureSuccessStatusCode(response);
                var content = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(content);
                
                // JsonObject.Parse throws on malformed text or on a top-level value that is not an
                // object.
                var jsonResult = JsonObject.Parse(content);
                var others = new List<RemoteOtherTeachersSubject>();
                foreach (var o in jsonResult.SafeGetNamedArray("others"))
                {
                    // An entry for which SafeGetObject returns null is skipped, and the remaining
                    // entries are still processed.
                    var oo = o.SafeGetObject();
                    if (oo == null)
                    {
                        continue;
                    }
                    var oid = oo.SafeGetNamedInt64("id");
                    // A subject whose id reads as zero is dropped together with its teachers and
                    // courses.
                    if (oid == 0)
                    {
                        continue;
                    }
                    var teachers = new List<UserTag>();
                    var teachersList = oo.SafeGetNamedArray("teachers");
                    if (teachersList != null)
                    {
                        foreach (var teacherValue in teachersList)
                        {
                            var teacherObject = teacherValue.SafeGetObject();
                            if (teacherObject == null)
                            {
                                continue;
                            }
                            var teacherId = teacherObject.SafeGetNamedInt64("id");
                            if (teacherId == 0)
                            {
                                // Only the teacher is dropped here; the subject is still added
                                // with the teachers that remain.
                                continue;
                            }
                            var tname = teacherObject.SafeGetNamedString("name");
                            var teacher = new UserTag(teacherId, tname);
                            teachers.Add(teacher);
                        }
                    }

                    var cs = new List<RemoteCourseUserGroup>();
                    var courseList = oo.SafeGetNamedArray("courses");
                    if (courseList != null)
                    {
                        foreach (var courseValue in courseList)
                        {
                            var courseObject = courseValue.SafeGetObject();
                            if (courseObject == null)
                            {
                                continue;
                            }
                            // Course entries have no zero-id filter, so a course whose ids read as
                            // zero is kept with those values.
                            var cid = courseObject.SafeGetNamedInt64("id");
                            var userGroupId = courseObject.SafeGetNamedInt64("user_group_id");
                            var userGroupName = courseObject.SafeGetNamedString("user_group_name");
                            var userGroup = new RemoteUserGroup(userGroupId, userGroupName);
                            var cugroup = new RemoteCourseUserGroup(cid, userGroup);
                            cs.Add(cugroup);
                        }
                    }

                    var subject = new RemoteOtherTeachersSubject(oid, teachers, cs);
                    others.Add(subject);
                }

                var mines = new List<RemoteMySubject>();
                // "mine" entries are parsed like "others", including the zero-id skip, but they
                // carry only courses and no teachers.
                foreach (var m in jsonResult.SafeGetNamedArray("mine"))
                {
                    var mo = m.SafeGetObject();
                    if (mo == null)
                    {
                        continue;
                    }
                    var oid = mo.SafeGetNamedInt64("id");
                    if (oid == 0)
                    {
                        continue;
                    }

                    var cs = new List<RemoteCourseUserGroup>();
                    var courseList = mo.SafeGetNamedArray("courses");
                    if (courseList != null)
                    {
                        foreach (var courseValue in courseList)
                        {
                            var courseObject = courseValue.SafeGetObject();
                            if (courseObject == null)
                            {
                                continue;
                            }
                            var cid = courseObject.SafeGetNamedInt64("id");
                            var userGroupId = courseObject.SafeGetNamedInt64("user_group_id");
                            var userGroupName = courseObject.SafeGetNamedString("user_group_name");
                            var userGroup = new RemoteUserGroup(userGroupId, userGroupName);
                            var cugroup = new RemoteCourseUserGroup(cid, userGroup);
                            cs.Add(cugroup);
                        }
                    }
                    var subject = new RemoteMySubject(oid, cs);
                    mines.Add(subject);
                }

                // The result carries the queried subjectName, not a name read from the reply.
                return new RemoteSameNameSubjects(subjectName, others, mines);
            }
        }
        
        /// <summary>
        /// Returns the teachers of one subject. {0} is the auth token and {1} the subject id. The
        /// reply must be a top-level JSON array.
        /// </summary>
        async Task<List<UserTag>> GetTeachersOfSubjectAsync(long subjectId,
            ISignedInUserCore signedInUser, System.Threading.CancellationToken cancellationToken)
        {
            var response = await RunPersonalUserFunctionAsync(
                async (userToken, cancelToken) =>
                {
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
                        "/api/subjects/{1}/teachers?auth_token={0}",
                        userToken.AuthToken, subjectId);
                    return await _httpClient.HookGetAsync(uri, cancelToken);
                }, signedInUser, cancellationToken);
            using (response)
            {
                EnsureSuccessStatusCode(response);
                var content = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(content);
                
                var jsonResult = JsonArray.Parse(content);
                var users = new List<UserTag>();
                foreach (var xo in jsonResult)
                {
                    var o = xo.SafeGetObject();
                    if (o == null)
                    {
                        continue;
                    }
                    // Unlike the same-name lookup, entries whose id reads as zero are kept here.
                    var id = o.SafeGetNamedInt64("id");
                    var name = o.SafeGetNamedString("name");
                    users.Add(new UserTag(id, name));
                }
                return users;
            }
        }

        /// <summary>
        /// Turns a 403 reply whose "message" is "invalid IP address" into a SignInException. Its
        /// localized text comes from the "Code_SignInForbidden" resource.
        /// </summary>
        async Task EnsureSignInSuccessStatusCodeAsync(HttpResponseMessage response,
            string file, int line, string member, System.Threading.CancellationToken cancellationToken)
        {
            // 403以外の例外は想定外のエラーなのでデバッグ出力して例外を投げる
            if (response.StatusCode == Windows.Web.Http.HttpStatusCode.Forbidden)
            {
                // The body is read only for 403, and JsonObject.Parse throws if that body is not a
                // JSON object.
                var content = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                var json = JsonObject.Parse(content);
                Log.Debug(json.Stringify());
                var message = json.SafeGetNamedString("message");
                switch (message)
                {
                    // 接続制限を受けている場合
                    case "invalid IP address":
                        response.DumpResponseError(file, line, member);
                        // The status is reported before the throw, so _serverStatus also records
                        // the blocked sign-in.
                        _serverStatus.NotifyStatusCode(response.StatusCode);
                        throw new Exceptions.SignInException(_resourceLoader.GetString("Code_SignInForbidden"));
                    default:
                        break;
                }
            }
            // Reached for every status other than 403, and for a 403 with any other message.
            // WrapEnsureSuccessStatusCode then decides whether to throw.
            response.DumpResponseError(file, line, member);
            _serverStatus.NotifyStatusCode(response.StatusCode);
            response.WrapEnsureSuccessStatusCode();
        }
        
        /// <summary>
        /// Checks an upload reply and parses it into a NoteUploadResult. ParseNoteUploadResult
        /// receives the status code together with the body.
        /// </summary>
        async Task<NoteUploadResult> EnsureSuccessStatusCodeAndParseNoteUploadResult(HttpResponseMessage response,
            string file, int line, string member, System.Threading.CancellationToken cancellationToken)
        {
            // Dumping and reporting come before the check, so they run for every reply whether or
            // not the check then throws.
            response.DumpResponseError(file, line, member);
            _serverStatus.NotifyStatusCode(response.StatusCode);
            // BadRequest is passed to EnsureSuccessStatusCode as an extra code alongside the
            // status being checked.
            response.StatusCode.EnsureSuccessStatusCode(new[] { Windows.Web.Http.HttpStatusCode.BadRequest });
            var content = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
            Log.Debug(content);
            return ParseNoteUploadResult(response.StatusCode, content);
        }
    }
}
