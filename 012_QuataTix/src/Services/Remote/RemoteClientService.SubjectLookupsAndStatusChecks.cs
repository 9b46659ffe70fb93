/*
 * Calls the server's subject lookup endpoints for a signed-in user and turns their JSON replies
 * into model objects, and provides status-check helpers used before parsing replies. Each lookup
 * hands a request delegate to RunPersonalUserFunctionAsync, which supplies the user token and
 * returns the response. The lookup then checks the status, reads and logs the body, and parses it.
 * The status helpers dump the response, report its status code to _serverStatus and then run a
 * success check, so the server status tracker sees the status before any exception is thrown.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Exceptions;
using QuataTix.Models.Cards.Metadata;
using QuataTix.Models.Remote;
using Windows.Data.Json;
using Windows.Web.Http;

namespace QuataTix.Services.Remote
{
  public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
  {
    /// <summary>
    /// Fills "others" and "mine" from the reply, skipping entries that are not objects or whose id
    /// is missing or zero. The returned object carries the caller's subjectName, not a name read
    /// from the response.
    /// </summary>
    public async Task<RemoteSameNameSubjects> GetSameNameSubjectsAsync(ISignedInUserCore signedInUser, long targetUserGroupId, string subjectName, CancellationToken cancellationToken)
    {
      // The using block disposes the response once parsing finishes. RunPersonalUserFunctionAsync
      // supplies the token and cancel token to the delegate.
      using (HttpResponseMessage response = await RunPersonalUserFunctionAsync(
        (userToken, cancelToken) => RequestSameNameSubjectsAsync(userToken, targetUserGroupId, subjectName, cancelToken),
        signedInUser, cancellationToken))
      {
        EnsureSuccessStatusCode(response);
        // AsTask(cancellationToken) lets the caller's token also cancel reading the body.
        string json = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
        Log.Debug(json);
        // A malformed body makes JsonObject.Parse throw, and the exception propagates to the
        // caller.
        JsonObject root = JsonObject.Parse(json);

        List<RemoteOtherTeachersSubject> others = new List<RemoteOtherTeachersSubject>();
        foreach (IJsonValue otherValue in root.SafeGetNamedArray("others", null))
        {
          JsonObject otherObject = otherValue.SafeGetObject(null);
          if (otherObject == null)
            continue;
          long otherId = otherObject.SafeGetNamedInt64("id", 0L);
          if (otherId == 0L)
            continue;

          List<UserTag> teachers = new List<UserTag>();
          // The "teachers" and "courses" arrays are optional. If either is missing, the matching
          // list stays empty.
          JsonArray teachersArray = otherObject.SafeGetNamedArray("teachers", null);
          if (teachersArray != null)
          {
            foreach (IJsonValue teacherValue in teachersArray)
            {
              JsonObject teacherObject = teacherValue.SafeGetObject(null);
              if (teacherObject == null)
                continue;
              // Teachers with id 0 are dropped. A kept teacher's name may be null.
              long teacherId = teacherObject.SafeGetNamedInt64("id", 0L);
              if (teacherId == 0L)
                continue;
              string teacherName = teacherObject.SafeGetNamedString("name", null);
              teachers.Add(new UserTag(teacherId, teacherName, null));
            }
          }

          List<RemoteCourseUserGroup> courses = new List<RemoteCourseUserGroup>();
          JsonArray coursesArray = otherObject.SafeGetNamedArray("courses", null);
          if (coursesArray != null)
          {
            foreach (IJsonValue courseValue in coursesArray)
            {
              JsonObject courseObject = courseValue.SafeGetObject(null);
              if (courseObject == null)
                continue;
              // Courses are kept even when their ids are zero, unlike subjects and teachers. A
              // course lacking user_group_id gets a RemoteUserGroup with id 0.
              long courseId = courseObject.SafeGetNamedInt64("id", 0L);
              long userGroupId = courseObject.SafeGetNamedInt64("user_group_id", 0L);
              string userGroupName = courseObject.SafeGetNamedString("user_group_name", null);
              RemoteUserGroup userGroup = new RemoteUserGroup(userGroupId, userGroupName);
              courses.Add(new RemoteCourseUserGroup(courseId, userGroup));
            }
          }

          others.Add(new RemoteOtherTeachersSubject(otherId, teachers, courses));
        }

        List<RemoteMySubject> mine = new List<RemoteMySubject>();
        foreach (IJsonValue mineValue in root.SafeGetNamedArray("mine", null))
        {
          JsonObject mineObject = mineValue.SafeGetObject(null);
          if (mineObject == null)
            continue;
          long mineId = mineObject.SafeGetNamedInt64("id", 0L);
          if (mineId == 0L)
            continue;

          List<RemoteCourseUserGroup> courses = new List<RemoteCourseUserGroup>();
          // The ?? fallback turns a missing "courses" array into an empty list instead of a null
          // enumeration.
          foreach (IJsonValue courseValue in mineObject.SafeGetNamedArray("courses", null) ?? new JsonArray())
          {
            JsonObject courseObject = courseValue.SafeGetObject(null);
            if (courseObject == null)
              continue;
            long courseId = courseObject.SafeGetNamedInt64("id", 0L);
            long userGroupId = courseObject.SafeGetNamedInt64("user_group_id", 0L);
            string userGroupName = courseObject.SafeGetNamedString("user_group_name", null);
            RemoteUserGroup userGroup = new RemoteUserGroup(userGroupId, userGroupName);
            courses.Add(new RemoteCourseUserGroup(courseId, userGroup));
          }

          mine.Add(new RemoteMySubject(mineId, courses));
        }

        return new RemoteSameNameSubjects(subjectName, others, mine);
      }
    }

    /// <summary>
    /// Sends the same-name subject query; the subject name is escaped into the query string. The
    /// caller owns and must dispose the returned response.
    /// </summary>
    private Task<HttpResponseMessage> RequestSameNameSubjectsAsync(SignedInToken userToken, long targetUserGroupId, string subjectName, CancellationToken cancellationToken)
    {
      // {0} takes the auth token, {1} the group id and {2} the escaped name. For example, "Math &
      // Art" becomes "Math%20%26%20Art", so the ampersand cannot split the query string.
      Uri uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/users/{1}/find_subjects?name={2}&auth_token={0}", userToken.AuthToken, targetUserGroupId, Uri.EscapeDataString(subjectName));
      return _httpClient.HookGetAsync(uri, cancellationToken);
    }

    public async Task<List<UserTag>> GetTeachersOfSubjectAsync(ISignedInUserCore signedInUser, long subjectId, CancellationToken cancellationToken)
    {
      using (HttpResponseMessage response = await RunPersonalUserFunctionAsync(
        async (userToken, cancelToken) =>
        {
          // {0} is the auth token and {1} is the subject id, passed as an explicit object array.
          Uri uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/subjects/{1}/teachers?auth_token={0}", new object[] { userToken.AuthToken, subjectId });
          return await _httpClient.HookGetAsync(uri, cancelToken);
        },
        signedInUser, cancellationToken))
      {
        EnsureSuccessStatusCode(response);
        string json = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
        Log.Debug(json);
        // The reply must be a top-level JSON array, otherwise JsonArray.Parse throws.
        JsonArray array = JsonArray.Parse(json);
        List<UserTag> teachers = new List<UserTag>();
        foreach (IJsonValue value in array)
        {
          JsonObject teacherObject = value.SafeGetObject(null);
          if (teacherObject == null)
            continue;
          // Unlike the same-name lookup, teachers with id 0 are not filtered out here.
          long id = teacherObject.SafeGetNamedInt64("id", 0L);
          string name = teacherObject.SafeGetNamedString("name", null);
          teachers.Add(new UserTag(id, name, null));
        }
        return teachers;
      }
    }

    /// <summary>
    /// Only a 403 whose JSON "message" equals "invalid IP address" becomes a SignInException with
    /// localized text. Every other status, including other 403s, falls through to the generic
    /// check. The body is read only on 403.
    /// </summary>
    private async Task EnsureSignInSuccessStatusCodeAsync(HttpResponseMessage response, CancellationToken cancellationToken, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "")
    {
      if (response.StatusCode == HttpStatusCode.Forbidden)
      {
        string json = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
        // A 403 with a non-JSON body makes Parse throw here, before the generic check runs.
        JsonObject root = JsonObject.Parse(json);
        Log.Debug(root.Stringify());
        if (root.SafeGetNamedString("message", null) == "invalid IP address")
        {
          HttpAccessExtension.DumpResponseError(response, file, line, member);
          // The status is reported before throwing, so the tracker records it on this path too.
          _serverStatus.NotifyStatusCode(response.StatusCode);
          throw new SignInException(_resourceLoader.GetString("Code_SignInForbidden"));
        }
      }
      // This runs for every status not turned into a SignInException, including success, so
      // _serverStatus is notified on each call.
      HttpAccessExtension.DumpResponseError(response, file, line, member);
      _serverStatus.NotifyStatusCode(response.StatusCode);
      HttpAccessExtension.WrapEnsureSuccessStatusCode(response);
    }

    /// <summary>
    /// The status is checked before the body is read. The body is then parsed together with the
    /// final status code.
    /// </summary>
    private async Task<NoteUploadResult> EnsureSuccessStatusCodeAndParseNoteUploadResult(HttpResponseMessage response, CancellationToken cancellationToken, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "")
    {
      HttpAccessExtension.DumpResponseError(response, file, line, member);
      _serverStatus.NotifyStatusCode(response.StatusCode);
      // An array holding BadRequest is passed to the check together with the status code.
      HttpAccessExtension.EnsureSuccessStatusCode(response.StatusCode, new HttpStatusCode[] { HttpStatusCode.BadRequest });
      string json = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
      Log.Debug(json);
      // ParseNoteUploadResult receives the status code alongside the JSON, so it can tell the
      // reply kinds apart.
      return ParseNoteUploadResult(response.StatusCode, json);
    }
  }
}
