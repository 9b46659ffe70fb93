using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Web.Http;
using Windows.Web.Http.Filters;
using Windows.Web.Http.Headers;
using DravoNia.Foundation;
using QuataTix.Exceptions;
using DravoNia.Logging;
using QuataTix.Models.Remote;

namespace QuataTix.Services.Remote
{
    public sealed partial class RemoteClientService :
        IRemoteClientService, IDisposable
    {
        /// <summary>
        /// Strict read of a folder's contents: any non-success status or error reaches the caller
        /// as an exception.
        /// </summary>
        public async Task<RemoteMaterialBoxContents> GetMaterialBoxContentsAsync(
            ISignedInUserCore user,
            string documentGroupToken, CancellationToken cancellationToken)
        {
            // The request is built inside the callback so it uses the user token that
            // RunPersonalUserFunctionAsync hands in, not one captured earlier.
            using (var response = await RunPersonalUserFunctionAsync(
                (userToken, cancelToken) =>
                    UncheckGetMaterialBoxContentsAsync(
                        userToken, documentGroupToken, cancelToken),
                user, cancellationToken)
                    .ConfigureAwait(continueOnCapturedContext: false))
            {
                // The status is checked before parsing, so an error body is never read as folder
                // contents.
                EnsureSuccessStatusCode(response);

                return await ParseMaterialBoxContentsAsync(
                    response, cancellationToken)
                    .ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// Forgiving read of a folder: it returns null on failure, except for cancellation and
        /// sign-out.
        /// </summary>
        public async Task<RemoteMaterialBoxContents> TryGetMaterialBoxContentsAsync(
            ISignedInUserCore user,
            string documentGroupToken, CancellationToken cancellationToken)
        {
            try
            {
                using (var response = await RunPersonalUserFunctionAsync(
                    (userToken, cancelToken) =>
                        UncheckGetMaterialBoxContentsAsync(
                            userToken, documentGroupToken, cancelToken),
                    user, cancellationToken)
                    .ConfigureAwait(continueOnCapturedContext: false))
                {
                    // A non-success status gives null instead of throwing, which is the one
                    // difference from GetMaterialBoxContentsAsync in the status handling.
                    if (!IsSuccessStatusCode(response)) return null;

                    return await ParseMaterialBoxContentsAsync(
                        response, cancellationToken)
                        .ConfigureAwait(continueOnCapturedContext: false);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown so that the forgiving variant still lets the caller
                // abort instead of receiving null as if the folder were unreadable.
                throw;
            }
            catch (SignedOutException)
            {
                // Sign-out is also rethrown so that callers can react to a lost session rather
                // than treating it as missing contents.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, such as a network or parse error, is logged and turned into
                // null below.
                Log.Warn(ex);
                return null;
            }
        }

        public async Task<long> AddMaterialBoxFolderAsync(
            ISignedInUserCore user,
            string toDocumentGroupToken, string name,
            CancellationToken cancellationToken)
        {
            using (var response = await RunPersonalUserFunctionAsync(
                async (userToken, cancelToken) =>
                {
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                        userToken.ServerInformation,
                        "/api/document_groups/{0}/new_subfolder",
                        toDocumentGroupToken);

                    // The auth token travels as a form field next to the name, not as a header.
                    var content = new HttpMultipartFormDataContent
                    {
                        { new HttpStringContent(userToken.AuthToken), "auth_token" },
                        { new HttpStringContent(name), "name" },
                    };

                    return await HttpAccessExtension.HookPostAsync(_httpClient, uri, content,
                        cancelToken);
                },
                user, cancellationToken)
                    .ConfigureAwait(continueOnCapturedContext: false))
            {
                EnsureSuccessStatusCode(response);

                var json = await response.Content.ReadAsStringAsync()
                    .AsTask(cancellationToken)
                    .ConfigureAwait(continueOnCapturedContext: false);
                Log.Debug(json);
                // The new subfolder's id is read from the "id" member of the response object.
                return JsonObject.Parse(json).SafeGetNamedInt64("id");
            }
        }

        public async Task RenameMaterialBoxFolderAsync(
            ISignedInUserCore user,
            long documentGroupId, string name,
            CancellationToken cancellationToken)
        {
            using (var response = await RunPersonalUserFunctionAsync(
                async (userToken, cancelToken) =>
                {
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                        userToken.ServerInformation,
                        "/api/document_groups/{0}/rename",
                        documentGroupId);

                    var content = new HttpMultipartFormDataContent
                    {
                        { new HttpStringContent(userToken.AuthToken), "auth_token" },
                        { new HttpStringContent(name), "name" },
                    };

                    return await HttpAccessExtension.HookPostAsync(_httpClient, uri, content,
                        cancelToken);
                },
                user, cancellationToken)
                    .ConfigureAwait(continueOnCapturedContext: false))
            {
                EnsureSuccessStatusCode(response);

                var json = await response.Content.ReadAsStringAsync()
                    .AsTask(cancellationToken)
                    .ConfigureAwait(continueOnCapturedContext: false);
                // The body is only logged; nothing from it is returned to the caller.
                Log.Debug(json);
            }
        }
    }
}
