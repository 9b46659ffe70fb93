/*
 * Implements the course, user-status, material box and note-header calls of the remote client over
 * the Windows.Web.Http stack. Each public method builds a request URI with RemoteApi helpers from
 * the user's host and client token, sends it through the API host returned by
 * WindowsLocalState.GetApiHost, and then either only disposes the reply or reads its body as bytes
 * and deserializes it with Scanner.ReadValue, using the response's character set. Body reading
 * happens inside the using blocks, before the response and its content are disposed. The Unchecked
 * helpers return the raw response for the caller to dispose, so that plain and Try variants can
 * share one request builder and differ only in status handling. State shared beyond the request is
 * the local reception-availability flag and the notification read marks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Foundation.Log;
using DravoNia.Http.Extensions;
using DravoNia.Serialization.Json;
using QuataTix.Logic.Http;
using QuataTix.Logic.Models.Notifications;
using QuataTix.Logic.Models.Remote;
using Windows.Storage.Streams;
using Windows.Web.Http;
using Windows.Web.Http.Headers;
using WindowsLocalState = QuataTix.Logic.Properties.LocalState;

namespace QuataTix.Logic.Services.Remote
{
    public sealed partial class RemoteClientService
        : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// Never returns null: a null result from TryListCoursesForStudentAsync fails the type
        /// pattern and is replaced by an empty list. Exceptions from the request are not caught
        /// here, so they reach the caller and the notification step below is skipped.
        /// </summary>
        public async Task<List<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>>> ListCoursesForStudentAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken)
        {
            List<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>> courseCategories;

            if (await TryListCoursesForStudentAsync(user, archive, cancellationToken) is List<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>> values)
            {
                courseCategories = values;
            }
            else
            {
                courseCategories = new List<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>>();
            }

            // Marks notifications read for the user token once the course list has been loaded,
            // whether the list is empty or not.
            NotificationSender.MakeRead(user.Token.UserToken);

            return courseCategories;
        }
        /// <summary>
        /// Despite the Try prefix no status code is checked here; the body of whatever response
        /// arrives is handed to Scanner.ReadValue and its result, which may be null, is returned as
        /// is. The archive flag is added to the courses URI by AppendArchiveParameter.
        /// </summary>
        public async Task<List<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>>> TryListCoursesForStudentAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken)
        {
            string uri = RemoteApi.AppendArchiveParameter(user.Token.ClientToken, "courses", archive);

            using (HttpResponseMessage response = await WindowsLocalState.GetApiHost(user).GetAsync(new Uri(uri), cancellationToken))
            {
                // The charset and the bytes must be read inside the using block, since the
                // response is disposed at its end.
                var encoding = response.Content.ResponseCharacterSet();
                var responseBody = await response.Content.ReadAsByteArrayAsync();

                return Scanner.ReadValue<List<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>>>(responseBody, encoding);
            };
        }

        /// <summary>
        /// Decodes a course-details body using the charset reported by the response; it reads the
        /// content but leaves disposal to the caller's using blocks.
        /// </summary>
        async Task<RemoteCourseDetails> PerseCourseDetailsAsync(ISignedInUserCore user, HttpResponseMessage response, CancellationToken cancellationToken)
        {
            var encoding = response.Content.ResponseCharacterSet();
            var responseBody = await response.Content.ReadAsByteArrayAsync();

            return Scanner.ReadValue<RemoteCourseDetails>(responseBody, encoding);
        }

        public async Task<RemoteCourseDetails> GetCourseDetailsAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
        {
            RemoteCourseDetails courseDetails;

            // Both the response and its content are disposed when the block ends, so parsing has
            // to finish inside it.
            using (HttpResponseMessage response = await WindowsLocalState.GetApiHost(user).GetCourseAsync(user.Token.ClientToken, courseId, cancellationToken))
            using (IHttpContent content = response.Content)
            {
                courseDetails = await PerseCourseDetailsAsync(user, response, cancellationToken);
            };

            // Copies the server's reception-availability flag into local state, writing only when
            // the value differs, so an unchanged flag causes no write to WindowsLocalState.
            if (courseDetails.IsReceptionAvailable != WindowsLocalState.IsReceptionAvailable)
            {
                WindowsLocalState.IsReceptionAvailable = courseDetails.IsReceptionAvailable;
            }

            return courseDetails;
        }

        /// <summary>
        /// Posts an attend request in two URI stages: first the attend endpoint with the encoded
        /// client token, then AppendTimeoutSecond adds RemoteApi.ListCourses, the course id and
        /// timeoutMinutes.
        /// </summary>
        public async Task AttendCourseAsync(ISignedInUserCore user, long courseId, int timeoutMinutes, CancellationToken cancellationToken)
        {
            string uri = RemoteApi.AppendTimeoutSecond(
                RemoteApi.EncodeToken(new Uri(user.Host, RemoteApi.Attend), user.Token.ClientToken),
                RemoteApi.ListCourses, courseId, timeoutMinutes
            );

            await WindowsLocalState.GetApiHost(user).PostAsync(new Uri(uri), cancellationToken);

            // Reached only when the post returned without throwing.
            NotificationSender.MakeRead(user.Token.UserToken);
        }

        /// <summary>
        /// Notifies the server that the app is entering the background.
        /// </summary>
        public async Task EnterBackgroundAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            string uri = RemoteApi.EncodeToken(new Uri(user.Host, RemoteApi.EnterBackground), user.Token.ClientToken);

            HttpResponseMessage response;

            // Only failures whose innermost exception is an IOException are logged and swallowed,
            // returning without a response; cancellation and every other exception propagate to
            // the caller.
            try
            {
                response = await WindowsLocalState.GetApiHost(user).PostAsync(new Uri(uri), cancellationToken);
            }
            catch (Exception e) when (e.GetBaseException() is System.IO.IOException)
            {
                LogWriter.AppendException(e);
                return;
            };

            // The empty block exists only to dispose the response; its status and body are
            // ignored.
            using (response)
            {
                // no-op.
            }
        }

        /// <summary>
        /// Same shape as EnterBackgroundAsync against the ping endpoint: network IO failures are
        /// logged and ignored, so a lost ping does not throw.
        /// </summary>
        public async Task PingAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            string uri = RemoteApi.EncodeToken(new Uri(user.Host, RemoteApi.Ping), user.Token.ClientToken);

            HttpResponseMessage response;

            try
            {
                response = await WindowsLocalState.GetApiHost(user).PostAsync(new Uri(uri), cancellationToken);
            }
            catch (Exception e) when (e.GetBaseException() is System.IO.IOException)
            {
                LogWriter.AppendException(e);
                return;
            };

            using (response)
            {
                // no-op.
            }
        }

        /// <summary>
        /// Shared by the student and teacher status lists, which differ only in the API host call
        /// that produces the response.
        /// </summary>
        static async Task<List<RemoteUserStatusInfo>> PerseUserStatusAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            byte[] buffer = await response.Content.ReadAsByteArrayAsync();
            string encoding = response.Content.ResponseCharacterSet();

            return Scanner.ReadValue<List<RemoteUserStatusInfo>>(buffer, encoding);
        }

        /// <summary>
        /// This method checks no status code itself before parsing the body.
        /// </summary>
        public async Task<List<RemoteUserStatusInfo>> ListStudentStatusAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
        {
            List<RemoteUserStatusInfo> userStatusInfo;

            using (HttpResponseMessage response = await WindowsLocalState.GetApiHost(user).ListStudentStatusAsync(user.Token.ClientToken, courseId, cancellationToken))
            using (IHttpContent content = response.Content)
            {
                userStatusInfo = await PerseUserStatusAsync(response, cancellationToken);
            };

            return userStatusInfo;
        }

        /// <summary>
        /// Mirror of ListStudentStatusAsync using the teacher status call.
        /// </summary>
        public async Task<List<RemoteUserStatusInfo>> ListTeacherStatusAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
        {
            List<RemoteUserStatusInfo> userStatusInfo;

            using (HttpResponseMessage response = await WindowsLocalState.GetApiHost(user).ListTeacherStatusAsync(user.Token.ClientToken, courseId, cancellationToken))
            using (IHttpContent content = response.Content)
            {
                userStatusInfo = await PerseUserStatusAsync(response, cancellationToken);
            };

            return userStatusInfo;
        }

        /// <summary>
        /// Posts to the lock-screen endpoint with the course id; the reply is only disposed and its
        /// status is not inspected here.
        /// </summary>
        public async Task LockScreenAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
        {
            string uri = RemoteApi.AppendCourseIdParameter(user.Token.ClientToken, RemoteApi.LockScreen, courseId);

            using (HttpResponseMessage response = await WindowsLocalState.GetApiHost(user).PostAsync(new Uri(uri), cancellationToken))
            using (IHttpContent content = response.Content)
            {
                // no-op.
            };
        }

        /// <summary>
        /// Counterpart of LockScreenAsync on the unlock endpoint, with the URI built the same way.
        /// </summary>
        public async Task UnlockScreenAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
        {
            string uri = RemoteApi.AppendCourseIdParameter(user.Token.ClientToken, RemoteApi.UnlockScreen, courseId);

            using (HttpResponseMessage response = await WindowsLocalState.GetApiHost(user).PostAsync(new Uri(uri), cancellationToken))
            using (IHttpContent content = response.Content)
            {
                // no-op.
            };
        }

        /// <summary>
        /// The request is built inside the API host's SetEnableTunnelAsync from the client token,
        /// course id and flag; this method only disposes the reply.
        /// </summary>
        public async Task SetEnableTunnelAsync(ISignedInUserCore user, long courseId, bool isEnabled, CancellationToken cancellationToken)
        {
            using (HttpResponseMessage response = await WindowsLocalState.GetApiHost(user).SetEnableTunnelAsync(user.Token.ClientToken, courseId, isEnabled, cancellationToken))
            using (IHttpContent content = response.Content)
            {
                // no-op.
            };
        }

        /// <summary>
        /// Decodes a material box listing; used by both the plain and Try variants after their own
        /// status handling.
        /// </summary>
        async Task<RemoteMaterialBoxContents> ParseMaterialBoxContentsAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            byte[] buffer = await response.Content.ReadAsByteArrayAsync();
            string encoding = response.Content.ResponseCharacterSet();

            return Scanner.ReadValue<RemoteMaterialBoxContents>(buffer, encoding);
        }

        /// <summary>
        /// Builds and sends the material box GET without looking at the status; the caller owns the
        /// returned response and must dispose it.
        /// </summary>
        async Task<HttpResponseMessage> UncheckGetMaterialBoxContentsAsync(SignedInToken token, string documentGroupToken, CancellationToken cancellationToken)
        {
            // A null documentGroupToken selects the material box root with only the client token
            // encoded; any other value, an empty string included, is passed to
            // AppendDocumentGroupToken.
            string uri =
                documentGroupToken != default(string) ?
                    RemoteApi.AppendDocumentGroupToken(token.ClientToken, RemoteApi.MaterialBox, documentGroupToken) :
                    RemoteApi.EncodeToken(new Uri(token.Host, RemoteApi.MaterialBox), token.ClientToken);

            return await WindowsLocalState.GetApiHost(token).GetAsync(new Uri(uri), cancellationToken);
        }

        public async Task<RemoteMaterialBoxContents> GetMaterialBoxContentsAsync(ISignedInUserCore user, string documentGroupToken, CancellationToken cancellationToken)
        {
            RemoteMaterialBoxContents contents;

            // Parses whatever body comes back with no status check, so an error reply is also
            // handed to Scanner.ReadValue.
            using (HttpResponseMessage response = await UncheckGetMaterialBoxContentsAsync(user.Token, documentGroupToken, cancellationToken))
            using (IHttpContent content = response.Content)
            {
                contents = await ParseMaterialBoxContentsAsync(response, cancellationToken);
            };

            return contents;
        }

        /// <summary>
        /// Returns the default value of RemoteMaterialBoxContents on 401 Unauthorized instead of
        /// throwing; any other non-success status throws from EnsureSuccessStatusCode before
        /// parsing.
        /// </summary>
        public async Task<RemoteMaterialBoxContents> TryGetMaterialBoxContentsAsync(ISignedInUserCore user, string documentGroupToken, CancellationToken cancellationToken)
        {
            RemoteMaterialBoxContents contents = default(RemoteMaterialBoxContents);

            using (HttpResponseMessage response = await UncheckGetMaterialBoxContentsAsync(user.Token, documentGroupToken, cancellationToken))
            using (IHttpContent content = response.Content)
            {
                // The 401 test comes first so that only this one failure becomes an empty result.
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    // no-op.
                }
                else
                {
                    // throw exception.
                    response.EnsureSuccessStatusCode();

                    contents = await ParseMaterialBoxContentsAsync(response, cancellationToken);
                }
            };

            return contents;
        }

        public async Task<long> AddMaterialBoxFolderAsync(ISignedInUserCore user, string toDocumentGroupToken, string name, CancellationToken cancellationToken)
        {
            string uri = RemoteApi.AppendName(
                RemoteApi.EncodeToken(RemoteApi.AppendDocumentGroupToken(new Uri(user.Host, RemoteApi.DocumentGroups), user.Token.ClientToken, toDocumentGroupToken), user.Token.ClientToken),
                name);

            using (HttpResponseMessage response = await WindowsLocalState.GetApiHost(user).PostAsync(new Uri(uri), cancellationToken))
            using (IHttpContent content = response.Content)
            {
                // The id is the last path segment of the Location header: for a path "/a/b/42",
                // Split('/') yields "", "a", "b", "42", and Last() gives "42", parsed to 42. A
                // trailing slash leaves an empty last segment, which long.Parse rejects with a
                // FormatException, and a missing Location header throws on the AbsolutePath
                // access.
                return long.Parse(response.Headers.Location.AbsolutePath.Split('/').Last());
            };
        }

        /// <summary>
        /// Renames a folder by id with a PUT; the id and token parts are built first and the name
        /// is appended to the result.
        /// </summary>
        public async Task RenameMaterialBoxFolderAsync(ISignedInUserCore user, long documentGroupId, string name, CancellationToken cancellationToken)
        {
            string uri = RemoteApi.AppendName(
                RemoteApi.EncodeToken(RemoteApi.AppendDocumentGroupId(new Uri(user.Host, RemoteApi.DocumentGroups), user.Token.ClientToken, documentGroupId), user.Token.ClientToken),
                name);

            using (HttpResponseMessage response = await WindowsLocalState.GetApiHost(user).PutAsync(new Uri(uri), cancellationToken))
            using (IHttpContent content = response.Content)
            {
                // no-op.
            };
        }

        public async Task MoveMaterialBoxFoldersAsync(ISignedInUserCore user, IEnumerable<long> documentGroupIds, string toDocumentGroupToken, CancellationToken cancellationToken)
        {
            string uri = RemoteApi.AppendToDocumentGroupToken(
                RemoteApi.EncodeToken(RemoteApi.AppendDocumentGroupIds(new Uri(user.Host, RemoteApi.MoveDocumentGroups), user.Token.ClientToken, documentGroupIds), user.Token.ClientToken),
                RemoteApi.ToDocumentGroupToken, toDocumentGroupToken);

            using (HttpResponseMessage response = await WindowsLocalState.GetApiHost(user).PutAsync(new Uri(uri), cancellationToken))
            using (IHttpContent content = response.Content)
            {
                // no-op.
            };
        }

        /// <summary>
        /// Same URI shape as the folder move, but on the copy endpoint and sent as a POST.
        /// </summary>
        public async Task CopyMaterialBoxFoldersAsync(ISignedInUserCore user, IEnumerable<long> documentGroupIds, string toDocumentGroupToken, CancellationToken cancellationToken)
        {
            string uri = RemoteApi.AppendToDocumentGroupToken(
                RemoteApi.EncodeToken(RemoteApi.AppendDocumentGroupIds(new Uri(user.Host, RemoteApi.CopyDocumentGroups), user.Token.ClientToken, documentGroupIds), user.Token.ClientToken),
                RemoteApi.ToDocumentGroupToken, toDocumentGroupToken);

            using (HttpResponseMessage response = await WindowsLocalState.GetApiHost(user).PostAsync(new Uri(uri), cancellationToken))
            using (IHttpContent content = response.Content)
            {
                // no-op.
            };
        }

        /// <summary>
        /// Deletes several folders in one DELETE; here the client token reaches the URI only
        /// through AppendDocumentGroupIds.
        /// </summary>
        public async Task DeleteMaterialBoxFoldersAsync(ISignedInUserCore user, IEnumerable<long> documentGroupIds, CancellationToken cancellationToken)
        {
            string uri = RemoteApi.AppendDocumentGroupIds(new Uri(user.Host, RemoteApi.DocumentGroups), user.Token.ClientToken, documentGroupIds);

            using (HttpResponseMessage response = await WindowsLocalState.GetApiHost(user).DeleteAsync(new Uri(uri), cancellationToken))
            using (IHttpContent content = response.Content)
            {
                // no-op.
            };
        }

        /// <summary>
        /// File counterpart of RenameMaterialBoxFolderAsync, keyed by document id on the documents
        /// endpoint.
        /// </summary>
        public async Task RenameMaterialBoxFileAsync(ISignedInUserCore user, long documentId, string name, CancellationToken cancellationToken)
        {
            string uri = RemoteApi.AppendName(
                RemoteApi.EncodeToken(RemoteApi.AppendDocumentId(new Uri(user.Host, RemoteApi.Documents), user.Token.ClientToken, documentId), user.Token.ClientToken),
                name);

            using (HttpResponseMessage response = await WindowsLocalState.GetApiHost(user).PutAsync(new Uri(uri), cancellationToken))
            using (IHttpContent content = response.Content)
            {
                // no-op.
            };
        }

        /// <summary>
        /// Moves files with a PUT, using the same URI shape as the folder move but with document
        /// ids on the move-documents endpoint.
        /// </summary>
        public async Task MoveMaterialBoxFilesAsync(ISignedInUserCore user, IEnumerable<long> documentIds, string toDocumentGroupToken, CancellationToken cancellationToken)
        {
            string uri = RemoteApi.AppendToDocumentGroupToken(
                RemoteApi.EncodeToken(RemoteApi.AppendDocumentIds(new Uri(user.Host, RemoteApi.MoveDocuments), user.Token.ClientToken, documentIds), user.Token.ClientToken),
                RemoteApi.ToDocumentGroupToken, toDocumentGroupToken);

            using (HttpResponseMessage response = await WindowsLocalState.GetApiHost(user).PutAsync(new Uri(uri), cancellationToken))
            using (IHttpContent content = response.Content)
            {
                // no-op.
            };
        }

        /// <summary>
        /// Copy is sent as a POST, unlike the move's PUT, with an otherwise identical URI shape.
        /// </summary>
        public async Task CopyMaterialBoxFilesAsync(ISignedInUserCore user, IEnumerable<long> documentIds, string toDocumentGroupToken, CancellationToken cancellationToken)
        {
            string uri = RemoteApi.AppendToDocumentGroupToken(
                RemoteApi.EncodeToken(RemoteApi.AppendDocumentIds(new Uri(user.Host, RemoteApi.CopyDocuments), user.Token.ClientToken, documentIds), user.Token.ClientToken),
                RemoteApi.ToDocumentGroupToken, toDocumentGroupToken);

            using (HttpResponseMessage response = await WindowsLocalState.GetApiHost(user).PostAsync(new Uri(uri), cancellationToken))
            using (IHttpContent content = response.Content)
            {
                // no-op.
            };
        }

        /// <summary>
        /// Single-file delete; DeleteMaterialBoxFilesAsync handles several ids in one request on
        /// the same endpoint.
        /// </summary>
        public async Task DeleteMaterialBoxFileAsync(ISignedInUserCore user, long documentId, CancellationToken cancellationToken)
        {
            string uri = RemoteApi.AppendDocumentId(new Uri(user.Host, RemoteApi.Documents), user.Token.ClientToken, documentId);

            using (HttpResponseMessage response = await WindowsLocalState.GetApiHost(user).DeleteAsync(new Uri(uri), cancellationToken))
            using (IHttpContent content = response.Content)
            {
                // no-op.
            };
        }

        /// <summary>
        /// All ids go into one DELETE request, so the server receives them together rather than one
        /// call per file.
        /// </summary>
        public async Task DeleteMaterialBoxFilesAsync(ISignedInUserCore user, IEnumerable<long> documentIds, CancellationToken cancellationToken)
        {
            string uri = RemoteApi.AppendDocumentIds(new Uri(user.Host, RemoteApi.Documents), user.Token.ClientToken, documentIds);

            using (HttpResponseMessage response = await WindowsLocalState.GetApiHost(user).DeleteAsync(new Uri(uri), cancellationToken))
            using (IHttpContent content = response.Content)
            {
                // no-op.
            };
        }

        /// <summary>
        /// Decodes a list of note headers; shared by the per-course and free note listings.
        /// </summary>
        static async Task<List<RemoteNoteHeader>> PerseNoteHeadersAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            byte[] buffer = await response.Content.ReadAsByteArrayAsync();
            string encoding = response.Content.ResponseCharacterSet();

            return Scanner.ReadValue<List<RemoteNoteHeader>>(buffer, encoding);
        }

        /// <summary>
        /// Builds the per-course note-header GET from the courses endpoint, the encoded token and
        /// the course id under RemoteApi.ParameterSentence, and returns the response unchecked for
        /// the caller to dispose.
        /// </summary>
        async Task<HttpResponseMessage> UncheckListNoteHeadersAsync(SignedInToken token, long courseId, CancellationToken cancellationToken)
        {
            string uri = RemoteApi.AppendCourseIdParameter(
                RemoteApi.EncodeToken(
                    new Uri(token.Host, RemoteApi.Courses), token.ClientToken
                ), RemoteApi.ParameterSentence, courseId);

            return await WindowsLocalState.GetApiHost(token).GetAsync(new Uri(uri), cancellationToken);
        }

        public async Task<List<RemoteNoteHeader>> ListNoteHeadersAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
        {
            List<RemoteNoteHeader> noteHeaders;

            using (HttpResponseMessage response = await UncheckListNoteHeadersAsync(user.Token, courseId, cancellationToken))
            using (IHttpContent content = response.Content)
            {
                // Parsing finishes before the debug check below; Debug.Assert is compiled only in
                // debug builds, so a release build returns a longer list unchanged.
                noteHeaders = await PerseNoteHeadersAsync(response, cancellationToken);
            };

            // Max number of sentence per thread for Web is 300.
            Debug.Assert(noteHeaders.Count <= 300);

            return noteHeaders;
        }

        /// <summary>
        /// Returns null on 401 Unauthorized, which is why the debug check below accepts null; any
        /// other non-success status throws from EnsureSuccessStatusCode before parsing.
        /// </summary>
        public async Task<List<RemoteNoteHeader>> TryListNoteHeadersAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
        {
            List<RemoteNoteHeader> noteHeaders = default(List<RemoteNoteHeader>);

            using (HttpResponseMessage response = await UncheckListNoteHeadersAsync(user.Token, courseId, cancellationToken))
            using (IHttpContent content = response.Content)
            {
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    // no-op.
                }
                else
                {
                    // throw exception.
                    response.EnsureSuccessStatusCode();

                    noteHeaders = await PerseNoteHeadersAsync(response, cancellationToken);
                }
            };

            // Max number of sentence per thread for Web is 300.
            Debug.Assert(noteHeaders == null || noteHeaders.Count <= 300);

            return noteHeaders;
        }

        /// <summary>
        /// Free note sentences are not tied to a course, so only the token-encoded endpoint is
        /// requested, and the response is returned unchecked.
        /// </summary>
        async Task<HttpResponseMessage> UncheckListFreeNoteHeadersAsync(SignedInToken token, CancellationToken cancellationToken)
        {
            string uri = RemoteApi.EncodeToken(new Uri(token.Host, RemoteApi.FreeNoteSentences), token.ClientToken);

            return await WindowsLocalState.GetApiHost(token).GetAsync(new Uri(uri), cancellationToken);
        }

        /// <summary>
        /// Like ListNoteHeadersAsync, this parses without any status check and applies the same
        /// debug-only size check.
        /// </summary>
        public async Task<List<RemoteNoteHeader>> ListFreeNoteHeadersAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            List<RemoteNoteHeader> noteHeaders;

            using (HttpResponseMessage response = await UncheckListFreeNoteHeadersAsync(user.Token, cancellationToken))
            using (IHttpContent content = response.Content)
            {
                noteHeaders = await PerseNoteHeadersAsync(response, cancellationToken);
            };

            // Max number of sentence per thread for Web is 300.
            Debug.Assert(noteHeaders.Count <= 300);

            return noteHeaders;
        }
    }
}
