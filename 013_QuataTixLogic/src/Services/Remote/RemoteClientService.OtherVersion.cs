// Members of another version of RemoteClientService, moved here unchanged from the class's other
// pieces and kept out of the build (all of 013 is). The other pieces keep the copy that works on
// this version's model and callers:
// - GenericUserListGradeUserGroupsAsync (from .GradesAndUserRefresh.cs) builds RemoteGrade(id, name,
//   type), reads its Id and Update and user.GenericUser.RemoteGradeList, and calls Assertion, none
//   of which 013 has; the working copy is in .UserGroupLists.cs.
// - GetDocumentAnnotationThumbnailGenerationAsync (from .AttachmentLayerPush.cs) hands back the raw
//   HEAD response, which no caller reads; the working copy, returning the generation as Task<long>
//   as the interface and the user context expect, is in .AnnotationThumbnailsAndSnapshots.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Models.Remote;
using Windows.Data.Json;
using Windows.Web.Http;

namespace QuataTix.Logic.Services.Remote
{
    public sealed partial class RemoteClientService
    {
        /// <summary>
        /// Returns the grade groups for a signed-in generic user, or null when the server answers
        /// with a non-success status. Groups already known to the user are updated in place and
        /// reused, so existing references stay valid.
        /// </summary>
        public async Task<List<RemoteGrade>> GenericUserListGradeUserGroupsAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            Assertion.Check(user.IsGenericUser && user.IsSignedIn, "Expect a generic user");
            using (
                var response =
                    await
                        UnsafeRunWithAutoRenewalGenericTokenAsync(async (userToken, canceltoken) =>
                        {
                            // The token is taken from the callback argument rather than from the
                            // user, so a token renewed inside the auto-renewal wrapper is used on
                            // the retry.
                            var requestUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/user_groups?auth_token={0}", userToken.AuthToken);
                            return await _httpClient.HookGetAsync(requestUri, cancellationToken);
                        }, user, cancellationToken)
                    )
            {
                if (!IsSuccessStatusCode(response))
                    return null;
                var responseText = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(responseText);
                var responseJson = JsonObject.Parse(responseText);
                var allGrade = responseJson.SafeGetNamedArray("user_groups");
                var gradeList = new List<RemoteGrade>();
                // Groups missing from the new response are dropped from the result; only ids the
                // server still returns survive.
                var oldGrade = user.GenericUser.RemoteGradeList;
                foreach (var gradeValue in allGrade)
                {
                    // Entries that are not JSON objects are skipped instead of failing the whole
                    // list.
                    if (gradeValue.ValueType != JsonValueType.Object)
                        continue;
                    var grade = gradeValue.GetObject();
                    var id = (long) grade.SafeGetNamedInt64("user_group_id", 0);
                    var name = grade.SafeGetNamedString("user_group_name");
                    var groupType = grade.SafeGetNamedString("user_group_type");
                    var userGroup = new RemoteGrade(id, name, groupType);
                    // A missing id reads as 0, so such entries are skipped along with the
                    // non-positive ids.
                    if (userGroup.Id <= 0)
                        continue; // Ignore "全体" group
                    // Matching is by id only; if the server repeats an id, the same existing
                    // object is updated twice and added twice.
                    var oldGradeValue = oldGrade.FirstOrDefault(item => item.Id == userGroup.Id);
                    if (oldGradeValue != null)
                    {
                        oldGradeValue.Update(userGroup);
                        gradeList.Add(oldGradeValue);
                    }
                    else
                    {
                        gradeList.Add(userGroup);
                    }
                }
                return gradeList;
            }
        }

        /// <summary>
        /// 指定したサムネイルのジェネレーション取得します。
        /// </summary>
        /// <param name="documentId">更新対象のドキュメントID。</param>
        /// <param name="index">更新対象のページ。</param>
        /// <param name="thumbnailSize">取得するサムネイルのサイズ。</param>
        /// <param name="user">対象サーバーのユーザー情報。</param>
        /// <param name="cancellationToken">キャンセル要求通知を受け付けるキャンセルトークン。</param>
        public async Task<HttpResponseMessage> GetDocumentAnnotationThumbnailGenerationAsync(long documentId, uint index,
                                                                                             ThumbnailSize thumbnailSize,
                                                                                             ISignedInUserCore user,
                                                                                             CancellationToken cancellationToken)
        {
            Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> func = async(userToken, cancelToken) =>
            {
                // Same capability gate as the layer push, for the same reason.
                var capabilities = userToken.GetCapabilities();
                if (!capabilities.IsDocumentAttachmentSupported)
                {
                    throw new NotSupportedServerVersionApiException();
                }

                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/documents/{1}/annotation_layers/thumbnail/{2}/{3}?auth_token={0}",
                                                                      userToken.AuthToken, documentId, index, ThumbnailSizeToUriString(thumbnailSize));
                
                // HEAD returns headers only, so the generation can be read without downloading the
                // thumbnail.
                return await _httpClient.HookHeadAsync(uri, cancelToken);
            };

            // The response is handed back undisposed; the caller owns it and must dispose it.
            return await RunPersonalUserFunctionAsync(func, user, cancellationToken).ConfigureAwait(false);
        }
    }
}
